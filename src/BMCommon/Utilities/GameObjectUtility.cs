/*
 * Makes one HOTween tween for each tk2d sprite or TextMeshPro text among the given components, and
 * skips every other component. Only the alpha of the colour changes. The recursive extensions
 * gather components from the object and all its children, inactive ones included.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;

namespace BMCommon.Utilities
{
	/// <summary>Fades every sprite and text under the object.</summary>
	public static class GameObjectUtility
	{
		public static void FadeInRecursively(this GameObject go, float duration, float alpha)
		{
			Fade(go.GetComponentsInChildren<Component>(true), duration, alpha, false);
		}

		public static void FadeOutRecursively(this GameObject go, float duration, bool deactivate = false)
		{
			Fade(go.GetComponentsInChildren<Component>(true), duration, 0f, deactivate);
		}

		/// <summary>Takes each sprite's and text's alpha to the value over duration (0: at once).</summary>
		internal static void Fade(Component[] components, float duration, float alpha, bool deactivate)
		{
			foreach (Component c in components)
			{
				Color color;
				if (c is tk2dBaseSprite)
					color = ((tk2dBaseSprite)c).color;
				else if (c is TextMeshPro)
					color = ((TextMeshPro)c).color;
				else
					continue;

				// Red, green and blue are read at this call, so the tween holds them at these
				// values while alpha moves.
				color.a = alpha;
				GameObject go = c.gameObject;
				TweenParms parms = new TweenParms().Prop("color", color);
				if (deactivate)
					parms.OnComplete(() => go.SetActive(false));
				HOTween.To(c, duration, parms);
			}
		}
	}
}
