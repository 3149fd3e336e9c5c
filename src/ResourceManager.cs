/*
 * Loads Unity assets from Resources by path on the first request and caches them in a dictionary,
 * so later requests for the same path return the same object without another Resources.Load call.
 * A path that is not found is cached as null as well.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class ResourceManager
{
    private static Dictionary<string, UnityEngine.Object> resources = new Dictionary<string, UnityEngine.Object>();

    public static UnityEngine.Object GetResource(string resourceID)
    {
        UnityEngine.Object value;
        if (!resources.TryGetValue(resourceID, out value))
        {
            LoadeResource(resourceID);
        }
        
        return resources[resourceID];
    }

    public static void LoadeResource(string resourceID)
    {
        try
        {
            resources[resourceID] = Resources.Load(resourceID);
        }
        catch (Exception e)
        {
            if (GameManager.DEBUG_ENABLED)
            {
                Debug.Log(e);
            }
        }
    }
}
