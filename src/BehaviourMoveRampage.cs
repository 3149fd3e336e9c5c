/*
 * Drives an enemy across a NavigationGrid one cell at a time toward a target set from XML: the far
 * row when no target is given, a random point inside x/y ranges, or a relative offset.
 * OnStateEnter resolves m_actual_target and queues a naive path. Each OnStateUpdate either starts
 * the next step, moving the occupied footprint and timing the step, or interpolates the transform
 * along the step in progress; m_is_moving switches between the two. Blocked cells bring a short
 * random wait, then a replan or the onfail policy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System;

public class BehaviourMoveRampage : BaseBehaviour
{
    const string EFFECT_NAME = "move";

    /// <summary>
    /// When true, the transform is turned while it walks; "lock_rotate" set to "yes" clears it.
    /// </summary>
    private bool			m_look_at_target;

    /// <summary>
    /// Speed read from the "speed" attribute; 0 means the entity's own m_speed is used instead.
    /// </summary>
    private float			m_node_speed;
    public MoveTarget		m_target;
    public BEHAVIOUR_FAIL	m_onfail;
    /// <summary>
    /// Grid cell currently headed for, resolved from m_target on entry and replaced when
    /// replanning.
    /// </summary>
    private Grid2 			m_actual_target;
    private Grid2			m_next_waypoint;
    /// <summary>
    /// Cells still to visit; the head is only dequeued once its footprint is found free.
    /// </summary>
    private Queue<Grid2>	m_waypoints;
    /// <summary>
    /// With m_translate_time, gives the interpolation fraction of the current step.
    /// </summary>
    private float			m_translate_start;
    private float			m_translate_time;
    /// <summary>
    /// World-space ends of the current step, from NavigationGrid.GetLocator for the entity's size.
    /// </summary>
    private Vector3			m_current_origin3d;
    private Vector3			m_current_target3d;
    /// <summary>
    /// True while the transform is still interpolating; me.m_position already holds the destination
    /// cell during that time.
    /// </summary>
    public bool				m_is_moving;
    /// <summary>
    /// Set on the first frame a blocked next cell is seen; cleared when the wait ends and a replan
    /// or onfail action runs.
    /// </summary>
    private bool			m_is_blocked;
    private float			m_block_start_time;
    private float			m_block_idle_max_time = 1.0f;
    /// <summary>
    /// Random wait drawn per blockage, between 0 and m_block_idle_max_time seconds.
    /// </summary>
    private float			m_block_idle_time;
    
    public BehaviourMoveRampage()
    {
        // Defaults: head for the far row, fall back to the nearest free cell when blocked, face
        // while walking, and register the "move" name that ActivateEffects and DeactivateEffects
        // use.
        m_onfail = BEHAVIOUR_FAIL.NEAREST;
        m_target.type = MoveTargetType.UNDEFINED;
        m_look_at_target = true;
        m_vfxNames.Add( EFFECT_NAME );
    }

    public override void OnStateEnter()
    {
        base.OnStateEnter();
        // The entity walks at its base speed, compensated per step below for sideways and diagonal
        // steps; per-node speed from XML replaces it per step.
        me.m_speed = me.m_base_speed;
        m_is_blocked = false;
        // UNDEFINED keeps the current column and aims at the last row; POINT picks a random cell
        // inside the configured ranges; RELATIVE offsets the current cell.
        switch (m_target.type) {
        case MoveTargetType.UNDEFINED:
            m_actual_target.x = me.m_position.x;
            m_actual_target.y = NavigationGrid.m_grid_size.y - 1;
            break;
        case MoveTargetType.POINT:
            m_actual_target = new Grid2(
                UnityEngine.Random.Range(m_target.x.min, m_target.x.max),
                UnityEngine.Random.Range(m_target.y.min, m_target.y.max)
            );
            break;
        case MoveTargetType.RELATIVE:
            // The integer overload of Random.Range excludes max unless it equals min, so an amount
            // from 1 to 3 yields 1 or 2, and the default 1 to 1 always yields 1.
            int amount = UnityEngine.Random.Range(m_target.amount.min, m_target.amount.max);
            m_actual_target = me.m_position;
            // Forward is +y and left is +x, so right steps decrease x; e.g. FORWARD_LEFT by 2 from
            // (3, 2) gives (5, 4) before clamping.
            switch (m_target.dir) {
            case RelativeDirection.FORWARD:			m_actual_target.y += amount;	break;
            case RelativeDirection.FORWARD_RIGHT:	m_actual_target.y += amount;	m_actual_target.x -= amount;	break;
            case RelativeDirection.FORWARD_LEFT:	m_actual_target.y += amount;	m_actual_target.x += amount;	break;
            case RelativeDirection.BACKWARD:		m_actual_target.y -= amount;	break;
            case RelativeDirection.BACKWARD_RIGHT:	m_actual_target.y -= amount;	m_actual_target.x -= amount;	break;
            case RelativeDirection.BACKWARD_LEFT:	m_actual_target.y -= amount;	m_actual_target.x += amount;	break;
            case RelativeDirection.LEFT:			m_actual_target.x += amount;	break;
            case RelativeDirection.RIGHT:			m_actual_target.x -= amount;	break;
            }   
            // Clamping keeps the whole footprint of me.m_size inside the grid.
            NavigationGrid.ClampToGrid( ref m_actual_target.x, ref m_actual_target.y, me.m_size );
            break;
        }
        // Only the naive path is built here; the full GetPath search is used later, when a blocked
        // step forces a replan.
        NavigationGrid.GetPathNaive(
            me.m_position,
            m_actual_target,
            out m_waypoints,
            me.m_size
        );
        // Left false so the first update plans and starts the first step.
        m_is_moving = false;
        ActivateEffects(EFFECT_NAME);
    }

    public override void OnStateUpdate()
    {
        base.OnStateUpdate();

		// Any damage below base hitpoints ends the rampage at once, even mid-step.
		if (me.m_hitpoints < me.m_base_hitpoints) {
			OnStateExit();
			return;
		}

        if (!m_is_moving) {
            // Idling (Waiting for the occupied grid to get empty)
            if (m_is_blocked && Time.time < m_block_start_time + m_block_idle_time) {
                return;
            }

            // Here the footprint touches the far edge, e.g. grid height 20 and size.y 2 give row
            // 18; this ends the state for every target type.
            if (me.m_position.y == NavigationGrid.m_grid_size.y - me.m_size.y) {
                OnStateExit();
                return;
            }
            
            // Cleared to the most current target
            if (me.m_position.x == m_actual_target.x && me.m_position.y == m_actual_target.y) {
                // An UNDEFINED target is reset to the row where the footprint meets the far edge
                // and re-pathed, so the walk goes on until the edge check above ends it; explicit
                // targets are finished.
                if (m_target.type == MoveTargetType.UNDEFINED) {
                    m_actual_target = me.m_position;
                    m_actual_target.y = NavigationGrid.m_grid_size.y - me.m_size.y;
                    m_waypoints.Clear();
                    NavigationGrid.GetPathNaive(
                        me.m_position,
                        m_actual_target,
                        out m_waypoints,
                        me.m_size
                    );
                    m_is_moving = false;
                    return;
                }
                OnStateExit();
                return;
            }
            
            // Move to the target
            if (m_waypoints.Count == 0) {
                // An explicit target whose path ran out before it was reached ends the state; the
                // far-row walk instead takes the nearest free cell on that row and re-paths.
                if (m_target.type != MoveTargetType.UNDEFINED) {
                    OnStateExit();
                    return;
                }
                m_actual_target = me.m_position;
                m_actual_target.y = NavigationGrid.m_grid_size.y - me.m_size.y;
                NavigationGrid.GetNearestFree(ref m_actual_target, me.m_size);
                NavigationGrid.GetPathNaive(
                    me.m_position,
                    m_actual_target,
                    out m_waypoints,
                    me.m_size
                );
            }
            if (m_waypoints.Count == 0) {
                me.m_animation.CrossFade("idle");
                return;
            }
            
            Grid2 next = m_waypoints.Peek();
            // The whole footprint of me.m_size at next must be free before the step starts.
            if (!NavigationGrid.IsGridEmptyExclusive( next, me.m_size, me.m_position )) {
                
                // The first blocked frame only starts a random wait; the step is retried after it,
                // and only a second failure reaches the replan below.
                if (m_is_blocked == false) {
                    m_is_blocked = true;
                    m_block_start_time = Time.time;
                    m_block_idle_time = UnityEngine.Random.Range( 0f, m_block_idle_max_time );
                    return;
                }
                m_is_blocked = false;
                
                // For the far-row walk, a full path to the nearest free target is searched; if
                // none exists, a random column on the same row is tried with a naive path.
                if (m_target.type == MoveTargetType.UNDEFINED) {
                    NavigationGrid.GetNearestFree( ref m_actual_target, me.m_size );
                    Queue<Grid2> path;
                    if (NavigationGrid.GetPath(me.m_position, m_actual_target, out path, me.m_size)) {
                        m_waypoints = path;
                    } else {
                        m_actual_target.x = UnityEngine.Random.Range( 0, NavigationGrid.m_grid_size.x );
                        NavigationGrid.GetPathNaive(
                            me.m_position,
                            m_actual_target,
                            out m_waypoints,
                            me.m_size
                        );
                    }
                    return;
                }
                switch (m_onfail) {
                
                // WAIT keeps the same head waypoint, and with m_is_blocked cleared the next frame
                // starts another random wait.
                case BEHAVIOUR_FAIL.WAIT:
                    me.m_animation.CrossFade("idle");
                    break;
                
                case BEHAVIOUR_FAIL.SKIP:
                    OnStateExit();
                    break;
                
                // NEAREST, and any other value, retargets to the nearest free cell and takes a
                // full path; if none is found the entity idles and the blocked step is tried again
                // later.
                default:
                    NavigationGrid.GetNearestFree( ref m_actual_target, me.m_size );
                    Queue<Grid2> path;
                    if (NavigationGrid.GetPath(me.m_position, m_actual_target, out path, me.m_size)) {
                        m_waypoints = path;
                    } else {
                        me.m_animation.CrossFade("idle");
                    }
                    break;
                
                }
                
                return;
            }
            
            next = m_waypoints.Dequeue();
            // The footprint moves to the destination before the walk starts, so other entities see
            // that cell as taken for the whole step.
            NavigationGrid.FreeGrid( me.m_position, me.m_size );
            NavigationGrid.OccupyGrid( next, me.m_size );
            
            float speed = m_node_speed == 0f ? me.m_speed : m_node_speed;
            
            // movement z-compensation

            if (next.y == me.m_position.y) {
                // Applies to sideways steps, where y stays the same; diagonal steps get the factor
                // below instead.
                speed *= Constants.zMoveCompensation;
            }

            // movement xz-compensation
            
            if (next.y != me.m_position.y && next.x != me.m_position.x)
            {
                speed *= Constants.xzMoveCompensation;
            }

            m_current_origin3d = NavigationGrid.GetLocator(
                me.m_position,
                me.m_size
            );
            m_current_target3d = NavigationGrid.GetLocator(
                next, me.m_size
            );
            float distance = (m_current_target3d - m_current_origin3d).magnitude;
            // Step duration is world distance over speed, e.g. 1.5 units at speed 2 take 0.75
            // seconds.
            m_translate_time = distance / speed;
            me.m_position = next;
            m_translate_start = Time.time;
            m_is_moving = true;
            me.m_animation.CrossFade("walk");
        }

        if (m_is_moving) {
            // An interruption restarts the step from wherever the transform is, toward the logical
            // cell, at the entity's m_speed without node speed or compensation.
            if (me.m_move_interrupted) {
                m_current_origin3d = me.transform.position;
                m_current_target3d = NavigationGrid.GetLocator(me.m_position, me.m_size);
                float distance = (m_current_target3d  - m_current_origin3d).magnitude;
                m_translate_start = Time.time;
                m_translate_time = distance / me.m_speed;
                me.m_move_interrupted = false;
            }
            // A zero-length step has nothing to interpolate, so it ends at once.
            if (m_translate_time > 0f) {
                
                // E.g. a 0.5-second step started at 10.0 is at fraction 0.5 at 10.25; the clamp
                // stops the lerp from overshooting the target.
                float fraction = (Time.time - m_translate_start) / m_translate_time;
                fraction = (fraction > 1f) ? 1f : fraction;
                
                me.transform.position = Vector3.Lerp(
                    m_current_origin3d,
                    m_current_target3d,
                    fraction
                );
                if (m_look_at_target) {
                    // RotateTowards turns at most m_rotate_speed degrees per frame toward the
                    // vector from target back to origin.
                    me.transform.rotation = Quaternion.RotateTowards(
                        me.transform.rotation,
                        Quaternion.LookRotation(m_current_origin3d - m_current_target3d),
                        me.m_rotate_speed
                    );
                }
                
                if (fraction >= 1f) {
                    m_is_moving = false;
                }
            } else {
                
                m_is_moving = false;
            }
            
        }
    }
    
    public override void OnStateExit()
    {
        DeactivateEffects(EFFECT_NAME);
        base.OnStateExit();
    }

    public override void OnStateDestroy()
    {
        DeactivateEffects(EFFECT_NAME);
        base.OnStateDestroy();
    }

    public override BaseBehaviour Clone(EnemyEntity instance)
    {
        // Only configuration is copied; target cell, path and timing are rebuilt by OnStateEnter,
        // and the copy is bound to the given instance.
        BehaviourMoveRampage newBehaviour = new BehaviourMoveRampage();
        newBehaviour.CopyBaseMembers(this);
        newBehaviour.m_target = m_target;
        newBehaviour.m_onfail = m_onfail;
        newBehaviour.m_look_at_target = m_look_at_target;
        newBehaviour.m_node_speed = m_node_speed;
        newBehaviour.me = instance;
        return newBehaviour;
    }

    public override bool FromXML(XElement node)
    {
        if (!base.FromXML(node)) {
            return false;
        }

        // Only the exact value "yes" locks rotation; any other value, or no attribute, keeps
        // facing on.
        if (node.Attribute("lock_rotate") != null) {
            if (node.Attribute("lock_rotate").Value == "yes") {
                m_look_at_target = false;
            } else {
                m_look_at_target = true;
            }
        } else {
            m_look_at_target = true;
        }
        if (node.Attribute("speed") != null) {
            // Invariant culture makes "1.5" parse the same under any locale; a bad value falls
            // back to 0, the entity's own speed.
            if (!float.TryParse(
                node.Attribute("speed").Value,
                System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture,
                out m_node_speed))
            {
                m_node_speed = 0f;
            }
        } else {
            m_node_speed = 0f;
        }
        // Only one of x and y, with no dir, still counts as no target.
        if ((node.Attribute("x") == null || node.Attribute("y") == null)
            && node.Attribute("dir") == null)
        {
            m_target.type = MoveTargetType.UNDEFINED;
        }
        // dir takes precedence over x and y, in the form "<direction> [amount]", e.g. "fl 2" or
        // "b"; an unknown direction fails the whole node.
        if (node.Attribute("dir") != null) {
            m_target.type = MoveTargetType.RELATIVE;
            string[] vals = node.Attribute("dir").Value.Split(' ');
	        switch (vals[0]) {
	        case "f": case "fw": case "forward":	m_target.dir = RelativeDirection.FORWARD;	break;
	        case "b": case "bw": case "back": case "backward":
                                                    m_target.dir = RelativeDirection.BACKWARD;	break;
	        case "l": case "lt": case "left":		m_target.dir = RelativeDirection.LEFT;		break;
	        case "r": case "rt": case "right":		m_target.dir = RelativeDirection.RIGHT;		break;
	        case "fl":								m_target.dir = RelativeDirection.FORWARD_LEFT;	break;
	        case "fr":								m_target.dir = RelativeDirection.FORWARD_RIGHT;	break;
            case "bl":                              m_target.dir = RelativeDirection.BACKWARD_LEFT; break;
            case "br":                              m_target.dir = RelativeDirection.BACKWARD_RIGHT; break;
	        default:
		        return false;
	        }
	        if (vals.Length > 1) {
		        if (!m_target.amount.FromString(vals[1])) {
			        return false;
		        }
	        } else {
		        m_target.amount.min = 1;
		        m_target.amount.max = 1;
	        }
	        // This early return leaves onfail unread, so relative moves keep the current m_onfail
	        // value.
	        return true;
        }
        if (node.Attribute("x") != null && node.Attribute("y") != null) {
            m_target.type = MoveTargetType.POINT;
            if (!m_target.x.FromString(node.Attribute("x").Value)) {
                return false;
            }
            if (!m_target.y.FromString(node.Attribute("y").Value)) {
                return false;
            }
            // Both range corners are converted through NavigationGrid.RelativeToCenter with a 1x1
            // size.
            NavigationGrid.RelativeToCenter(ref m_target.x.min, ref m_target.y.min, new Grid2(1, 1));
            NavigationGrid.RelativeToCenter(ref m_target.x.max, ref m_target.y.max, new Grid2(1, 1));
        }
        // Only "skip" and "wait" are recognised; anything else, or no attribute, means NEAREST.
        if (node.Attribute("onfail") == null) {
            m_onfail = BEHAVIOUR_FAIL.NEAREST;
        } else {
            switch (node.Attribute("onfail").Value) {
            case "skip":	m_onfail = BEHAVIOUR_FAIL.SKIP;		break;
            case "wait":	m_onfail = BEHAVIOUR_FAIL.WAIT;		break;
            default:		m_onfail = BEHAVIOUR_FAIL.NEAREST;	break;
            }
        }
        return true;
    }
}
