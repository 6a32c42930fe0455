/*
 * Plays a pooled hammer effect: the hit animation starts, its sound follows 0.3 seconds later, and
 * one second after that the optional callback runs and the object returns to BMPool.
 */
using System;
using System.Collections;
using UnityEngine;

public class ItemHammer : BMRecycler
{
    [SerializeField]
    private Animator animator;
    private Transform myTransform;

    void Awake()
    {
        myTransform = transform;
    }

    public void Play(Vector3 pos, Action _OnComplete)
    {
        // Places the hammer 5 units lower on z than pos, e.g. pos z 0 gives z -5.
        myTransform.position = new Vector3(pos.x, pos.y, pos.z - 5f);
        // Clears any pending hit trigger so the coroutine's SetTrigger fires once.
        animator.ResetTrigger("hit");
        StartCoroutine(CoAnimation(_OnComplete));
    }

    IEnumerator CoAnimation(Action _OnComplete)
    {
        animator.SetTrigger("hit");
        yield return new WaitForSeconds(0.3f);
        BMSoundHelper.Play("hammer");
        yield return new WaitForSeconds(1f);
        if (_OnComplete != null)
            _OnComplete();
        BMPool.Abandon(gameObject);
    }
}
