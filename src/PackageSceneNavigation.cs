using UnityEngine;

/// <summary>The marker of the selected pack, and the hint that it is scrolled off the top or bottom.</summary>
public class PackageSceneNavigation : MonoBehaviour
{
	public enum STATE
	{
		NONE,
		TOP,
		BOTTOM
	}

	public void SetInfo(int selectedPackIndex)
	{
	}

	public void SetMask(STATE state)
	{
	}
}
