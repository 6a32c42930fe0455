/*
 * Runs one pooled card on the board. It keeps the card's number, suit letter, ability code, board
 * index and a stored transform string, and turns child sprites on or off to show ability overlays.
 * Rules for each ability live in an ICardAbility object built by SetAbility, SetBaseAbility or
 * SetBombAbility, and the Update and Animation wrappers pass calls to it only when it is set.
 * Tweens are keyed by instance ID plus "_rotation", "_shake" or "_move", so KillAnimation and
 * CompleteAnimation can reach them. IsPlayingAnimation blocks taps in OnMouseDown, which sends
 * each tap to one of two static handlers depending on PlaySceneHandler.UsingItem.
 */
using System;
using System.Collections.Generic;
using Data;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using TMPro;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// Cards are reused through BMRecycler: Release drops tweens, neighbour lists, link and ability
/// before the base release, and SetIndex plus one of the ability setters prepare the card for its
/// next placement.
/// </summary>
public class Card : BMRecycler
{
	//================================================================================
	//	Const
	//================================================================================
	public enum CARD_ABILITY	//SO카드 어빌리티와 enum이 같아야 한다.
	{
		/// <summary>
		/// CardAbility and CardData.cardAbility hold these values as plain ints and compare them by
		/// cast, so the order of members fixes which ability a stored int selects.
		/// </summary>
		BASE = 0,	//기본
		BARRIER,	//장벽
		RANDOM,		//무작위
		MOVE,		//이동
		LINK1,		//링크1
		LINK2,		//링크2
		MULTIBARRIER,//둥둥
		CURTAIN,	//블라인드
		BOMB,		//폭탄
		GIFT, BALL, BAT,	// PlaySceneHandler's gift, ball and bat cards; no card data holds them
	}

	//================================================================================
	//	Variables
	//================================================================================
	//Serilize Field
	//  ADD [START] 스프라이트 변경 2017-11-23  =====================
	[SerializeField]
	private tk2dSprite		img_card;		//카드 이미지

	/// <summary>
	/// Icon for barrier, random, move, link and bomb cards. Init sets its sprite scale to 1.6, and
	/// SetVisible sets it to 1 only for bomb cards; this is separate from the transform localScale
	/// the setters reset.
	/// </summary>
	[SerializeField]
	private tk2dSprite		img_ability;	//어빌리티

	[SerializeField]
	private TextMeshPro		behaviourTurn;	//행동 턴

	/// <summary>
	/// Turn counter, shown only for RANDOM and MOVE cards in both SetVisible and SetCardActive.
	/// </summary>
	[SerializeField]
	private GameObject		turn;			//턴 제한

	[SerializeField]
	private GameObject		crab;			//집게발

	[SerializeField]
	private GameObject		net;			//그물
	//  ADD [END] 스프라이트 변경 2017-11-23  ========================

	[SerializeField]
	private Animator		cardBubbleAnimator;	//카드 거품 애니매이션

	/// <summary>
	/// Shown only for MULTIBARRIER cards; which of its children appear is decided separately by
	/// UpdateMultiBarrierImage.
	/// </summary>
	[SerializeField]
	private GameObject		parentMultiBarrier;	//다중 배리어 오브젝트, [0]

	/// <summary>
	/// UpdateMultiBarrierImage activates entries by position, so the first entries show first as
	/// the count rises.
	/// </summary>
	[SerializeField]
	private GameObject[]	multiBarriers;	//다중 배리어 3개

	//  ADD [START] 스프라이트 변경 2017-11-23  =====================
	[SerializeField]
	private GameObject		curtainInk;		//잉크

	[SerializeField]
	private GameObject		curtain;		//커튼
	//  ADD [END] 스프라이트 변경 2017-11-23  ========================

	[SerializeField]
	private Animator		bomb;			//폭탄 오브젝트

	/// <summary>
	/// Null between Release and the next ability setter; every forwarding method below checks for
	/// null and does nothing in that case.
	/// </summary>
	public ICardAbility ability;

	//Public Property
	public TextMeshPro TextTurn { get { return behaviourTurn; } }


	public List<Card> BottomCards { get { return bottomCards; } }

	public List<Card> TopCards { get { return topCards; } }


	//  ADD [START] 스프라이트 변경 2017-11-24  =====================
	public GameObject ImgAbility { get { return img_ability.gameObject; } }
	//  ADD [END] 스프라이트 변경 2017-11-24  ========================

	public GameObject ImgNet { get { return net; } }

	/// <summary>
	/// Cached in Awake and used by almost every method, so calls made before Awake would find it
	/// unset.
	/// </summary>
	public Transform myTransform { get; private set; }

	// 인덱스 값을 갖고 있다가... 사용하네... 우선 둔다..
	private List<Card> bottomCards = new List<Card>();	//하단카드
	private List<Card> topCards = new List<Card>();	//상단카드
	/// <summary>
	/// The x component staggers the wave flip delay and the z component sets the restored depth
	/// when the hammer effect ends.
	/// </summary>
	private Vector3 index = Vector3.zero;

	public Vector3 GetIndex { get { return index; } }

	/// <summary>
	/// Stored as an int and compared against casts of CARD_ABILITY.
	/// </summary>
	public int CardAbility { get; private set; }	//카드어빌리티
	public int CardNumber { get; private set; }		//카드숫자
	/// <summary>
	/// Set to 'c', 'd', 'h' or 's' by SetCardNumber and to 'a' by ChangeJokerCard. The face sprite
	/// name joins number and shape, for example 7 and 'h' give "7h".
	/// </summary>
	public char CardShape { get; private set; }		//카드모양
	public bool IsVisible { get; private set; }		//카드 노출여부
	public bool IsFaceUp { get; private set; }		//앞면 작업여부
	/// <summary>
	/// Parsed back with MatrixExtensions.GetMatrix when the hammer effect is turned off, so
	/// SetIndex must have stored it before then.
	/// </summary>
	public string originalMatrix { get; private set; }	//덮기전에 transform값.. 다시 원래 transform값으로 돌려줌
	public bool IsPlayingAnimation { get; set; }	//애니메이션 호출 여부
	/// <summary>
	/// Set by callers and reset only by SetIndex.
	/// </summary>
	public bool willBeRemove { get; set; }
	public bool willBeMove { get; set; }
	public bool IsHintCard { get; private set; }	//힌트 카드 여부

	public CardData CardData { get; private set; }

	/// <summary>
	/// Cleared by SetAbility and Release, but not by SetIndex or SetBombAbility.
	/// </summary>
	public Card linkCard { get; set; }

	//================================================================================
	//	Event Function
	//================================================================================
	void Awake()
	{
		this.myTransform = this.transform;
	}

	//================================================================================
	//	Custom Function
	//================================================================================
	void Init()
	{
		// Resetting the ink count here means hiding a card with SetVisible(false) also forgets any
		// stacked ink, so later SetCurtainImage calls count again from zero.
		this.inkCount = 0;

		//부가적인 기능들 다 꺼주기
		//  ADD [START] 스프라이트 변경 2017-11-24  =====================
		this.img_ability.gameObject.SetActive(false);
		img_ability.scale = Vector3.one * 1.6f;
		//  ADD [END] 스프라이트 변경 2017-11-24  ========================
		this.net.SetActive(false);
		this.curtain.SetActive(false);
		this.turn.SetActive(false);
		this.crab.SetActive(false);
		this.parentMultiBarrier.SetActive(false);
		this.curtainInk.SetActive(false);
		this.cardBubbleAnimator.enabled = false;
		// Undoes the tint SetCurtainImage applies while ink is active.
		this.img_card.color = Color.white;

		this.bomb.gameObject.SetActive(false);
	}

	public Bounds GetBounds()
	{
		// Starting from a zero-size box at the pivot and growing it to the renderer bounds gives a
		// box that covers both the card image and its transform position.
		Bounds bounds = new Bounds(this.myTransform.position, Vector3.zero);
		bounds.Encapsulate(this.img_card.GetComponent<Renderer>().bounds);
		return bounds;
	}

	/// <summary>
	/// Hides or shows only the card image and, for MOVE or RANDOM, the turn counter; the other
	/// overlays keep their state.
	/// </summary>
	public void SetCardActive(bool _isActive)
	{
		this.img_card.gameObject.SetActive(_isActive);

		if (this.CardAbility == (int)CARD_ABILITY.MOVE || this.CardAbility == (int)CARD_ABILITY.RANDOM)
		{
			this.turn.SetActive(_isActive);
		}
	}

	// 참조구문이 entmap으로... 다행이다..
	// 카드가 보이게 (맨 처음 카드)
    public void SetVisible(bool isVisible)
    {
        // Showing sets the face sprite, full scale and the overlays for the ability, but does not
        // hide overlays that are already on. Hiding sets the back sprite, 0.95 scale and calls
        // Init, which turns every overlay and the ink tint off.
        this.IsVisible = isVisible;
        string spriteName = string.Format("{0}{1}", this.CardNumber, this.CardShape);
        if (isVisible)
        {
			//  ADD [START] 스프라이트 변경 2017-11-23  =====================
			this.img_card.SetSprite(spriteName);

	        this.myTransform.localScale = Vector3.one;
			//  ADD [END] 스프라이트 변경 2017-11-23  ========================

            if (this.CardAbility == (int)CARD_ABILITY.BARRIER)
            {
                this.img_ability.gameObject.SetActive(true);
            }
            else if (this.CardAbility == (int)CARD_ABILITY.RANDOM)
            {
                this.img_ability.gameObject.SetActive(true);
                this.turn.SetActive(true);
            }
            else if (this.CardAbility == (int)CARD_ABILITY.MOVE)
            {
                // Only MOVE cards enable the bubble animator; Init disables it again.
                this.cardBubbleAnimator.enabled = true;
                this.img_ability.gameObject.SetActive(true);
                this.turn.SetActive(true);
            }
            else if (this.CardAbility == (int)CARD_ABILITY.LINK1 || this.CardAbility == (int)CARD_ABILITY.LINK2)
            {
                this.img_ability.gameObject.SetActive(true);

                if (this.CardAbility == (int)CARD_ABILITY.LINK1)
                {
                    this.net.SetActive(true);
                }
                else if (this.CardAbility == (int)CARD_ABILITY.LINK2)
                {
                    this.crab.SetActive(true);
                }
            }
            else if (this.CardAbility == (int)CARD_ABILITY.MULTIBARRIER)
            {
                // Only the parent is turned on here; the visible barrier count comes from
                // UpdateMultiBarrierImage.
                this.parentMultiBarrier.SetActive(true);
            }
            else if (this.CardAbility == (int)CARD_ABILITY.CURTAIN)
            {
                this.curtain.SetActive(true);
            }
            else if (this.CardAbility == (int)CARD_ABILITY.BOMB)
            {
                // Bomb cards show both the icon and the bomb animator object, and the icon's
                // sprite scale drops from the 1.6 set in Init to 1.
                this.img_ability.gameObject.SetActive(true);
                this.bomb.gameObject.SetActive(true);

				//  ADD [START] 스프라이트 변경 2017-11-24  =====================
	            img_ability.scale = Vector3.one;
				//  ADD [END] 스프라이트 변경 2017-11-24  ========================
            }
        }
        else
        {
			//  ADD [START] 스프라이트 변경 2017-11-23  =====================
			this.img_card.SetSprite("card_back");
	        // The slightly smaller scale marks a face-down card; ShowFace applies the same 1 and
	        // 0.95 rule.
	        this.myTransform.localScale = Vector3.one * 0.95f;
			//  ADD [END] 스프라이트 변경 2017-11-23  ========================
	        this.Init();
        }
    }
    /// <summary>
    /// Changes only the flag and no sprite, so the new state appears at the next
    /// SetVisible(IsVisible), such as the one in ChangeCard or SetBombAbility.
    /// </summary>
    public void SetWillVisible(bool _willVisible)
    {
        this.IsVisible = _willVisible;
    }

    /// <summary>
    /// Redraws with the current visibility. If the card is hidden, this goes through Init and
    /// clears overlays and ink.
    /// </summary>
    public void ChangeCard(int _cardNum, char _cardShape)
    {
        //훔치기능 이용시
        this.CardNumber = _cardNum;
        this.CardShape = _cardShape;

        this.SetVisible(this.IsVisible);
    }

    //해머 아이템
    public void UseHammerItem(bool isOn)
    {
        string id = string.Format("{0}_hammer_effect", GetInstanceID());
        if (isOn)
        {
            // Picks a tilt against the sign of the quaternion z component. HOTween.From starts at
            // that tilt and tweens back to the current rotation, and Loops(-1, Yoyo) repeats it
            // until the tween is killed by the id above.
            float rotZ = this.myTransform.localRotation.z >= 0 ? -10f : 10f;
            TweenParms parms = new TweenParms()
                .Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, rotZ), false))
                .Ease(EaseType.EaseOutElastic, 0.1f, 0.15f)
                .Loops(-1, LoopType.Yoyo)
                .Id(id);
            HOTween.From(this.myTransform, 0.5f, parms);

            // Moves the card to z -13 while the hammer is active.
            this.myTransform.localPosition = new Vector3(
                this.myTransform.localPosition.x,
                this.myTransform.localPosition.y,
                -13);
        }
        else
        {
            // Stops the endless wobble and restores the world rotation stored in originalMatrix.
            // Depth comes from index.z, for example z 1 gives -2.1 and z 3 gives 2 * -0.5 - 2.1 =
            // -3.1.
            HOTween.Kill(id);

            Matrix4x4 m = MatrixExtensions.GetMatrix(this.originalMatrix);
            this.myTransform.rotation = MatrixExtensions.ExtractRotation(m);
            this.myTransform.localPosition = new Vector3(
                this.myTransform.localPosition.x,
                this.myTransform.localPosition.y,
                (this.index.z - 1) * -0.5f - 2.1f);
        }
    }
    // Hammer
	// 잉크 이용시
    public void UseWaveItem(int _cardNum, char _cardShape, bool isChangeCard)
    {
        // Shares the "_rotation" id with the flip animation, so completing it first ends any flip
        // still running on this card before the wave starts.
        string id = string.Format("{0}_rotation", GetInstanceID());
        HOTween.Complete(id);

        this.IsPlayingAnimation = true;

        Sequence sequence = new Sequence(new SequenceParms()
            .Id(id)
            .OnComplete(() => this.IsPlayingAnimation = false));

        float animationTime = 0.2f;
        // Delay grows with the column index, for example x 4 gives 4 * 0.077 + 0.15 = 0.458 s. The
        // card then turns edge-on in 0.2 s and turns back in another 0.2 s.
        float delayTime = this.index.x * 0.077f + 0.15f;
        Vector3 targetRot = new Vector3(0, 90, myTransform.localEulerAngles.z);
        TweenParms parms = new TweenParms().Prop("localEulerAngles", targetRot);
        sequence.Insert(delayTime, HOTween.To(this.myTransform, animationTime, parms));

        if (isChangeCard)
        {
            // The swap runs when the card is edge-on at 90 degrees, so the new sprite appears as
            // it turns back.
            sequence.InsertCallback(animationTime + delayTime, () => this.ChangeCard(_cardNum, _cardShape));
        }

        targetRot = new Vector3(0, 0, myTransform.localEulerAngles.z);
        parms = new TweenParms().Prop("localEulerAngles", targetRot);
        sequence.Insert(animationTime + delayTime, HOTween.To(myTransform, animationTime, parms));
        sequence.Play();
    }
    // 잉크 이용시

    #region 조커 기능

    public void ChangeJokerCard()
    {
        // Sets number 0 and shape 'a' with the joker sprite, but leaves ability overlays and scale
        // as they are.
        this.CardNumber = 0;
        this.CardShape = 'a';
        this.IsVisible = true;

		//  ADD [START] 스프라이트 변경 2017-11-23  =====================
		this.img_card.SetSprite("card_joker");
		//  ADD [END] 스프라이트 변경 2017-11-23  ========================
    }

    //화면에 그려질때 블록을 셋팅할때 넘버 & 셰입 & 이벤트 정보를 넘겨주나?
	// 참조구문이 entmap으로... 다행이다..
    public void SetCardNumber(int _cardNum)
    {
        // Draws a random suit from the shared PlaySceneHandler.r. A number of 0 is replaced with
        // Next(1, 14), which gives 1 to 13 because the upper bound is exclusive.
        this.CardNumber = _cardNum;
        char[] shapes = { 'c', 'd', 'h', 's' };
        int shapeIndex = PlaySceneHandler.r.Next(0, shapes.Length);
        this.CardShape = shapes[shapeIndex];
        if (CardNumber == 0)
        {
            this.CardNumber = PlaySceneHandler.r.Next(1, 14);
        }
        this.SetVisible(true);
    }

	#endregion

	/// <summary>
	/// Leaves CardData and linkCard untouched and does not redraw, so the result shows at the next
	/// SetVisible.
	/// </summary>
	public void SetBaseAbility()
	{
		this.ability = null;
		this.CardAbility = (int)CARD_ABILITY.BASE;

		this.Init();

		this.img_card.gameObject.transform.localPosition = Vector3.zero;

		this.img_ability.gameObject.transform.localScale = Vector3.one;

		//  ADD [START] 스프라이트 변경 2017-11-23  =====================
		this.img_ability.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		//  ADD [END] 스프라이트 변경 2017-11-23  ========================

        this.ability = new BaseCardAbility();
    }

	/// <summary>
	/// Unlike SetAbility, this keeps CardData and linkCard and redraws at once with the current
	/// visibility, so a face-up card shows the bomb right away.
	/// </summary>
	public void SetBombAbility () {
		this.CardAbility = (int)CARD_ABILITY.BOMB;

		this.Init();

		img_card.gameObject.transform.localPosition = Vector3.zero;

		img_ability.gameObject.transform.localScale = Vector3.one;

		//  ADD [START] 스프라이트 변경 2017-11-23  =====================
		this.img_ability.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		//  ADD [END] 스프라이트 변경 2017-11-23  ========================

		this.ability = new BombCardAbility(this, this.bomb);

		SetVisible(IsVisible);
	}

    #region 커튼 어빌리티

    /// <summary>
    /// True while stacked ink is above zero, because SetCurtainImage and Init are the code here
    /// that toggles this object.
    /// </summary>
    public bool IsInkedCard()
    {
        return this.curtainInk.activeSelf;
    }

	/// <summary>
	/// Counts overlapping ink sources so that the card is cleared only when the last one is
	/// removed.
	/// </summary>
	private int inkCount = 0;
	public void SetCurtainImage(bool isOn)
	{
		if (isOn)
		{
			// Example: two ons and one off leave a count of 1, so the card stays inked. An off at
			// 0 is clamped back to 0.
			this.inkCount++;
		}
		else
		{
			this.inkCount--;

			if (this.inkCount <= 0)
			{
				this.inkCount = 0;
			}
		}

		this.curtainInk.SetActive(this.inkCount > 0);
		// The sound and tint apply on any call that leaves the count above zero, including an off
		// call that drops it from 2 to 1.
		if (this.inkCount > 0)
		{
			BMSoundHelper.Play("ink", false, 1f);
			this.img_card.color = new Color(221f / 255, 202f / 255, 234f / 255);
		}
		else
		{
			this.img_card.color = Color.white;
		}
	}
    #endregion

    public void SetAbilityImage(string spriteName)
    {
		//  ADD [START] 스프라이트 변경 2017-11-24  =====================
		this.img_ability.SetSprite(spriteName);
		//  ADD [END] 스프라이트 변경 2017-11-24  ========================
    }

	/// <summary>
	/// Count 2 with three barriers shows the first two. Count 0 hides all of them, and any count at
	/// or above the array length shows all.
	/// </summary>
	public void UpdateMultiBarrierImage(int count)
	{
		for (int i = 0; i < this.multiBarriers.Length; i++)
		{
			this.multiBarriers[i].SetActive(i < count);
		}
	}

    //Base, Bariier, Random, Move
    public void SetAbility(CardData _data)
    {
        // Stores the data, clears link and ability, resets overlays and child transforms, then
        // builds the ability for the code. BOMB and any code not listed get a BaseCardAbility from
        // the final else, and no redraw happens here.
        this.CardData = _data;

        this.linkCard = null;
        this.ability = null;

        this.CardAbility = _data.cardAbility;

        this.Init();

        this.img_card.gameObject.transform.localPosition = Vector3.zero;

		//  ADD [START] 스프라이트 변경 2017-11-24  =====================
		this.img_ability.gameObject.transform.localScale = Vector3.one;
		//  ADD [END] 스프라이트 변경 2017-11-24  ========================

		//  ADD [START] 스프라이트 변경 2017-11-23  =====================
		this.img_ability.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		//  ADD [END] 스프라이트 변경 2017-11-23  ========================

        if (_data.cardAbility == (int)CARD_ABILITY.BASE)
        {
            this.ability = new BaseCardAbility();
        }
        else if (_data.cardAbility == (int)CARD_ABILITY.BARRIER)
        {
            this.ability = new BarrierCardAbility(this);
        }
        else if (_data.cardAbility == (int)CARD_ABILITY.RANDOM)
        {
            // Random cards take both the turn count and the chance from the data; move and
            // multi-barrier cards take only moveTurn.
            this.ability = new RandomCardAbility(this, _data.moveTurn, _data.randomChancePercent);
        }
        else if (_data.cardAbility == (int)CARD_ABILITY.MOVE)
        {
            this.ability = new MoveCardAbility(this, _data.moveTurn);
        }
        else if (_data.cardAbility == (int)CARD_ABILITY.LINK1 || _data.cardAbility == (int)CARD_ABILITY.LINK2)
        {
            this.ability = new LinkCardAbility(this, _data.cardAbility);
        }
        else if (_data.cardAbility == (int)CARD_ABILITY.MULTIBARRIER)
        {
            this.ability = new MultiBarrierCardAbility(this, _data.moveTurn);
        }
        else if (_data.cardAbility == (int)CARD_ABILITY.CURTAIN)
        {
            this.ability = new CurtainCardAbility(this, this.curtain);
        }
        else
        {
            this.ability = new BaseCardAbility();
        }
    }

	// 참조구문이 entmap으로... 다행이다..
    public void SetIndex(Vector3 _index, string _matrix4x4)
    {
        // Resets the per-placement flags and neighbour lists and stores the new board position and
        // transform string. Ability, link and card face are left as they are.
        this.IsHintCard = false;
        this.willBeRemove = false;
		this.willBeMove = false;
        this.IsFaceUp = false;
        this.IsPlayingAnimation = false;

        // Clearing the lists lets AddBottomCard and AddTopCard rebuild the links for the new
        // placement without keeping stale neighbours.
        this.bottomCards.Clear();
		this.topCards.Clear();

        this.index = _index;
        this.originalMatrix = _matrix4x4;
    }

    //BottomCard
    public int GetBottomCardCount()
    {
        return this.bottomCards.Count;
    }
    public Card GetBottomCard(int _index)
    {
        // Throws if the index is outside the list; check GetBottomCardCount first.
        return this.bottomCards[_index];
    }
    public Card[] GetBottomCards()
    {
        // Returns a copy, so callers can change the board links while they iterate over it.
        return this.bottomCards.ToArray();
    }
    public void AddBottomCard(Card _card)
    {
        // The Contains check keeps each neighbour at most once; the Remove methods below rely on
        // that.
        if (this.bottomCards.Contains(_card) == false)
            this.bottomCards.Add(_card);
    }
    public void RemoveBottomCard(Card _card)
    {
        if (this.bottomCards.Contains(_card))
            this.bottomCards.Remove(_card);
    }

    //TopCard
    public int GetTopCardCount()
    {
        return this.topCards.Count;
    }
    public void AddTopCard(Card _card)
    {
        if (this.topCards.Contains(_card) == false)
            this.topCards.Add(_card);
    }
    public void RemoveTopCard(Card _card)
    {
        if (this.topCards.Contains(_card))
            this.topCards.Remove(_card);
    }

    /// <summary>
    /// This wrapper and the ones below pass the call to the current ability with this card, and
    /// skip it when no ability is set.
    /// </summary>
    public void UpdateCard() //카드어빌리티가 적용되는 부분!!!!!
    {
        if (this.ability != null)
        {
            this.ability.UpdateCard(this);
        }
    }

    public void UpdateCardBeforeAnimation()
    {
        if (this.ability != null)
        {
            this.ability.UpdateCardBeforeAnimation(this);
        }
    }

    public void UpdateCardAfterAnimation()
    {
        if (this.ability != null)
        {
            this.ability.UpdateCardAfterAnimation(this);
        }
    }
        
    public void UpdateCardPerTurn()
    {
        if (this.ability != null)
            this.ability.UpdateCardPerTurn(this);
    }

    public void ShowAbilityAnimation()
    {
        if (this.ability != null)
            this.ability.ShowAnimation(this);
    }

	// 어빌리티 타입에 따라 Animation...
    public void Animation(Action<object> OnStart, Action<object> OnComplete)
    {
        // Each overload passes its arguments to the matching ICardAbility.Animation overload, so
        // motion and callbacks depend on the ability type.
        if (this.ability != null)
            this.ability.Animation(this, OnStart, OnComplete);
    }
    public void Animation(Vector3 _targetPos, Vector3 _targetScale, Action _OnStart, Action _OnComplete)
    {
        if (this.ability != null)
            this.ability.Animation(this, _targetPos, _targetScale, _OnStart, _OnComplete);
    }
    public void Animation(Vector3 _target, Quaternion _rot, Action _OnComplete)
    {
        if (this.ability != null)
            this.ability.Animation(this, _target, _rot, _OnComplete);
    }

    public void Animation(Vector3 _target, Card _targetCard, Action _OnComplete)
    {
        if (this.ability != null)
            this.ability.Animation(this, _target, _targetCard, _OnComplete);
    }

    public void UpdateVisibleCard(bool isVisible)
    {
        if (this.ability != null)
            this.ability.UpdateVisibleCard(isVisible);
    }

    /// <summary>
    /// Stops the three keyed tween families where they stand and clears the busy flag; the hammer
    /// wobble uses a different id and is not stopped here.
    /// </summary>
    public void KillAnimation()
    {
        HOTween.Kill(string.Format("{0}_rotation", GetInstanceID()));
        HOTween.Kill(string.Format("{0}_shake", GetInstanceID()));
        HOTween.Kill(string.Format("{0}_move", GetInstanceID()));
        this.IsPlayingAnimation = false;
    }

    public void CompleteAnimation()
    {
        // Finishes the same three families instead of leaving them part-way, so cards reach their
        // target transforms.
        HOTween.Complete(string.Format("{0}_rotation", GetInstanceID()));
        HOTween.Complete(string.Format("{0}_shake", GetInstanceID()));
        HOTween.Complete(string.Format("{0}_move", GetInstanceID()));
    }

    //회전 & 뒤집기
    public void SetVisibleWithAnimationRotation(bool _isVisible)
    {
        // A card already turned up by ShowFace skips the flip and only redraws.
        if (this.IsFaceUp)
        {
            SetVisible(_isVisible);
            return;
        }

        string id = string.Format("{0}_rotation", GetInstanceID());
        HOTween.Complete(id);

        // The flag changes at once, while the sprite swaps only at the midpoint of the flip.
        this.IsVisible = _isVisible;

        Sequence sequence = new Sequence(new SequenceParms()
            .Id(id)
            .OnComplete(() => this.IsPlayingAnimation = false));

        float animationTime = 0.2f;
        Vector3 targetRot = new Vector3(0, 90,  myTransform.localEulerAngles.z);
        TweenParms parms = new TweenParms().Prop("localEulerAngles", targetRot);
        sequence.Insert(0, HOTween.To(this.myTransform, animationTime, parms));

        // At 0.2 s the card is edge-on, so the face or back sprite swap is not visible. The whole
        // flip lasts 0.4 s.
        sequence.InsertCallback(animationTime, () => this.SetVisible(_isVisible));

        targetRot = new Vector3(0, 0, myTransform.localEulerAngles.z);
		parms = new TweenParms().Prop("localEulerAngles", targetRot);
        sequence.Insert(animationTime, HOTween.To(this.myTransform, animationTime, parms));

        this.IsPlayingAnimation = true;
        sequence.Play();
    }

    public void AnimationShake()
    {
        // Link cards never shake.
        if (this.CardAbility == (int)Card.CARD_ABILITY.LINK1 || this.CardAbility == (int)Card.CARD_ABILITY.LINK2)
            return;

        string id = string.Format("{0}_shake", GetInstanceID());
        HOTween.Complete(id);

        Sequence sequence = new Sequence(new SequenceParms()
            .Id(id)
            .OnComplete(() => this.IsPlayingAnimation = false));

		// Five 0.1 s steps swing z to -10, +10, -10, +10 around the start angle and end on the
		// saved rotation, for 0.5 s in all. The first step writes Euler angles and the rest write
		// quaternions.
		Vector3 originRot = myTransform.localEulerAngles;
        float animationTime = 0.10f;

        Vector3 targetRot = new Vector3(0, 0, originRot.z-10);
		TweenParms parms= new TweenParms().Prop("localEulerAngles", targetRot);
        sequence.Append(HOTween.To(this.myTransform, animationTime, parms));

		targetRot = new Vector3(0, 0, originRot.z+10);
		parms = new TweenParms().Prop("localRotation", new PlugQuaternion(targetRot, false));
		sequence.Append(HOTween.To(this.myTransform, animationTime, parms));

		targetRot = new Vector3(0, 0, originRot.z-10);
		parms = new TweenParms().Prop("localRotation", new PlugQuaternion(targetRot, false));
		sequence.Append(HOTween.To(this.myTransform, animationTime, parms));

		targetRot = new Vector3(0, 0, originRot.z+10);
		parms = new TweenParms().Prop("localRotation", new PlugQuaternion(targetRot, false));
		sequence.Append(HOTween.To(this.myTransform, animationTime, parms));

		targetRot = originRot;
		parms = new TweenParms().Prop("localRotation", new PlugQuaternion(targetRot, false));
		sequence.Append(HOTween.To(this.myTransform, animationTime, parms));

        this.IsPlayingAnimation = true;
		BMSoundHelper.Play("card_shake", false, 1f);
        sequence.Play();
    }

    public void AnimationStart(int _order, Action _OnComplete)
    {
        Vector3 localPos = myTransform.localPosition;

        // Places the card 20 units up at x 0 and eases it back to its saved position. Each unit of
        // _order adds 0.05 s of delay, for example order 10 starts at 0.5 s.
        myTransform.localPosition = new Vector3(0, 20, localPos.z);

        string id = string.Format("{0}_move", GetInstanceID());
        Sequence sequence = new Sequence(new SequenceParms()
            .Id(id)
            .OnComplete(() =>
                {
                    // The caller's callback runs before the busy flag clears.
                    if (_OnComplete != null)
                        _OnComplete();

                    this.IsPlayingAnimation = false;
                }));

        TweenParms parms = new TweenParms()
            .Prop("localPosition", localPos)
            .Ease(EaseType.EaseOutBack);

        sequence.Insert(_order * 0.05f, HOTween.To(this.myTransform, 0.5f, parms));

        this.IsPlayingAnimation = true;
        sequence.Play();
    }

    #region 힌트기능

    public void ShowHighLight()
    {
        // Only sets the flag; SetIndex clears it.
        this.IsHintCard = true;
    }

    #endregion

    public void ShowFace()
    {
        // Shows the face sprite whatever IsVisible is, but keeps the hidden 0.95 scale when
        // IsVisible is false. After this, SetVisibleWithAnimationRotation no longer animates.
        this.IsFaceUp = true;

        string spriteName = string.Format("{0}{1}", this.CardNumber, this.CardShape);

		//  ADD [START] 스프라이트 변경 2017-11-24  =====================
		this.img_card.SetSprite(spriteName);
		//  ADD [END] 스프라이트 변경 2017-11-24  ========================

		if (this.IsVisible)
		{
			this.myTransform.localScale = Vector3.one;
		}
		else
		{
			this.myTransform.localScale = Vector3.one * 0.95f;
		}
	}

    public override void Release()
    {
        // Kills tweens by target rather than id, covering every tween on this transform, including
        // the hammer wobble. CardData and IsVisible are kept.
        HOTween.Kill(this.myTransform);

        this.img_card.gameObject.transform.localPosition = Vector3.zero;
        this.img_ability.gameObject.transform.localScale = Vector3.one;

		//  ADD [START] 스프라이트 변경 2017-11-23  =====================
		this.img_ability.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		//  ADD [END] 스프라이트 변경 2017-11-23  ========================


		this.bottomCards.Clear();
        this.topCards.Clear();
        this.linkCard = null;
        this.ability = null;

        base.Release();
    }

	private void OnMouseDown()
    {
        // Taps are ignored while any flagged animation runs.
        if (this.IsPlayingAnimation) return;

        // With no item in use, taps go to the normal handler; otherwise they go to the item
        // handler. A missing handler leaves the tap unhandled.
        if (OnMouseDownEvent != null && PlaySceneHandler.UsingItem == PlaySceneHandler.ITEM.NONE)
        {
            Card.OnMouseDownEvent(this);
        }
        else if (OnMouseDownEventForItem != null && PlaySceneHandler.UsingItem != PlaySceneHandler.ITEM.NONE)
        {
            Card.OnMouseDownEventForItem(this);
        }
    }

    /// <summary>
    /// Static, so one handler serves every card and stays set until it is reassigned.
    /// </summary>
    public static Action<Card> OnMouseDownEvent = null;
    public static Action<Card> OnMouseDownEventForItem = null;
}
