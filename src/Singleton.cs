/// <summary>A single, lazily made instance of a plain class.</summary>
public class Singleton<T> where T : class, new()
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
				instance = new T();
			return instance;
		}
	}
}
