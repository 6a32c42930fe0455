using UnityEngine;
using TMPro;

/// <summary>Writes a localized text to the TextMeshPro beside it.</summary>
[RequireComponent(typeof(TextMeshPro))]
public class LocalizationText : MonoBehaviour
{
	public void SetText(string key)
	{
		GetComponent<TextMeshPro>().text = Singleton<LocalizationManager>.Instance.GetString(key);
	}
}
