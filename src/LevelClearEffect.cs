/*
 * Shows the level-clear reward and flies a coin trail to a target point. SetCoin writes the coin
 * amount and caches the lengths of the animator's clips. Play fires the "clear" trigger and starts
 * CoAnimation. CoAnimation waits for the clip's length, then moves a pooled trail object to the
 * target. When that sequence ends, it runs the caller's callback and returns both the trail and
 * this effect to the pool. SetCoin should run before Play; otherwise the cached length is 0 and
 * the trail starts at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class LevelClearEffect : BMRecycler
{
	[SerializeField]
	private Animator animator;

	[SerializeField]
	private TMPro.TextMeshPro textCoin;

	[SerializeField]
	private TMPro.TextMeshPro textTimeCoin;

	private string lastPlayAniName 		= null;
	/// <summary>
	/// Both lengths are in seconds and are set only by SetCoin from clips matched by exact name; an
	/// unmatched name leaves its value unchanged.
	/// </summary>
	private float clearAniTime 			= 0;
	private float timeClearAniTime 		= 0;
	private List<GameObject> trail 	= new List<GameObject>();

	public void SetCoin(int levelClear)
	{
		textCoin.text = string.Format("{0}", levelClear);
		AnimationClip[] animClips = animator.runtimeAnimatorController.animationClips;
		for (int i = 0; i < animClips.Length; ++i)
		{
			if (animClips[i].name.Equals("clear"))
				clearAniTime = animClips[i].length;
			else if (animClips[i].name.Equals("timeReward"))
				timeClearAniTime = animClips[i].length;
		}
	}

	/// <param name="_coinPos">Coin position.</param>
	/// <param name="_OnComplete">On complete.</param>
	public void Play(Vector3 _coinPos, Action _OnComplete)
	{
		transform.localPosition = new Vector3(0, 0, -7f);

		BMSoundHelper.Play("clear", false, 1f);
		// Resetting the previous trigger first keeps a stale trigger from firing on a later
		// transition.
		if (!string.IsNullOrEmpty(lastPlayAniName))
		{
			animator.ResetTrigger(lastPlayAniName);
			lastPlayAniName = null;
		}

		lastPlayAniName = "clear";
		animator.SetTrigger(lastPlayAniName);

		for (int i = 0; i < trail.Count; ++i)
			BMPool.Abandon(trail[i]);
		trail.Clear();

		StartCoroutine(CoAnimation(_coinPos, _OnComplete));
	}

	public override void Release ()
	{
		base.Release ();

		if (!string.IsNullOrEmpty(lastPlayAniName))
		{
			animator.ResetTrigger(lastPlayAniName);
			lastPlayAniName = null;
		}
	}

	IEnumerator CoAnimation(Vector3 _coinPos, Action _OnComplete)
	{
		float waitTime = 0;
		if (lastPlayAniName.Equals("TimeReward"))
			waitTime = timeClearAniTime;
		else if (lastPlayAniName.Equals("clear"))
			waitTime = clearAniTime;

		// Waiting for the clip's length makes the trail start after the clear animation finishes.
		yield return new WaitForSeconds(waitTime);

		float duration = 0.7f;

		GameObject 	go 	= null;
		// The lambda captures go, which is assigned below before seq.Play. The callback therefore
		// sees the trail, and it runs after the 0.3 s interval appended at the end.
		Sequence 	seq = new Sequence(new SequenceParms().OnComplete(() => 
			{
				if (_OnComplete != null)
					_OnComplete();
				BMPool.Abandon(go);
				BMPool.Abandon(gameObject);
			}));

		go 			= BMPool.GetItem("CoinTrail", null);
		go.transform.localPosition = new Vector3(0, 0, -20f);
		go.transform.localScale = Vector3.one;

		Vector3		target = new Vector3(_coinPos.x, _coinPos.y, -20f);
		TweenParms 	parms = new TweenParms().Prop("position", target);
		// With duration 0.7, the move spans 0 to 0.7 s. The scale grows to 2.5 over 0 to 0.35 s
		// and shrinks back to 1 over 0.35 to 0.7 s.
		seq.Insert(0, HOTween.To(go.transform, duration, parms));

		parms = new TweenParms().Prop("localScale", Vector3.one * 2.5f);
		seq.Insert(0, HOTween.To(go.transform, duration * 0.5f, parms));

		parms = new TweenParms().Prop("localScale", Vector3.one);
		seq.Insert(duration * 0.5f, HOTween.To(go.transform, duration * 0.5f, parms));

		seq.AppendInterval(0.3f);

		BMSoundHelper.Play("coin_add", false, 1f);
		seq.Play();
	}
}
