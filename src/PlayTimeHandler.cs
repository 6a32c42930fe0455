/*
 * Runs a countdown shown as mm:ss. Update subtracts frame time while unpaused and clamps at zero.
 * IsGetStar stops the clock on a clear and shows a star if at least one whole second remains.
 */
using UnityEngine;

public class PlayTimeHandler : MonoBehaviour
{
	[SerializeField]
	private TMPro.TextMeshPro 	time;

	[SerializeField]
	private GameObject star;

	private float leftTime;
	private bool isPause;

	public float LeftTime 		{ get { return leftTime; } }
	public bool IsPause			{ get { return isPause; } }

	public void Init(float _time)
	{
		leftTime 					= _time;
		star.SetActive (false);
		UpdateUI();
		Pause(false);
	}

	public void AddTime(float _time)
	{
		leftTime 					+= _time;
		UpdateUI();
	}

	public void Pause(bool _isPause)
	{
		isPause 					= _isPause;
	}

	public bool IsGetStar(bool _isClear)
	{
		if (!_isClear)
			return false;

		isPause = true;
		if ((int)(leftTime) > 0)
		{
			star.SetActive (true);
			return true;
		}
		return false;
	}

	void Update()
	{
		if (isPause)
			return;

		if (leftTime > 0)
		{
			// The label is redrawn before the subtraction, so it shows the time as it was at the
			// start of the frame.
			UpdateUI();
			leftTime -= Time.deltaTime;
			if (leftTime <= 0)
				leftTime = 0;
		}
	}

	void UpdateUI()
	{
		// For example, 125.7 s truncates to 125 and shows as 02:05.
		int _min 						= ((int)(leftTime)) / 60;
		int _sec 						= ((int)(leftTime)) % 60;
		time.text 						= string.Format("{0:D2}:{1:D2}", _min, _sec);
	}
}
