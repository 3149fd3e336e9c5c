/*
 * Pools instantiated GameEntity objects per resource id, reusing entities whose m_is_alive flag is
 * false before instantiating new ones through ResourceManager. AddToPool prewarms an id with one
 * inactive instance parented under the scene object named "PooledObjects". ClearInactive trims
 * each list back to that first instance plus any entities marked m_dontDelete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class ResourcePool {
    static Transform m_resourceParent;

    private static Dictionary<string, List<GameEntity>> m_entities = new Dictionary<string, List<GameEntity>>();

    public static GameEntity GetResource(string id) {

        List<GameEntity> value;
        if (!m_entities.TryGetValue(id, out value))
        {
            value = new List<GameEntity>();
            m_entities[id] = value;
        }

        // The first entity with m_is_alive false is reactivated and returned; a new instance is
        // created only when every pooled entity for the id is alive.
        foreach (GameEntity e in m_entities[id])
        {
            if (!e.m_is_alive)
            {
                e.SetActive();
                return e;
            }
        }

        try
        {
            // New instances join the pool list but are not parented under the pool object. If
            // instantiation throws an ArgumentException, it is logged and null is returned.
            GameObject c = (GameObject) GameObject.Instantiate(ResourceManager.GetResource(id));
            GameEntity g = c.GetComponent<GameEntity>();
            g.ResolveReferences();
            g.SetActive();
            value.Add(g);
            return g;
        }
        catch (ArgumentException e)
        {
            if (GameManager.DEBUG_ENABLED)
            {
                Debug.Log(e);
            }
        }

        return null;
    }

    public static void ClearPool()
    {
        m_entities.Clear();
    }

    public static void AttachToPoolParent(GameEntity entity)
    {
        if (m_resourceParent == null)
        {
            m_resourceParent = GameObject.Find("PooledObjects").transform;
        }
        entity.transform.parent = m_resourceParent;
    }

    public static void ClearInactive()
    {
        // m_resourceParent must already have been set by AttachToPoolParent or AddToPool before
        // this runs.
        Transform[] transforms = m_resourceParent.GetComponentsInChildren<Transform>(true);

        foreach (KeyValuePair<string, List<GameEntity>> pair in m_entities)
        {
            if (pair.Value.Count > 1)
            {
                List<GameEntity> persistentItems = new List<GameEntity>();
                // Index 0 is always kept. Of the rest, only entities marked m_dontDelete survive:
                // for [A, B, C] with only C marked, B is destroyed and the list becomes [A, C].
                for (int i = 1; i < pair.Value.Count; i++)
                {
                    if (!pair.Value[i].m_dontDelete)
                    {
                        GameObject.Destroy(pair.Value[i].gameObject);
                    }
                    else
                    {
                        persistentItems.Add(pair.Value[i]);
                    }
                }

                pair.Value.RemoveRange(1, pair.Value.Count - 1);
                pair.Value.AddRange(persistentItems);
            }
        }
        Resources.UnloadUnusedAssets();
    }

    public static void RemoveFromPool(GameEntity entity)
    {

    }

    public static void AddToPool(string name)
    {
        if (!m_entities.ContainsKey(name))
        {
            GameObject g = (GameObject) GameObject.Instantiate(ResourceManager.GetResource(name));
            GameEntity e = g.GetComponent<GameEntity>();
            e.ResolveReferences();
            e.SetInactive();
            AttachToPoolParent(e);
            List<GameEntity> obj = new List<GameEntity>();
            obj.Add(e);
            m_entities.Add(name, obj);
        }
    }
}
