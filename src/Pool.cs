/*
 * Recycles GameObject instances. Pull reuses a free instance made from the same original, or
 * instantiates a new one when none is free. ReturnToPool deactivates an instance and marks it
 * free, and Cleanup destroys every tracked instance. _originals maps each instance the pool
 * created to its original, and _free holds the inactive ones awaiting reuse. PoolComponent
 * children get OnPoolInitialization once at creation, OnPoolActivation on each pull and
 * OnPoolDeactivation on each return.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Pool
{
    private static readonly Dictionary<GameObject, GameObject> _originals = new Dictionary<GameObject, GameObject>();
    private static readonly List<GameObject> _free = new List<GameObject>();

    public static GameObject Pull(GameObject original, Transform parent)
    {
        // Instances destroyed elsewhere compare equal to null under Unity's equality, so they are
        // pruned before the lookup indexes _originals with them.
        _free.RemoveAll(x => x == null);
        GameObject instance = _free.FirstOrDefault(x => _originals[x] == original);
        if (instance == null)
        {
            return Instantiate(original, parent);
        }

        _free.Remove(instance);
        instance.transform.parent = parent;
        Activate(instance);
        return instance;
    }

    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        GameObject instance = Object.Instantiate(original);
        instance.transform.parent = parent;
        _originals.Add(instance, original);
        foreach (PoolComponent component in instance.GetComponentsInChildren<PoolComponent>(true))
        {
            component.OnPoolInitialization();
        }
        Activate(instance);
        return instance;
    }

    public static void ReturnToPool(GameObject instance)
    {
        // Objects the pool did not create are destroyed instead of being kept.
        if (!_originals.ContainsKey(instance))
        {
            Object.Destroy(instance);
            return;
        }

        foreach (PoolComponent component in instance.GetComponentsInChildren<PoolComponent>(true))
        {
            component.OnPoolDeactivation();
        }
        instance.SetActive(false);
        // Returning the same instance twice still lists it once, so two pulls cannot hand out one
        // object.
        if (!_free.Contains(instance))
        {
            _free.Add(instance);
        }
    }

    public static void Cleanup()
    {
        foreach (GameObject instance in _originals.Keys.Where(x => x != null))
        {
            Object.Destroy(instance);
        }
        _originals.Clear();
        _free.Clear();
    }

    private static void Activate(GameObject instance)
    {
        instance.SetActive(true);
        foreach (PoolComponent component in instance.GetComponentsInChildren<PoolComponent>(true))
        {
            component.OnPoolActivation();
        }
    }
}
