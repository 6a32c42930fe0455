using UnityEngine;

/// <summary>Shows a button with a pop-in, or hides it.</summary>
public class ButtonShowupAnimation : MonoBehaviour
{
	public void Show(bool show)
	{
		gameObject.SetActive(show);
	}
}
