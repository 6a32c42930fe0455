namespace PriveLio.Diagnostics
{
	/// <summary>Debug logging; Assert reports when its condition is false and goes on.</summary>
	public static class Debugger
	{
		public static void Log(string message)
		{
			UnityEngine.Debug.Log(message);
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
				UnityEngine.Debug.LogError(message);
		}
	}
}
