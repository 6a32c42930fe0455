using UnityEngine;

/// <summary>
/// A jelly bounce that draws the eye to a button while enabled: the object squashes and stretches
/// around its own scale, once a second, and gets its scale back when the bounce stops.
/// </summary>
public class PuddingAnimation : MonoBehaviour
{
	private const float PERIOD = 1f;
	private const float AMOUNT = 0.1f;

	private Vector3 baseScale;
	private float time;

	void OnEnable()
	{
		baseScale = transform.localScale;
		time = 0;
	}

	void Update()
	{
		time += Time.deltaTime;
		float s = Mathf.Sin(time * Mathf.PI * 2f / PERIOD) * AMOUNT;
		transform.localScale = new Vector3(baseScale.x * (1 + s), baseScale.y * (1 - s), baseScale.z);
	}

	void OnDisable()
	{
		transform.localScale = baseScale;
	}
}
