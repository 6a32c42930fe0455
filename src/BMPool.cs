using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prefab instances kept for reuse, keyed by prefab name. GetItem hands out an idle one (or a new
/// one), under parent and active; Abandon releases it and keeps it, inactive, for the next GetItem.
/// </summary>
public static class BMPool
{
	private static readonly Dictionary<string, List<GameObject>> idle = new Dictionary<string, List<GameObject>>();
	private static readonly Dictionary<GameObject, string> keys = new Dictionary<GameObject, string>();

	public static GameObject GetItem(string key, Transform parent = null)
	{
		List<GameObject> list;
		if (!idle.TryGetValue(key, out list))
			idle[key] = list = new List<GameObject>();
		list.RemoveAll(g => g == null);

		GameObject go;
		if (list.Count > 0)
		{
			go = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
		}
		else
		{
			go = Object.Instantiate(Resources.Load<GameObject>(key));
			go.name = key;
			keys[go] = key;
		}

		go.transform.SetParent(parent, false);
		go.SetActive(true);
		return go;
	}

	public static T GetItem<T>(string key, Transform parent = null) where T : Component
	{
		return GetItem(key, parent).GetComponent<T>();
	}

	public static void Abandon(GameObject go)
	{
		if (go == null)
			return;

		foreach (BMRecycler recycler in go.GetComponents<BMRecycler>())
			recycler.Release();
		go.SetActive(false);

		string key;
		if (keys.TryGetValue(go, out key) && !idle[key].Contains(go))
			idle[key].Add(go);
	}
}
