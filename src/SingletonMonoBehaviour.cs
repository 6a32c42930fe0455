using UnityEngine;

/// <summary>
/// The scene's live instance of T, found when first asked for, or made from its prefab when the
/// scene has none. Subclasses may declare their own Awake, so nothing here relies on one.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<T>();
			if (instance == null)
				instance = Instantiate(Resources.Load<GameObject>(typeof(T).Name)).GetComponent<T>();
			return instance;
		}
	}
}
