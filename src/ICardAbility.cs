/*
 * Base class for card abilities. Subclasses override the hooks they need: removal, per-turn
 * update, before and after animation, visibility, hammer use and showing the ability effect. Every
 * hook does nothing by default, and IsRemoveCard answers true. The three Animation overloads each
 * build a HOTween sequence whose ID is the card's instance ID plus "_move". Each one first
 * completes any sequence already running under that ID. Each sets IsPlayingAnimation to true just
 * before playing and back to false in the sequence's OnComplete. Each also pulls the card 10 units
 * along negative local z for the flight.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using System;

public abstract class ICardAbility
{
	public virtual void UpdateCard(Card _card)
	{
		
	}

	public virtual void UpdateCardPerTurn(Card _card)
	{
		
	}

	public virtual void UpdateCardBeforeAnimation(Card _card)
	{

	}

	public virtual void UpdateCardAfterAnimation(Card _card)
	{

	}

	public virtual void ShowAnimation(Card _card)
	{

	}

	public virtual void UpdateVisibleCard(bool isVisible)
	{

	}

	public virtual bool IsRemoveCard()
	{
		// The default answer is true. The multi-barrier ability overrides it with false.
		return true;
	}

	public virtual void UpdateUseHammerItem()
	{
		
	}

	public virtual void Animation(Card card, Action<object> OnStart, Action<object> OnComplete)
	{
		
	}
	public virtual void Animation(Card _card, Vector3 _targetPos, Vector3 _targetScale, Action _OnStart, Action _OnComplete)
	{
		string seqId = string.Format("{0}_move", _card.GetInstanceID());
		// All three overloads share this ID, so starting any move on a card first jumps that
		// card's earlier move sequence to its end. Two move sequences then never drive the same
		// transform at once.
		HOTween.Complete(seqId);

		Sequence s = new Sequence(new SequenceParms()
				.Id(seqId)
				.OnStart(delegate
					{
						_card.UpdateCardBeforeAnimation();
						if (_OnStart != null)
							_OnStart.Invoke();
					})
				.OnComplete(delegate
					{
						_card.UpdateCardAfterAnimation();
						// The path ends at target z minus 10, and this line snaps the card to
						// target z minus 1. The card ends 1 unit off the target's z, not 10.
						_card.myTransform.position = new Vector3(_targetPos.x, _targetPos.y, _targetPos.z - 1f);
						if (_OnComplete != null)
							_OnComplete.Invoke();
						_card.IsPlayingAnimation = false;
					})
				);

		float time = 0.7f;
		_card.myTransform.localPosition = new Vector3(_card.myTransform.localPosition.x,
			_card.myTransform.localPosition.y, _card.myTransform.localPosition.z - 10f);

		Vector3[] path = new Vector3[2];
		// The curve's middle point comes from the card's current world position, not the target.
		// For example, a card at (10, 2) bends through (6, 7) on its way to the target.
		path[0] = new Vector3(_card.myTransform.position.x * 0.6f, _card.myTransform.position.y + 5f, _targetPos.z - 10f);
		path[1] = new Vector3(_targetPos.x, _targetPos.y, _targetPos.z - 10f);

		TweenParms parms = new TweenParms().Prop("position", new PlugVector3Path(path, false, PathType.Curved));
		s.Insert(0f, HOTween.To(_card.myTransform, time, parms));

		float endRotZ = 0;
		// Spin direction for the flight. A z angle that truncates to 0 gives -360. A target to the
		// right gives 360, overriding that. Any other case leaves 0, for example a card tilted 30
		// degrees flying left. Beyond360 makes a 360 value a full turn rather than no turn.
		if ((int)_card.myTransform.localEulerAngles.z == 0f)
			endRotZ = -360;
		if (_targetPos.x > _card.myTransform.position.x)
			endRotZ = 360;

		Vector3 rot = new Vector3(0, 0, endRotZ);
		parms = new TweenParms().Prop("localRotation", new PlugQuaternion(rot, false).Beyond360());
		// The rotation runs for 0.9 of the move time, 0.63 s against 0.7 s, so the spin settles
		// just before the card lands.
		s.Insert(0f, HOTween.To(_card.myTransform, time * 0.9f, parms));

		parms = new TweenParms().Prop("localScale", _targetScale);
		s.Insert(0f, HOTween.To(_card.myTransform, time, parms));

        _card.IsPlayingAnimation = true;
		s.Play();
	}

	public virtual void Animation(Card _card, Vector3 _target, Quaternion _rot, Action _OnComplete)
	{
		string seqId = string.Format("{0}_move", _card.GetInstanceID());
		HOTween.Complete(seqId);

		Sequence s = new Sequence(new SequenceParms()
			.Id(seqId)
			.OnComplete(delegate
				{
					_card.myTransform.localPosition = new Vector3(_target.x, _target.y, _target.z);
					if (_OnComplete != null)
						_OnComplete.Invoke();
                    _card.IsPlayingAnimation = false;
				})
			);

		float time = 0.7f;
		_card.myTransform.localPosition = new Vector3(_card.myTransform.localPosition.x,
			_card.myTransform.localPosition.y, _card.myTransform.localPosition.z - 10f);
		Vector3[] path = new Vector3[2];
		// This overload works in local space. Its curve's middle point is built from the target (x
		// times 0.6, y plus 5), not from the card's start.
		path[0] = new Vector3(_target.x * 0.6f, _target.y + 5f, _target.z - 10f);
		path[1] = new Vector3(_target.x, _target.y, _target.z - 10f);

		TweenParms parms = new TweenParms().Prop("localPosition", new PlugVector3Path(path, false, PathType.Curved));
		s.Insert(0f, HOTween.To(_card.myTransform, time, parms));

		float endRotZ = 360f;
		if (_target.x > _card.myTransform.position.x)
			endRotZ = -360;
		// The end angle comes from _rot, with an extra full turn added at small angles. A z of 30
		// becomes 390, while a z of 270 stays 270.
		if ((int)_rot.eulerAngles.z <= 180)
			endRotZ = 360 + _rot.eulerAngles.z;
		else
			endRotZ = _rot.eulerAngles.z;

		Vector3 rot = new Vector3(0, 0, endRotZ);
		parms = new TweenParms().Prop("localRotation", new PlugQuaternion(rot, false).Beyond360());
		s.Insert(0f, HOTween.To(_card.myTransform, time * 0.9f, parms));

		_card.IsPlayingAnimation = true;
		s.Play();
	}

	/// <summary>
	/// A strike with no final snap. The card flies to 5 units right of the target in 0.35 s, then
	/// to 20 units left of it over 0.7 s. It tilts to 85 degrees on x while spinning on z.
	/// </summary>
	public virtual void Animation(Card _card, Vector3 _target, Card _targetCard, Action _OnComplete)
	{
		string seqId = string.Format("{0}_move", _card.GetInstanceID());
		HOTween.Complete(seqId);

		Sequence s = new Sequence(new SequenceParms()
			.Id(seqId)
			.OnComplete(delegate
				{
					if (_OnComplete != null)
						_OnComplete.Invoke();
					_card.IsPlayingAnimation = false;
				})
			);

		float time = 0.35f;
		_card.myTransform.localPosition = new Vector3(_card.myTransform.localPosition.x,
			_card.myTransform.localPosition.y, _card.myTransform.localPosition.z - 10f);
		Vector3 t;

		t = new Vector3(_target.x + 5, _target.y, _target.z - 10f);
		TweenParms parms = new TweenParms().Prop("position", t);
		s.Insert(0f, HOTween.To(_card.myTransform, time, parms));

		t = new Vector3(_target.x - 20, _target.y, _target.z - 10f); 
		parms = new TweenParms().Prop("position", t);
		s.Insert(time, HOTween.To(_card.myTransform, time * 2, parms));

		// This fires at 0.35 + 0.175 = 0.525 s, partway through the second leg, and starts the
		// struck card's own ability effect.
		s.InsertCallback(time + time * 0.5f, delegate
			{
				_targetCard.ShowAbilityAnimation();
			});

		float endRotZ = 0;
		if ((int)_card.myTransform.localEulerAngles.z == 0f)
			endRotZ = -360;
		if (_target.x > _card.myTransform.position.x)
			endRotZ = 360;

		t = new Vector3(85, 0, endRotZ);
		parms = new TweenParms().Prop("localRotation", new PlugQuaternion(t, false).Beyond360());
		s.Insert(0f, HOTween.To(_card.myTransform, time * 0.9f, parms));

		_card.IsPlayingAnimation = true;

		BMSoundHelper.Play("seaweed_remove", false);

		s.Play();
	}
}
