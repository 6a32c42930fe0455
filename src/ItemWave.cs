/*
 * Plays the wave sound at once, then after three seconds runs the optional callback and returns
 * the object to BMPool.
 */
using System;
using System.Collections;
using UnityEngine;

public class ItemWave : BMRecycler
{
    private Transform myTransform;

    void Awake()
    {
        myTransform = transform;
    }

    public void Play(Action _OnComplete)
    {
        BMSoundHelper.Play("wave");
        StartCoroutine(CoAnimation(_OnComplete));
    }

    IEnumerator CoAnimation(Action _OnComplete)
    {
        yield return new WaitForSeconds(3f);
        if (_OnComplete != null)
            _OnComplete();
        BMPool.Abandon(gameObject);
    }
}
