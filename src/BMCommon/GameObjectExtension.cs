/*
 * Both methods pass only the components on the object itself, not its children, to
 * GameObjectUtility.Fade. FadeOut is FadeIn with a target alpha of 0, plus optional deactivation.
 */
using UnityEngine;

namespace BMCommon
{
	/// <summary>Fades the object's own sprites and texts.</summary>
	public static class GameObjectExtension
	{
		public static void FadeIn(this GameObject go, float duration, float alpha)
		{
			Utilities.GameObjectUtility.Fade(go.GetComponents<Component>(), duration, alpha, false);
		}

		public static void FadeOut(this GameObject go, float duration, bool deactivate = false)
		{
			Utilities.GameObjectUtility.Fade(go.GetComponents<Component>(), duration, 0f, deactivate);
		}
	}
}
