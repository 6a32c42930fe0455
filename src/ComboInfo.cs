/*
 * A floating coin label for a card combo, taken from the pool. SetCoin resets and fills it, and
 * PlayAnimation moves it up while fading it out, then calls back and hands it to BMPool.Abandon.
 * Release hides the particle and the object.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;
using Holoville.HOTween.Core;

public class ComboInfo : BMRecycler
{
    [SerializeField]
    private TextMeshPro text;
    [SerializeField]
    private tk2dSprite icon;
    [SerializeField]
    private GameObject particle;

    #region Properties
    private Transform myTransform;
    #endregion

    #region Unity methods
    void Awake()
    {
        myTransform = transform;
    }
    #endregion

    public void SetCoin(int _coin)
    {
        // Colors are set back to opaque because the previous use faded them to alpha 0. The format
        // shows 1234 as "1,234".
        text.color = Color.white;
        icon.color = Color.white;

        text.text = string.Format("{0:#,0}", _coin);
        particle.SetActive(false);
    }

    public void PlayAnimation(Vector3 _pos, System.Action _OnComplete)
    {
        Vector3 arrivePos = new Vector3(_pos.x, _pos.y + 1f, _pos.z - 10f);

        TweenParms parms = new TweenParms().Prop("position", arrivePos).OnComplete(() =>
        {
            if (_OnComplete != null) _OnComplete();

            // The caller's callback runs before the object goes back to the pool.
            BMPool.Abandon(this.gameObject);
        });
        HOTween.To(myTransform, 1f, parms);

        Color transparent = Color.white;
        transparent.a = 0f;
        // One color setup drives both the text and the icon, so they fade together over the same
        // second as the move.
        parms = new TweenParms().Prop("color", transparent);
        HOTween.To(text, 1f, parms);
        HOTween.To(icon, 1f, parms);
        particle.SetActive(true);
    }

    #region Implementation of BMRecycler
    public override void Release()
    {
        particle.SetActive(false);
        gameObject.SetActive(false);
    }
    #endregion
}
