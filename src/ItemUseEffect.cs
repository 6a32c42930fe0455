/*
 * Shows a ribbon naming the booster item that was used and keeps the scene locked while the ribbon
 * animation plays. It then runs the callback, unlocks the scene and returns itself to the pool.
 */
using PriveLio.Context;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemUseEffect : BMRecycler {
    [SerializeField] private TMPro.TextMeshPro itemName;   
    [SerializeField] private Animator animator;

    public void Play(PlaySceneHandler.ITEM _kind, System.Action _OnComplete) {
        transform.localPosition = new Vector3(0f, 0f, -11f);
        // Only HIGHLIGHT and BOMB set the text; other kinds keep whatever text the label had
        // before.
        switch (_kind) {
            case PlaySceneHandler.ITEM.HIGHLIGHT:
                itemName.text = LocalizationManager.Instance.GetString("play_ribbon_booster1");
                break;
            case PlaySceneHandler.ITEM.BOMB:
                itemName.text = LocalizationManager.Instance.GetString("play_ribbon_booster2");
                break;
        }

        BMSoundHelper.Play("ribbon_show");
        StartCoroutine(CoAnimation(_OnComplete));
    }

    private IEnumerator CoAnimation(System.Action _OnComplete) {
        Scene.Lock();
        // The wait is the length of the animator's current layer-0 state, read as soon as Play
        // starts the coroutine.
        AnimatorStateInfo aniStateInfo = animator.GetCurrentAnimatorStateInfo(0);
        yield return new WaitForSeconds(aniStateInfo.length);

        // The callback runs while the scene is still locked.
        if (_OnComplete != null)
            _OnComplete();
        Scene.Unlock();
        BMPool.Abandon(gameObject);
    }
}
