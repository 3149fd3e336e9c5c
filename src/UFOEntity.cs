using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UFO of a wave that has one; it flies the wave's scripted steps (UFOBehaviourNode): it enters
/// from beyond the back of the field to a cell, moves from cell to cell, idles, opens to drop the
/// wave's enemies on the cell under it, closes and exits, each step lasting its time. When the steps
/// are done it goes back to the pool.
/// </summary>
public class UFOEntity : GameEntity
{
	/// <summary>
	/// How high it flies, and how far behind the field it enters and exits.
	/// </summary>
	private const float HEIGHT = 10f;
	private const float OFF_FIELD = 20f;

	/// <summary>
	/// The cell under it.
	/// </summary>
	public Grid2 m_position;

	private List<UFOBehaviourNode> m_steps;
	private int m_step;
	private float m_stepStartTime;
	private Vector3 m_from;
	private Vector3 m_to;
	private bool m_open;
	private float m_openTime;
	private Animation m_animation;

	public override void ResolveReferences()
	{
		m_animation = GetComponent<Animation>();
	}

	public void Fly(List<UFOBehaviourNode> steps)
	{
		m_steps = steps;
		m_step = -1;
		m_open = false;
		m_openTime = -1f;
		NextStep();
	}

	/// <summary>
	/// Whether the enemy whose delay (seconds after the UFO opens) this is comes out now: once the
	/// delay has passed while it is open, and at once when it has closed or gone.
	/// </summary>
	public bool Drops(float delay)
	{
		return !m_is_alive || (m_openTime >= 0f && (!m_open || Time.time >= m_openTime + delay));
	}

	private void NextStep()
	{
		m_step++;
		if (m_step >= m_steps.Count)
		{
			SetInactive();
			return;
		}
		UFOBehaviourNode step = m_steps[m_step];
		m_stepStartTime = Time.time;
		m_from = transform.position;
		m_to = m_from;
		Vector3 cell = NavigationGrid.GetLocator(step.position, new Grid2(1, 1)) + new Vector3(0f, HEIGHT, 0f);
		switch (step.type)
		{
			case UFOBehaviourType.ENTER:
				m_from = cell + new Vector3(0f, 0f, OFF_FIELD);
				m_to = cell;
				m_position = step.position;
				break;
			case UFOBehaviourType.MOVE:
				m_to = cell;
				m_position = step.position;
				break;
			case UFOBehaviourType.EXIT:
				m_to = m_from + new Vector3(0f, 0f, OFF_FIELD);
				break;
			case UFOBehaviourType.OPEN:
				m_open = true;
				m_openTime = Time.time;
				m_animation.Play("open");
				break;
			case UFOBehaviourType.CLOSE:
				m_open = false;
				m_animation.Play("close");
				break;
		}
		transform.position = m_from;
	}

	private void Update()
	{
		UFOBehaviourNode step = m_steps[m_step];
		float t = step.time > 0f ? (Time.time - m_stepStartTime) / step.time : 1f;
		transform.position = Vector3.Lerp(m_from, m_to, t);
		if (t >= 1f)
		{
			NextStep();
		}
	}
}
