using UnityEngine;

namespace PriveLio.Common
{
	public static class BMTool
	{
		/// <summary>A length in screen pixels as world units seen through the orthographic camera.</summary>
		public static float ConvertPixelToWorldLength(Camera cam, float pixels)
		{
			return pixels * 2f * cam.orthographicSize / Screen.height;
		}
	}
}
