/*
 * Drives a charging enemy down the navigation grid one cell at a time until it reaches the far
 * row. It then slides the enemy a further distance along negative z before raising the
 * player-damage and reach-wall events. OnStateUpdate works through three states: RUNNING moves
 * along a queue of grid waypoints, reserving each target cell before moving the transform there;
 * RAMPAGE plays an enrage animation and effect; WALL does the final slide. The first time
 * hitpoints drop below base hitpoints, the enemy gets a speed boost, plays RAMPAGE, then returns
 * to RUNNING with the run animation. When the next cell is taken, a blocked mode waits, retries
 * and then plans a new route.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
public class BehaviourChargeRampage : BaseBehaviour
{
	private const string EFFECT_NAME = "rampage";
	/// <summary>
	/// Distance in world units, not a time, that the WALL state slides before it damages the player
	/// and deactivates the enemy.
	/// </summary>
	private const float EXTRA_MOVE_DIST = 10f;
	private enum State
	{
		RUNNING,
		RAMPAGE,
		WALL
	}
	private BehaviourChargeRampage.State m_state;
	/// <summary>
	/// Cells still to visit. The head is the next step's target and is removed only when that step
	/// starts.
	/// </summary>
	private Queue<Grid2> m_move_waypoints;
	/// <summary>
	/// True while the transform is moving toward m_current_target3d. During that time the entity's
	/// m_position already holds the destination cell.
	/// </summary>
	private bool m_is_moving;
	public bool m_look_at_target = true;
	private float m_step_start_time;
	private float m_step_total_time;
	private Vector3 m_current_origin3d;
	private Vector3 m_current_target3d;
	private bool m_is_blocked;
	/// <summary>
	/// Seconds to wait after becoming blocked before each recheck.
	/// </summary>
	private float m_block_retry_time = 0.15f;
	private float m_block_time;
	private int m_block_retries;
	/// <summary>
	/// Number of rechecks of the blocked waypoint allowed before the queue is dropped and a new
	/// route is searched.
	/// </summary>
	private int m_block_retry_tolerance;
	public float m_speedBoost;
	/// <summary>
	/// Set once when damage is first seen. It stops the speed boost from being added twice, and it
	/// makes RUNNING pick "run" over "walk".
	/// </summary>
	private bool m_rampage;
	/// <summary>
	/// Holds the distance moved in the WALL state (deltaTime times speed, added each frame). It is
	/// reset when WALL is entered.
	/// </summary>
	private float m_extraMoveDuration;
	public BehaviourChargeRampage()
	{
		// Adds the rampage effect name to the inherited m_vfxNames list.
		this.m_vfxNames.Add(EFFECT_NAME);
	}
	/// <summary>
	/// Resets the queue and movement flags, so an entered behaviour starts a fresh route from the
	/// entity's current cell.
	/// </summary>
	public override void OnStateEnter()
	{
		base.OnStateEnter();
		this.m_move_waypoints = new Queue<Grid2>();
		this.m_is_moving = false;
		this.m_is_blocked = false;
		this.m_rampage = false;
		this.SetState(BehaviourChargeRampage.State.RUNNING);
	}
	/// <summary>
	/// Runs the one-time side effects of a transition. OnStateUpdate does the per-frame work of
	/// each state.
	/// </summary>
	private void SetState(BehaviourChargeRampage.State state)
	{
		this.m_state = state;
		switch (this.m_state)
		{
		case BehaviourChargeRampage.State.RUNNING:
			if (!this.m_rampage)
			{
				this.me.m_animation.CrossFade("walk");
			}
			else
			{
				this.me.m_animation.CrossFade("run");
			}
			break;
		case BehaviourChargeRampage.State.RAMPAGE:
			this.ActivateEffects(EFFECT_NAME);
			this.me.m_animation.CrossFade("shoot");
			SoundManager.StopSound(this.me.audio);
			SoundManager.PlaySound(this.me.audio, this.me.m_soundEnrage, false, false, 0f);
			break;
		case BehaviourChargeRampage.State.WALL:
			this.m_extraMoveDuration = 0f;
			break;
		}
	}
	public override void OnStateUpdate()
	{
		base.OnStateUpdate();
		switch (this.m_state)
		{
		case BehaviourChargeRampage.State.WALL:
			// For example, with m_speed 5 the total passes 10 after just over 2 seconds of
			// sliding.
			this.m_extraMoveDuration += Time.deltaTime * this.me.m_speed;
			this.me.transform.position = this.me.transform.position + new Vector3(0f, 0f, -Time.deltaTime * this.me.m_speed);
			if (this.m_extraMoveDuration > EXTRA_MOVE_DIST)
			{
				EventManager.RaiseOnPlayerTakeDamage(this.me.m_damage);
				EventManager.RaiseOnEnemyReachWall(this.me);
				this.me.SetInactive();
			}
			break;
		case BehaviourChargeRampage.State.RUNNING:
			// Rampage starts on the first frame that hitpoints are below base. The method returns,
			// so nothing moves in that frame. m_speed gets the z compensation factor until the
			// next step sets its own direction factor.
			if (this.me.m_hitpoints < this.me.m_base_hitpoints && !this.m_rampage)
			{
				this.m_rampage = true;
				this.me.m_base_speed += this.m_speedBoost;
				this.me.m_speed = this.me.m_base_speed * Constants.zMoveCompensation;
				// If an ice buff is active, its RecalculateSpeed runs after the base speed
				// changes.
				if (this.me.m_active_buffs != null && this.me.m_active_buffs.ContainsKey(BuffIceEffect.KEY))
				{
					ICPBuff iceBuff = this.me.m_active_buffs[BuffIceEffect.KEY];
					((BuffIceEffect)iceBuff).RecalculateSpeed();
				}
				this.SetState(BehaviourChargeRampage.State.RAMPAGE);
				return;
			}
			if (this.m_is_moving)
			{
				// An outside interruption restarts the current step from wherever the transform
				// now is. The step heads toward the locator of the cell already reserved in
				// m_position, and its duration comes from the remaining distance.
				if (this.me.m_move_interrupted)
				{
					this.m_current_origin3d = this.me.transform.position;
					this.m_current_target3d = NavigationGrid.GetLocator(this.me.m_position, this.me.m_size);
					float magnitude = (this.m_current_target3d - this.m_current_origin3d).magnitude;
					this.m_step_start_time = Time.time;
					this.m_step_total_time = magnitude / this.me.m_speed;
					this.me.m_move_interrupted = false;
				}
			}
			// While blocked, nothing moves. For the first 0.15 s after the block the method
			// returns early. After that, each frame either rechecks the next waypoint, while
			// retries remain, or plans a new route.
			if (this.m_is_blocked)
			{
				if (Time.time <= this.m_block_time + this.m_block_retry_time)
				{
					return;
				}
				// Each recheck counts as a retry. If the waypoint has cleared, blocked mode ends
				// and the queued route goes on from the next frame.
				if (this.m_block_retries < this.m_block_retry_tolerance)
				{
					if (this.m_move_waypoints.Count > 0 && NavigationGrid.IsGridEmptyExclusive(this.m_move_waypoints.Peek(), this.me.m_size, this.me.m_position))
					{
						this.m_is_blocked = false;
						this.me.m_animation.CrossFade("run");
					}
					this.m_block_retries++;
					return;
				}
				// Once retries are used up, the route is dropped and single-cell sidesteps are
				// tried in order: forward, left, right. A sideways cell also needs the forward
				// diagonal beside it to be free.
				this.m_is_blocked = false;
				this.me.m_animation.CrossFade("run");
				this.m_move_waypoints.Clear();
				Grid2 grid = new Grid2(this.me.m_position.x, this.me.m_position.y + 1);
				if (NavigationGrid.IsValid(grid, this.me.m_size) && NavigationGrid.IsGridEmptyExclusive(grid, this.me.m_size, this.me.m_position))
				{
					this.m_move_waypoints.Enqueue(grid);
					return;
				}
				grid.x = this.me.m_position.x - 1;
				grid.y = this.me.m_position.y;
				Grid2 diagonal = new Grid2(this.me.m_position.x - 1, this.me.m_position.y + 1);
				if (NavigationGrid.IsValid(grid, this.me.m_size) && NavigationGrid.IsGridEmptyExclusive(grid, this.me.m_size, this.me.m_position) && NavigationGrid.IsGridEmptyExclusive(diagonal, this.me.m_size, this.me.m_position))
				{
					this.m_move_waypoints.Enqueue(grid);
					return;
				}
				grid.x = this.me.m_position.x + 1;
				grid.y = this.me.m_position.y;
				diagonal = new Grid2(this.me.m_position.x + 1, this.me.m_position.y + 1);
				if (NavigationGrid.IsValid(grid, this.me.m_size) && NavigationGrid.IsGridEmptyExclusive(grid, this.me.m_size, this.me.m_position) && NavigationGrid.IsGridEmptyExclusive(diagonal, this.me.m_size, this.me.m_position))
				{
					this.m_move_waypoints.Enqueue(grid);
					return;
				}
				// When no adjacent move works, the goal is a cell on the last row. The search
				// starts at the current column and tries left, then right, then the nearest free
				// cell, each time starting again from that column.
				grid.x = this.me.m_position.x;
				grid.y = NavigationGrid.m_grid_size.y - 1;
				if (!NavigationGrid.GetNextFree(RelativeDirection.LEFT, ref grid, this.me.m_size))
				{
					grid.x = this.me.m_position.x;
					grid.y = NavigationGrid.m_grid_size.y - 1;
					if (!NavigationGrid.GetNextFree(RelativeDirection.RIGHT, ref grid, this.me.m_size))
					{
						grid.x = this.me.m_position.x;
						grid.y = NavigationGrid.m_grid_size.y - 1;
						if (!NavigationGrid.GetNearestFree(ref grid, this.me.m_size))
						{
							this.m_is_blocked = true;
							this.m_block_retries = 0;
							this.m_block_time = Time.time;
							this.me.m_animation.CrossFade("idle");
						}
					}
				}
				// GetPath replaces the waypoint queue through its out parameter. A failed path
				// returns to blocked mode with the retry count reset and the idle animation
				// playing.
				if (!NavigationGrid.GetPath(this.me.m_position, grid, out this.m_move_waypoints, this.me.m_size))
				{
					this.m_is_blocked = true;
					this.m_block_retries = 0;
					this.m_block_time = Time.time;
					this.me.m_animation.CrossFade("idle");
				}
			}
			else
			{
				if (!this.m_is_moving)
				{
					// An empty queue defaults to one step straight forward (y + 1).
					if (this.m_move_waypoints.Count == 0)
					{
						this.m_move_waypoints.Enqueue(new Grid2(this.me.m_position.x, this.me.m_position.y + 1));
					}
					Grid2 next = this.m_move_waypoints.Peek();
					// If another occupant holds the next cell, the enemy enters blocked mode. The
					// waypoint stays queued for the rechecks.
					if (!NavigationGrid.IsGridEmptyExclusive(next, this.me.m_size, this.me.m_position))
					{
						this.m_is_blocked = true;
						this.m_block_retries = 0;
						this.m_block_time = Time.time;
						this.me.m_animation.CrossFade("idle");
						return;
					}
					Grid2 target = this.m_move_waypoints.Dequeue();
					this.m_current_origin3d = NavigationGrid.GetLocator(this.me.m_position, this.me.m_size);
					this.m_current_target3d = NavigationGrid.GetLocator(target, this.me.m_size);
					float magnitude = (this.m_current_target3d - this.m_current_origin3d).magnitude;
					this.m_step_start_time = Time.time;
					this.m_step_total_time = magnitude / this.me.m_speed;
					// The old cells are freed and the target cells occupied as the step starts.
					// Other enemies therefore treat the destination as taken while this one is
					// still moving.
					NavigationGrid.FreeGrid(this.me.m_position, this.me.m_size);
					NavigationGrid.OccupyGrid(target, this.me.m_size);
					// The step duration above used the speed from before these lines. The factor
					// chosen here (none for a same-column step, z compensation for a same-row
					// step, xz compensation for a diagonal) first applies to the next duration
					// computed.
					if (target.x == this.me.m_position.x)
					{
						this.me.m_speed = this.me.m_base_speed;
					}
					if (target.y == this.me.m_position.y)
					{
						this.me.m_speed = this.me.m_base_speed * Constants.zMoveCompensation;
					}
					if (target.y != this.me.m_position.y && target.x != this.me.m_position.x)
					{
						this.me.m_speed = this.me.m_base_speed * Constants.xzMoveCompensation;
					}
					this.me.m_move_interrupted = false;
					this.me.m_position = target;
					this.m_is_moving = true;
					return;
				}
				// Fraction of the step elapsed, capped at 1. For example, a 2-unit step at speed 4
				// lasts 0.5 s, so at 0.25 s t is 0.5 and the enemy is halfway.
				float t = (Time.time - this.m_step_start_time) / this.m_step_total_time;
				t = ((t <= 1f) ? t : 1f);
				this.me.transform.position = Vector3.Lerp(this.m_current_origin3d, this.m_current_target3d, t);
				if (this.m_look_at_target)
				{
					// Turns at most 7.5 degrees per frame toward the direction pointing from the
					// target back to the origin.
					this.me.transform.rotation = Quaternion.RotateTowards(this.me.transform.rotation, Quaternion.LookRotation(this.m_current_origin3d - this.m_current_target3d), 7.5f);
				}
				if (t >= 1f)
				{
					this.m_is_moving = false;
					// Arriving on the last row the footprint fits in (grid height minus entity
					// height) frees the cells and starts the WALL slide.
					if (this.me.m_position.y == NavigationGrid.m_grid_size.y - this.me.m_size.y)
					{
						NavigationGrid.FreeGrid(this.me.m_position, this.me.m_size);
						this.SetState(BehaviourChargeRampage.State.WALL);
					}
				}
			}
			break;
		case BehaviourChargeRampage.State.RAMPAGE:
			// RAMPAGE lasts until the "shoot" animation stops. The run sound then replaces the
			// enrage sound, and RUNNING resumes with "run".
			if (!this.me.m_animation.isPlaying)
			{
				SoundManager.StopSound(this.me.audio);
				SoundManager.PlaySound(this.me.audio, this.me.m_soundRun, false, false, 0f);
				this.DeactivateEffects(EFFECT_NAME);
				this.SetState(BehaviourChargeRampage.State.RUNNING);
			}
			break;
		}
	}
	public override void OnStateDestroy()
	{
		// Both teardown paths turn the rampage effect off, covering a behaviour that ends during
		// RAMPAGE.
		this.DeactivateEffects(EFFECT_NAME);
	}
	public override void OnStateExit()
	{
		this.DeactivateEffects(EFFECT_NAME);
		base.OnStateExit();
	}
	/// <summary>
	/// Copies only the base members and the configured m_speedBoost. Runtime fields are set again
	/// in OnStateEnter, and m_look_at_target starts at its default of true.
	/// </summary>
	public override BaseBehaviour Clone(EnemyEntity instance)
	{
		BehaviourChargeRampage clone = new BehaviourChargeRampage();
		clone.CopyBaseMembers(this);
		clone.me = instance;
		clone.m_speedBoost = this.m_speedBoost;
		return clone;
	}
	public override bool FromXML(XElement node)
	{
		if (!base.FromXML(node))
		{
			return false;
		}
		// Optional attribute with a default of 0, which gives the rampage no extra speed.
		this.m_speedBoost = XMLHelper.GetAttributeFloat(node, "speed_boost", 0f);
		return true;
	}
}
