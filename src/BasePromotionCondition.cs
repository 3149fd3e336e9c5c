/*
 * Base for promotion conditions, built as a small state machine of INITIAL, ACTIVE, DELAY and
 * DONE. Subclasses test player data in CheckCondition and call RaiseEvent, which passes the
 * condition to each OnTriggerFired subscriber.
 */
using UnityEngine;
using System.Xml.Linq;

public class BasePromotionCondition : MonoBehaviour {

	public float m_delay;	

	protected State m_state;
	protected float m_timer;
	protected string m_id;

	public delegate void TriggerFiredEventHandler(BasePromotionCondition trigger);

	public event TriggerFiredEventHandler OnTriggerFired;	

	public virtual void Reset() {
		m_state = State.INITIAL;
		m_timer = 0;
	}

	public virtual void OnDisable() {
		Deactivate();
	}

	/// <summary>
	/// While in DELAY, adds up frame time and raises the event once m_delay seconds have passed.
	/// </summary>
	public virtual void Update() {
		if (m_state == State.DELAY) {
			m_timer += Time.deltaTime;
			if (m_timer >= m_delay) {
				RaiseEvent();
			}
			return;
		}
	}
	
	/// <summary>
	/// Only a condition still in INITIAL moves to ACTIVE and registers its events, so Reset must
	/// come before a second activation.
	/// </summary>
	public virtual void Activate() {
		if (m_state == State.INITIAL) {
			m_state = State.ACTIVE;
			RegisterEvents();
			return;
		}
	}

	public virtual void Deactivate() {
		if (m_state != State.DONE) {
			m_state = State.DONE;
			ReleaseEvents();
			return;
		}
	}

	protected void RaiseEvent() {
		if (OnTriggerFired != null) {
			OnTriggerFired(this);
		}
	}

	public virtual void Init(XElement xml) {
		m_id = xml.GetAttributeString("id");
	}

	public virtual void ReleaseEvents() {
	}

	public virtual void RegisterEvents() {
	}

	public virtual bool CheckCondition() {
		return false;
	}

	protected enum State {
		INITIAL,
		ACTIVE,
		DELAY,
		DONE
	}
}
