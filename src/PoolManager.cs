using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses released copies of a prefab instead of making new ones. Copies are pooled by the
/// prefab's name, which they take.
/// </summary>
public static class PoolManager
{
	private static readonly Dictionary<string, List<GameObject>> pools = new Dictionary<string, List<GameObject>>();

	public static GameObject SpawnObject(GameObject prefab)
	{
		List<GameObject> pool;
		if (pools.TryGetValue(prefab.name, out pool))
		{
			// Copies destroyed with their scene are skipped.
			pool.RemoveAll(o => o == null);
			if (pool.Count > 0)
			{
				GameObject reused = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
				Rigidbody2D rb = reused.GetComponent<Rigidbody2D>();
				if (rb != null)
				{
					rb.velocity = Vector2.zero;
				}
				reused.SetActive(true);
				return reused;
			}
		}
		GameObject obj = Object.Instantiate(prefab);
		obj.name = prefab.name;
		return obj;
	}

	// The object is only deactivated, so it stays readable after the call.
	public static void ReleaseObject(GameObject obj)
	{
		obj.SetActive(false);
		List<GameObject> pool;
		if (!pools.TryGetValue(obj.name, out pool))
		{
			pool = new List<GameObject>();
			pools[obj.name] = pool;
		}
		if (!pool.Contains(obj))
		{
			pool.Add(obj);
		}
	}
}
