using UnityEngine;
using TMPro;

/// <summary>
/// The bar that names the selected pack at the top or bottom edge of the pack list while that pack
/// is scrolled off that edge.
/// </summary>
public class PackageSceneNavigation : MonoBehaviour
{
	public enum STATE
	{
		NONE,
		TOP,
		BOTTOM
	}

	[SerializeField]
	private TextMeshPro top;
	[SerializeField]
	private TextMeshPro bottom;

	/// <summary>Names the newly selected pack, which is in view, so neither bar shows.</summary>
	public void SetInfo(int selectedPackIndex)
	{
		string name = Singleton<LocalizationManager>.Instance.GetString(string.Format("package_{0}_b", selectedPackIndex + 1));
		top.text = name;
		bottom.text = name;
		SetMask(STATE.NONE);
	}

	public void SetMask(STATE state)
	{
		top.gameObject.SetActive(state == STATE.TOP);
		bottom.gameObject.SetActive(state == STATE.BOTTOM);
	}
}
