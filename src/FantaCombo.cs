/*
 * Pooled combo effect. A bullet flies from this object to a target, which is then switched on and
 * pulsed in scale, and the instance returns itself to the pool when the sequence ends. Play resets
 * the bullet and starts the coroutine that builds the tween sequence.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class FantaCombo : BMRecycler {
    [SerializeField] private SpriteRenderer comboText;
    [SerializeField] private Transform comboBullet;   
    [SerializeField] private Animator animator;
    
    public void Play(GameObject _target, System.Action _OnComplete) {
        comboBullet.gameObject.SetActive(false);
        
        BMSoundHelper.Play("combo_compliment");
        
        comboBullet.localPosition = Vector3.zero;
        StartCoroutine(CoAnimation(_target, _OnComplete));
    }

    /// <summary>
    /// Resets the bullet so a reused instance starts hidden at its origin.
    /// </summary>
    public override void Release() {
        comboBullet.gameObject.SetActive(false);
        comboBullet.localPosition = Vector3.zero;
        base.Release();
    }

    private IEnumerator CoAnimation(GameObject _target, System.Action _OnComplete) {
        comboBullet.gameObject.SetActive(true);
        float duration = 0.75f;
        // _OnComplete runs before the object goes back to the pool.
        Sequence seq = new Sequence(new SequenceParms().OnComplete(()=> {
            if (_OnComplete != null)
                _OnComplete();
            BMPool.Abandon(gameObject);
        }));

        // The bullet flies to the target's world position from 0 to 0.75 s. At 0.75 s it is hidden
        // and the target switched on; the target scales to 1.05 until 1.5 s, then back to 1 by
        // 2.25 s.
        TweenParms parms = new TweenParms().Prop("position", _target.transform.position);
        seq.Insert(0f, HOTween.To(comboBullet, duration, parms));
        seq.InsertCallback(0.75f, () => {
            BMSoundHelper.Play("combo_gauge");
            comboBullet.gameObject.SetActive(false);
            _target.SetActive(true);
        });

        parms = new TweenParms().Prop("localScale", Vector3.one * 1.05f);
        seq.Insert(0.75f, HOTween.To(_target.transform, duration, parms));
        parms = new TweenParms().Prop("localScale", Vector3.one);
        seq.Insert(0.75f + duration, HOTween.To(_target.transform, duration, parms));

        seq.Play();

        yield return null;
    }
}
