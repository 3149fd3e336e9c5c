/*
 * Plays an enemy's death. After a random delay of up to 0.1 s it plays a randomly chosen death
 * animation. It then plays that animation's "_exit" follow-up with an effect chosen by
 * m_deathType, plays sounds, frees the grid cells and may roll for a pickup. When the exit
 * animation ends, OnStateExit raises the die event (except for wall deaths) and deactivates the
 * entity. Wall deaths raise the reach-wall event on entry, then either end at once or, with
 * m_die_on_wall, damage the player once during the exit animation. Subclasses extend DoEnter and
 * DoExit.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
public class BehaviourDie : BaseBehaviour
{
	public enum DeathType
	{
		REGULAR,
		FIRE,
		ICE,
		EARTH
	}
	private enum DeathSequence
	{
		WAIT,
		ENTER,
		EXIT
	}
	private const string EFFECT_DEATH = "die";
	private const string EFFECT_DEATH_ICE = "ice_death";
	private const string EFFECT_DEATH_FIRE = "fire_death";
	private const string EFFECT_DEATH_EARTH = "earth_death";
	private string m_selected_death;
	private BehaviourDie.DeathSequence m_state;
	private float m_wait_time;
	private float m_start_time;
	private bool m_damageApplied;
	/// <summary>
	/// Chooses the effect in DoExit. It is reset to REGULAR after each use, so it must be set again
	/// before every death.
	/// </summary>
	public BehaviourDie.DeathType m_deathType;
	public BehaviourDie()
	{
		this.m_vfxNames.Add(EFFECT_DEATH_EARTH);
		this.m_vfxNames.Add(EFFECT_DEATH_FIRE);
		this.m_vfxNames.Add(EFFECT_DEATH_ICE);
		this.m_vfxNames.Add(EFFECT_DEATH);
	}
	public override void OnStateEnter()
	{
		base.OnStateEnter();
		// Wall deaths free the grid cells here, on entry; other deaths free them in DoExit.
		// Without m_die_on_wall the behaviour ends at once through OnStateExit.
		if (this.me.m_last_damage_type == DamageType.REACH_WALL)
		{
			NavigationGrid.FreeGrid(this.me.m_position, this.me.m_size);
			EventManager.RaiseOnEnemyReachWall(this.me);
			if (!this.me.m_die_on_wall)
			{
				this.OnStateExit();
			}
		}
		// The dying entity stops receiving buffs and stays invincible until exit.
		this.me.m_recieve_buff = false;
		this.me.m_buff_emitter = null;
		this.me.m_is_invincible = true;
		this.m_state = BehaviourDie.DeathSequence.WAIT;
		this.m_start_time = Time.time;
		this.m_wait_time = UnityEngine.Random.Range(0f, 0.1f);
	}
	public override void OnStateUpdate()
	{
		switch (this.m_state)
		{
		case BehaviourDie.DeathSequence.WAIT:
			if (Time.time > this.m_start_time + this.m_wait_time)
			{
				this.DoEnter();
			}
			break;
		case BehaviourDie.DeathSequence.ENTER:
			if (!this.me.m_animation.isPlaying)
			{
				this.DoExit();
			}
			break;
		case BehaviourDie.DeathSequence.EXIT:
			// For wall deaths with m_die_on_wall, player damage is raised once. That happens when
			// m_damage_time has passed since entry (the random wait included) or when the
			// animation stops, whichever comes first. m_damageApplied stops a second raise.
			if (this.me.m_last_damage_type == DamageType.REACH_WALL && this.me.m_die_on_wall && Time.time > this.m_start_time + this.me.m_damage_time && !this.m_damageApplied)
			{
				EventManager.RaiseOnPlayerTakeDamage(this.me.m_damage);
				this.m_damageApplied = true;
			}
			else if (this.me.m_last_damage_type == DamageType.REACH_WALL && this.me.m_die_on_wall && !this.m_damageApplied && !this.me.m_animation.isPlaying)
			{
				EventManager.RaiseOnPlayerTakeDamage(this.me.m_damage);
				this.m_damageApplied = true;
			}
			if (!this.me.m_animation.isPlaying)
			{
				this.OnStateExit();
			}
			break;
		}
	}
	protected virtual void DoEnter()
	{
		// Random.Range with int bounds excludes the upper bound, so any index of m_animation_die
		// can be picked.
		this.m_selected_death = this.me.m_animation_die[UnityEngine.Random.Range(0, this.me.m_animation_die.Length)];
		this.me.m_animation.Play(this.m_selected_death);
		this.m_state = BehaviourDie.DeathSequence.ENTER;
	}
	protected virtual void DoExit()
	{
		this.m_state = BehaviourDie.DeathSequence.EXIT;
		this.me.m_animation.Play(this.m_selected_death + "_exit");
		if (this.m_deathType != BehaviourDie.DeathType.EARTH)
		{
			if (this.m_deathType != BehaviourDie.DeathType.FIRE)
			{
				if (this.m_deathType != BehaviourDie.DeathType.ICE)
				{
					if (this.m_deathType == BehaviourDie.DeathType.REGULAR)
					{
						this.ActivateEffects(EFFECT_DEATH);
					}
				}
				else
				{
					this.ActivateEffects(EFFECT_DEATH_ICE);
				}
			}
			else
			{
				this.ActivateEffects(EFFECT_DEATH_FIRE);
			}
		}
		else
		{
			this.ActivateEffects(EFFECT_DEATH_EARTH);
		}
		SoundManager.PlaySound(this.me.audio, this.me.m_sound_die, false, false, 0f);
		SoundManager.PlayStatic(this.me.m_sound_death_chatter, Vector3.zero);
		if (this.me.m_last_damage_type != DamageType.REACH_WALL)
		{
			NavigationGrid.FreeGrid(this.me.m_position, this.me.m_size);
			if (this.me.m_has_pickup)
			{
				// The roll is a whole number from 0 to 99. Each probability is subtracted in turn,
				// and the first entry that brings it to 0 or below is raised. For example, weights
				// 30 then 20 with a roll of 40 give 10, then -10, so the second entry drops; a
				// roll of 60 drops nothing.
				float num = (float)UnityEngine.Random.Range(0, 100);
				foreach (KeyValuePair<string, float> current in this.me.m_pickup_probability)
				{
					num -= current.Value;
					if (num <= 0f)
					{
						EventManager.RaiseOnEnemyPickup(current.Key);
						break;
					}
				}
			}
		}
		this.m_deathType = BehaviourDie.DeathType.REGULAR;
	}
	/// <summary>
	/// Turns off all four effects and skips the die event for wall deaths, which were already
	/// reported as reach-wall. Then it clears invincibility and deactivates the entity.
	/// </summary>
	public override void OnStateExit()
	{
		this.DeactivateEffects(EFFECT_DEATH_EARTH);
		this.DeactivateEffects(EFFECT_DEATH_FIRE);
		this.DeactivateEffects(EFFECT_DEATH_ICE);
		this.DeactivateEffects(EFFECT_DEATH);
		base.OnStateExit();
		if (this.me.m_last_damage_type != DamageType.REACH_WALL)
		{
			EventManager.RaiseOnEnemyDie(this.me);
		}
		this.me.m_is_invincible = false;
		this.me.SetInactive();
	}
	/// <summary>
	/// Same teardown as OnStateExit, but it does not raise the die event.
	/// </summary>
	public override void OnStateDestroy()
	{
		this.DeactivateEffects(EFFECT_DEATH_EARTH);
		this.DeactivateEffects(EFFECT_DEATH_FIRE);
		this.DeactivateEffects(EFFECT_DEATH_ICE);
		this.DeactivateEffects(EFFECT_DEATH);
		base.OnStateDestroy();
		this.me.m_is_invincible = false;
		this.me.SetInactive();
	}
	/// <summary>
	/// m_deathType is not copied, so clones start as REGULAR.
	/// </summary>
	public override BaseBehaviour Clone(EnemyEntity instance)
	{
		BehaviourDie clone = new BehaviourDie();
		clone.CopyBaseMembers(this);
		clone.me = instance;
		return clone;
	}
	public override bool FromXML(XElement node)
	{
		return base.FromXML(node);
	}
}
