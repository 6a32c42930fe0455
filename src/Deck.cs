/*
 * A single card on the table, taken from the pool, holding a face (a number and shape, or a joker)
 * and drawing it as a sprite named from number then shape, for example 7 of hearts as "7h". A card
 * is filled by SetCard, copied from another card by ChangeCard, or set directly. Some methods
 * change only the data or only the image, so the shown face and CardNumber/CardShape can differ
 * until the other is updated. SetUndoCard stores a snapshot of the face and SetCardToUndo restores
 * and redraws it. AnimationStart slides the card in from below after a delay set by its order.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Deck : BMRecycler
{
    [SerializeField]
    private tk2dSprite img_card;
    [SerializeField]
    private GameObject cardShine;

    #region Values
    /// <summary>
    /// deckType is the face used for display and undo. isJoker is a separate flag that SetCard
    /// reads to decide whether to deal a joker.
    /// </summary>
    private DECKTYPE deckType = DECKTYPE.NORMAL;

    // 백업
    private bool isUndoCard = false;
    private DECKTYPE undoType = DECKTYPE.NORMAL;
    private int undoCardNumber = 0;
    private char undoCardShape = ' ';

    /// <summary>
    /// Set by Init or SetJoker before SetCard, so that call deals a joker instead of a number card.
    /// </summary>
    private bool isJoker = false;
    #endregion

    #region Properties
    public DECKTYPE Type { get { return deckType; } }
    public int CardNumber { get; private set; }
    public char CardShape { get; private set; }
    public bool IsUndoCard { get { return isUndoCard; } }
    public bool IsJoker { get { return isJoker; } }

    public Transform myTransform { get; private set; }
    #endregion

    #region Unity methods
    void Awake()
    {
        myTransform = transform;
    }
    #endregion

    public enum DECKTYPE
    {
        NORMAL,
        JOKER
    }

    public Bounds GetBounds()
    {
        // Starting from a zero-size box at the pivot means the result contains the card's position
        // as well as its drawn sprite.
        Bounds b = new Bounds(myTransform.position, Vector3.zero);
        b.Encapsulate(img_card.GetComponent<Renderer>().bounds);
        return b;
    }

    public void SetJoker(bool _isJoker)
    {
        isJoker = _isJoker;
    }

    public void SetCardShine(bool _isOn)
    {
        cardShine.SetActive(_isOn);
    }

    public void Init(bool _isJoker = false)
    {
        this.deckType = DECKTYPE.NORMAL;
        this.img_card.SetSprite("card_back");
        // A CardNumber of 0 makes the next SetCard pick a new number. CardShape is left as it was,
        // and SetCard rolls it again anyway.
        this.CardNumber = 0;
        this.cardShine.SetActive(false);
        this.isUndoCard = false;
        this.undoType = DECKTYPE.NORMAL;
        this.undoCardNumber = 0;
        this.undoCardShape = ' ';

        isJoker = _isJoker;
    }

    public void SetUndoCard()
    {
        isUndoCard = true;
        // Only one snapshot is kept, so a second call overwrites the first.
        undoType = deckType;
        undoCardNumber = this.CardNumber;
        undoCardShape = this.CardShape;
    }

    /// <summary>
    /// 카드덱 보이지 않는 상태로 변경(숨김)
    /// </summary>
    public void ChangeHide()
    {
        img_card.SetSprite("card_back");
        this.cardShine.SetActive(false);
    }

    /// <summary>
    /// 다른 카드덱의 카드(일반 또는 조커)로 변경
    /// </summary>
    public void ChangeCard(Deck _deck, bool isJokerSound = true)
    {
        // Copies the source's face. Joker status follows the source's type, not this card's own
        // isJoker flag.
        deckType = _deck.Type;
        CardShape = _deck.CardShape;
        CardNumber = _deck.CardNumber;

        if (deckType == DECKTYPE.JOKER)
        {
            isJoker = true;
            if (isJokerSound)
            {
                BMSoundHelper.Play("joker_show");
            }
            img_card.SetSprite("card_joker");
            this.cardShine.SetActive(true);
        }
        else
        {
            isJoker = false;
            string spriteName = string.Format("{0}{1}", CardNumber, CardShape);
            img_card.SetSprite(spriteName);
            cardShine.SetActive(false);
        }    
    }

    /// <summary>
    /// 카드의 정보를 변경(이미지는 변경X)
    /// </summary>
    public void ChangeCardInfo(char _cardShape, int _cardNumber)
    {
        // The data changes without a redraw, so the sprite keeps showing the old face until
        // ChangeCardImage or another redraw runs.
        deckType = DECKTYPE.NORMAL;
        CardShape = _cardShape;
        CardNumber = _cardNumber;
    }

    public void ChangeCardImage(char _cardShape, int _cardNumber)
    {
        // Draws the face without touching CardNumber, CardShape or deckType.
        isJoker = false;
        cardShine.SetActive(false);

        string spriteName = string.Format("{0}{1}", _cardNumber, _cardShape);
        img_card.SetSprite(spriteName);
    }

    /// <summary>
    /// 카드로 변경
    /// </summary>
    public void ChangeCard(char _cardShape, int _cardNumber)
    {
        deckType = DECKTYPE.NORMAL;
        isJoker = false;
        cardShine.SetActive(false);

        CardShape = _cardShape;
        CardNumber = _cardNumber;
        string spriteName = string.Format("{0}{1}", CardNumber, CardShape);
        img_card.SetSprite(spriteName);
    }

    public void SetCardToUndo()
    {
        // Restores the snapshot from SetUndoCard and clears isUndoCard. Without an earlier
        // SetUndoCard, it restores the NORMAL, 0 and blank values set by Init.
        deckType = undoType;
        CardNumber = undoCardNumber;
        CardShape = undoCardShape;
        isUndoCard = false;

        if(deckType == DECKTYPE.JOKER)
        {
            isJoker = true;
            img_card.SetSprite("card_joker");
            cardShine.SetActive(true);
        }
        else
        {
            isJoker = false;
            string spriteName = string.Format("{0}{1}", CardNumber, CardShape);
            img_card.SetSprite(spriteName);
            cardShine.SetActive(false);
        }
    }

    /// <summary>
    /// 조합카드 랜덤 생성
    /// </summary>
    /// <param name="_visibleCardList">visible 카드들</param>
    public void SetCard(int chancePercent, List<Card> _visibleCardList)
    {
        // The joker branch leaves CardNumber and CardShape unchanged.
        if (isJoker == true)
        {
            deckType = DECKTYPE.JOKER;
            img_card.SetSprite("card_joker");
            cardShine.SetActive(true);
        }
        else
        {
            deckType = DECKTYPE.NORMAL;

            // rand runs from 1 to 100, so a chancePercent of 30 gives a 30% chance of a neighbour
            // of a visible card, as long as the list is not empty.
            int rand = PlaySceneHandler.r.Next(1, 101);

            // A number already set above zero is kept, and only the shape is rolled again.
            if (CardNumber <= 0)
            {
                // 숫자 결정
                if (rand <= chancePercent && _visibleCardList.Count > 0)
                {
                    // 보이는 카드와 이어지는 숫자 사용
                    rand = PlaySceneHandler.r.Next(0, _visibleCardList.Count);
                    CardNumber = _visibleCardList[rand].CardNumber;

                    // Steps one up or one down with wrap-around: 13 plus one becomes 1, and 1
                    // minus one becomes 13.
                    rand = PlaySceneHandler.r.Next(0, 2);
                    if (rand == 0)
                    {
                        CardNumber += 1;
                        if (CardNumber >= 14) CardNumber = 1;
                    }
                    else
                    {
                        CardNumber -= 1;
                        if (CardNumber <= 0) CardNumber = 13;
                    }
                }
                else
                {
                    // 랜덤한 숫자 사용
                    CardNumber = PlaySceneHandler.r.Next(1, 14);
                }
            }

            // 무늬 결정
            char[] shapes = { 'c', 'd', 'h', 's' };
            // Each of the four shapes is equally likely, whatever the number.
            rand = PlaySceneHandler.r.Next(0, shapes.Length);
            CardShape = shapes[rand];

            // sprite
            string spriteName = string.Format("{0}{1}", CardNumber, CardShape);
            img_card.SetSprite(spriteName);
            cardShine.SetActive(false);
        }
    }

    public void AnimationStart(int _order,System.Action _OnComplete)
    {
        Vector3 fixPos = this.myTransform.localPosition;
        // The card starts at local y -10 and tweens back to the place it was set to.
        myTransform.localPosition = new Vector3(fixPos.x, -10f, fixPos.z);

        // The id includes the instance id, so each card's sequence has its own id.
        string tweenId = string.Format("{0}_move", GetInstanceID());
        Sequence seq = new Sequence(new SequenceParms().Id(tweenId).OnStart(() =>
        {
        }).OnComplete(() =>
        {
            if (_OnComplete != null) _OnComplete();
        }));

        TweenParms parms = new TweenParms().Prop("localPosition", fixPos).Ease(EaseType.EaseOutBack);
        // Order spaces the cards 0.05 s apart: order 3 starts at 0.15 s and lands 0.5 s later, and
        // the sound plays at the same offset.
        seq.Insert(_order * 0.05f, HOTween.To(myTransform, 0.5f, parms));
        seq.InsertCallback(_order * 0.05f, () =>
        {
            BMSoundHelper.Play("card_add");
        });

        // The card is turned on just before playing, so it is seen from its starting point.
        gameObject.SetActive(true);
        seq.Play();
    }

    public override void Release()
    {
        // Scale goes back to one before the base release, so a reused card starts at normal size.
        myTransform.localScale = Vector3.one;

        base.Release();
    }
}
