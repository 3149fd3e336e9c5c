using UnityEngine;

/// <summary>
/// Base of the pooled objects ResourcePool hands out (enemies, the UFO, debug markers). An entity
/// that is not alive may be reused for the next request of the same resource.
/// </summary>
public class GameEntity : MonoBehaviour
{
	public bool m_is_alive;

	/// <summary>
	/// Kept by ResourcePool.ClearInactive.
	/// </summary>
	public bool m_dontDelete;

	/// <summary>
	/// Called once, right after the entity is instantiated.
	/// </summary>
	public virtual void ResolveReferences()
	{
	}

	public virtual void SetActive()
	{
		m_is_alive = true;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Puts the entity away under the pool's parent until it is handed out again.
	/// </summary>
	public virtual void SetInactive()
	{
		m_is_alive = false;
		gameObject.SetActive(false);
		ResourcePool.AttachToPoolParent(this);
	}
}
