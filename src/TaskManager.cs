using System.Collections;
using UnityEngine;

/// <summary>Runs coroutines for classes that are not components, on an object that lives across scenes.</summary>
public static class TaskManager
{
	private class Runner : MonoBehaviour
	{
	}

	private static Runner runner;

	public static Coroutine StartCoroutine(IEnumerator routine)
	{
		if (runner == null)
		{
			GameObject go = new GameObject("TaskManager");
			go.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}
		return runner.StartCoroutine(routine);
	}
}
