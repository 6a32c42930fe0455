using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scenes and popups. ChangeTo replaces the scene; ShowPopup opens a popup over the others;
/// QueuePopup opens one once no popup is open, in the order queued; ClosePopup closes one and hands
/// its result to the opener. The lock blocks taps and presses; the back key goes to OnEscape of the
/// top popup, else of the scene.
/// </summary>
public static class Scene
{
	private class Popup
	{
		public string name;
		public object param;
		public Action<object> onClose;
		public GameObject root;
	}

	/// <summary>Polls the back key each frame; it lives across scenes.</summary>
	private class BackKey : MonoBehaviour
	{
		private void Update()
		{
			if (!Input.GetKeyDown(KeyCode.Escape) || IsLocked)
				return;

			GameObject target = open.Count > 0 ? open[open.Count - 1].root : current;
			if (target != null)
				target.SendMessage("OnEscape", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	private static readonly List<Popup> open = new List<Popup>();
	private static readonly Queue<Popup> queued = new Queue<Popup>();
	private static GameObject current;
	private static BackKey backKey;

	public static bool IsLocked { get; private set; }

	public static void Lock()
	{
		IsLocked = true;
	}

	/// <summary>Locks with a label; the label ("Loading") names what is awaited.</summary>
	public static void Lock(string label)
	{
		Lock();
	}

	public static void Unlock()
	{
		IsLocked = false;
	}

	/// <summary>Leaves the current scene, builds the named one and enters it with param.</summary>
	public static void ChangeTo(string name, object param = null)
	{
		Prepare();

		IGameScene old = current == null ? null : current.GetComponent<IGameScene>();
		if (old != null)
			old.OnLeaveScene();

		open.Clear();
		queued.Clear();
		Application.LoadLevel(name);
		current = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().First(m => m is IGameScene).gameObject;
		current.GetComponent<IGameScene>().OnEnterScene(param);
	}

	public static void ShowPopup(string name, object param = null, Action<object> onClose = null)
	{
		Open(new Popup { name = name, param = param, onClose = onClose });
	}

	/// <summary>Opens the popup once every popup open or queued before it has closed.</summary>
	public static void QueuePopup(string name, object param = null, Action<object> onClose = null)
	{
		Popup popup = new Popup { name = name, param = param, onClose = onClose };
		if (open.Count == 0 && queued.Count == 0)
			Open(popup);
		else
			queued.Enqueue(popup);
	}

	/// <summary>Closes the named popup and calls its onClose with result; a popup not open is ignored.</summary>
	public static void ClosePopup(string name, object result = null)
	{
		Popup popup = open.LastOrDefault(p => p.name == name);
		if (popup == null)
			return;

		open.Remove(popup);
		IPopupWnd wnd = popup.root.GetComponent<IPopupWnd>();
		if (wnd != null)
			wnd.OnLeavePopup();
		UnityEngine.Object.Destroy(popup.root);

		if (popup.onClose != null)
			popup.onClose(result);

		if (open.Count == 0 && queued.Count > 0)
			Open(queued.Dequeue());
	}

	/// <summary>Calls the named method, public or not, on the scene's live T.</summary>
	public static void SendMessage<T>(string method) where T : Component
	{
		T target = UnityEngine.Object.FindObjectOfType<T>();
		if (target != null)
			target.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The bounds of every active renderer under root.</summary>
	public static Bounds GetRenderBound(GameObject root)
	{
		Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0)
			return new Bounds(root.transform.position, Vector3.zero);

		Bounds bounds = renderers[0].bounds;
		foreach (Renderer r in renderers)
			bounds.Encapsulate(r.bounds);
		return bounds;
	}

	private static void Open(Popup popup)
	{
		Prepare();

		popup.root = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(popup.name));
		popup.root.name = popup.name;
		open.Add(popup);

		IPopupWnd wnd = popup.root.GetComponent<IPopupWnd>();
		if (wnd != null)
			wnd.OnEnterPopup(popup.param);
	}

	/// <summary>Makes the back-key object; when the engine has dropped it, the old scene state goes too.</summary>
	private static void Prepare()
	{
		if (backKey != null)
			return;

		open.Clear();
		queued.Clear();
		current = null;
		IsLocked = false;

		GameObject go = new GameObject("Scene");
		go.hideFlags = HideFlags.HideAndDontSave;
		UnityEngine.Object.DontDestroyOnLoad(go);
		backKey = go.AddComponent<BackKey>();
	}
}
