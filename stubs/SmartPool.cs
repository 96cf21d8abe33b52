// Stand-in for the pooling asset that the scripts use (outside code): a small working pool that
// reuses inactive copies of each prefab.
using System.Collections.Generic;
using UnityEngine;

public static class SmartPool
{
    private static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    /// <summary>Reuses an inactive copy of the prefab or makes one; placed, then activated, so
    /// OnEnable runs on every spawn.</summary>
    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        List<GameObject> pool;
        if (!pools.TryGetValue(prefab, out pool)) pools[prefab] = pool = new List<GameObject>();
        pool.RemoveAll(copy => copy == null);
        GameObject spawned = pool.Find(copy => !copy.activeSelf);
        if (spawned == null)
        {
            spawned = Object.Instantiate(prefab, position, rotation);
            spawned.SetActive(false);
            pool.Add(spawned);
        }
        spawned.transform.position = position;
        spawned.SetActive(true);
        return spawned;
    }

    public static void Despawn(GameObject spawned)
    {
        spawned.SetActive(false);
    }
}
