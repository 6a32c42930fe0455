/*
 * Manages the level's current deck and a row of waiting decks that are flipped onto it one at a
 * time on click. EnterGame sets the chance percent, may pick a joker slot, and takes decks from
 * BMPool to lay them out. OnMouseDown and UndoDeck move decks between the row and the current slot
 * with HOTween sequences. UpdateDeckInfo, UpdateDeck and ChangePrevCard keep a stack of replaced
 * cards so moves can be undone. AnimationCount and IsPlayingAnimation are shared by the
 * animations, and clicks are refused while IsPlayingAnimation is set; LeaveGame returns the decks
 * to the pool, and EnterGame must run again before reuse.
 */
using System.Collections;
using System.Collections.Generic;
using PriveLio.Context;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class DeckHandler : SingletonMonoBehaviour<DeckHandler> {
    /// <summary>
    /// OnMouseDown raises this once its input checks pass, before the flip animation starts;
    /// OnEndMouseDownEvent is raised after the flip has finished and CurrentDeck has taken the
    /// front deck's card.
    /// </summary>
    public System.Action OnBeginMouseDownEvent;
    public System.Action OnEndMouseDownEvent;

    /// <summary>
    /// If not assigned, Awake uses the BoxCollider on this GameObject; ResizeCollider fits its size
    /// and center to the first two decks of the row.
    /// </summary>
    [SerializeField] private BoxCollider collider;
    [SerializeField] private TMPro.TextMeshPro deckCount;
    
    /// <summary>
    /// The same list instance the caller passes to EnterGame; MakeChanceCardList reads it, and
    /// RemoveAllDeck sets it to null.
    /// </summary>
    private List<Card> visibleCardList;
    /// <summary>
    /// Reused across games and rebuilt before each Deck.SetCard roll.
    /// </summary>
    private List<Card> chanceCardList;
    private Transform myTransform;
    /// <summary>
    /// Undo history of CurrentDeck cards that were replaced; only NORMAL decks are pushed, so an
    /// undo past a joker uses the re-roll branch of ChangePrevCard.
    /// </summary>
    private Stack<CardInfo> collectStack = new Stack<CardInfo>();
    /// <summary>
    /// Waiting decks, with index 0 at the front. Deck i sits at local x = -0.5*i and z = -0.1*Count
    /// + 0.1*i, so with 3 decks the z values are -0.3, -0.2 and -0.1. CurrentDeck is kept out of
    /// this list.
    /// </summary>
    private List<Deck> deckList = new List<Deck>();
    public Deck CurrentDeck { get; private set; }
    public List<Card> moveToDeckList = new List<Card>();
    public bool isLock { get; private set; }
    public void Lock() { isLock = true; }
    public void Unlock() { isLock = false; }
    public bool IsPlayingAnimation { get; set; }
    /// <summary>
    /// Number of animation callbacks still pending; IsPlayingAnimation is cleared when a callback
    /// brings it to zero or below.
    /// </summary>
    public int AnimationCount { get; private set; }

    /// <summary>
    /// Percent handed to Deck.SetCard. It starts at the level value, and the return, streak and
    /// last-card rules adjust it.
    /// </summary>
    private int carddeckChancePercent;
    public int CarddeckChancePercent { get { return carddeckChancePercent; } }
    private int levelCost;
    
    private void Awake() {
        if (collider == null)
            collider = gameObject.GetComponent<BoxCollider>();
        myTransform = transform;
    }
    
    /// <summary>
    /// Plays the appear animation on the row and then on CurrentDeck, whose order index
    /// deckList.Count + 1 is above every index the row uses (0 to Count - 1).
    /// </summary>
    public void AnimationStartProduction() {
        AnimationAppearCards(null);
        
        AnimationCount++;
        IsPlayingAnimation = true;
        CurrentDeck.AnimationStart(deckList.Count + 1, () => {
            AnimationCount--;
            if (AnimationCount <= 0)
                IsPlayingAnimation = false;
        });
    }

    public void AnimationAppearCards(System.Action _OnComplete) {
        IsPlayingAnimation = true;
        // Walks the row from the back, so the last deck gets index 0 and deck 0 gets Count - 1.
        // _OnComplete runs only from one of these callbacks that brings AnimationCount to zero or
        // below.
        for (int i=deckList.Count-1; i>=0; i--) {
            AnimationCount++;
            deckList[i].AnimationStart(deckList.Count - 1 - i, () => {
                AnimationCount--;
                if (AnimationCount <= 0) {
                    IsPlayingAnimation = false;
                    if (_OnComplete != null)
                        _OnComplete();
                } 
            });
        }
    }

    public void AnimationRewardCoin(System.Action<int> _UpdateScore) {
        StartCoroutine(CoAnimationRewardCoin(_UpdateScore));
    }

    /// <summary>
    /// Hides the remaining decks from back to front at 0.2 s intervals and shows a pooled BonusInfo
    /// label over each one with a rising combo; GetClearDeckReward also credits each label's coins.
    /// </summary>
    private IEnumerator CoAnimationRewardCoin(System.Action<int> _UpdateScore) {
        BonusInfo coinLabel = null;
        int comboCount = 1;
        // All decks are counted up front, and each label's animation callback subtracts one;
        // IsPlayingAnimation is not changed here.
        AnimationCount += deckList.Count;

        for (int i = deckList.Count - 1; i >= 0; i--) {
            coinLabel = BMPool.GetItem<BonusInfo>("BonusInfo", myTransform);
            if (coinLabel != null) {
                // The label sits 2 units above the deck and 10 units lower in z.
                coinLabel.transform.position = new Vector3(deckList[i].transform.position.x, deckList[i].transform.position.y + 2.0f, deckList[i].transform.position.z - 10);
                coinLabel.transform.localEulerAngles = Vector3.zero;
                coinLabel.transform.localScale = Vector3.one;
                coinLabel.SetDeckCoin(comboCount, GetClearDeckReward(comboCount));
                deckList[i].gameObject.SetActive(false);

                if (_UpdateScore != null)
                    _UpdateScore(i);

                BMSoundHelper.Play("card_remove");
                coinLabel.PlayAnimationDeckCoin(coinLabel.transform.position, () => {
                    AnimationCount--;
                });
                comboCount++;
            }
            yield return new WaitForSeconds(0.2f);
        }
    }
    
    /// <summary>
    /// Resets the animation and lock state, places the handler at its fixed local spot, keeps the
    /// visible-card list for chance rolls and builds the level's decks; the count label is hidden.
    /// </summary>
    public void EnterGame(Data.Level _levelData, List<Card> _visibleCardList) {
        AnimationCount = 0;
        isLock = false;
        IsPlayingAnimation = false;

        myTransform.localPosition = new Vector3(-1.3f, 2.5f, -0.1f);
        myTransform.localScale = Vector3.one;

        visibleCardList = _visibleCardList;
        // Created once and kept across games; LeaveGame only clears it.
        if (chanceCardList == null)
            chanceCardList = new List<Card>();

        levelCost = _levelData.levelCost;
        CreateCard(_levelData);
        deckCount.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns every deck to the pool, CurrentDeck included, and sets visibleCardList to null, so
    /// MakeChanceCardList needs a new EnterGame first.
    /// </summary>
    public void LeaveGame() {
        chanceCardList.Clear();
        RemoveAllDeck();
    }

    /// <summary>
    /// A card matches when CurrentDeck is a joker, or when its number is one rank above or below
    /// the current one, and a match flags the card willBeRemove. Example: with CurrentDeck at 13,
    /// cards 12 and 1 match.
    /// </summary>
    public bool CanCollectCard(Card _selectedCard) {
        int cardNumber = _selectedCard.CardNumber;

        // Ranks wrap around: for a 13, upper is 1 and lower is 12, and for a 1, lower is 13, so K
        // and A are adjacent.
        int upper = cardNumber + 1;
        if (upper >= 14)
            upper = 1;

        int lower = cardNumber - 1;
        if (lower <= 0)
            lower = 13;

        if (CurrentDeck.Type == Deck.DECKTYPE.JOKER) {
            _selectedCard.willBeRemove = true;
            return true;
        }

        if (CurrentDeck.CardNumber == lower || CurrentDeck.CardNumber == upper) {
            _selectedCard.willBeRemove = true;
            return true;
        }

        return false;
    }

    public Deck GetDeckCard(int _index) {
        return deckList[_index];
    }

    /// <summary>
    /// When the collected card's ability removes it, the current card is pushed for undo first, and
    /// CurrentDeck then takes the collected shape and number; UpdateDeck changes the image
    /// afterwards.
    /// </summary>
    public void UpdateDeckInfo(Card _card) {
        if (_card.ability.IsRemoveCard()) {
            StackCard();
            CurrentDeck.ChangeCardInfo(_card.CardShape, _card.CardNumber);
        }
    }

    /// <summary>
    /// When isRemove is true, CurrentDeck shows the collected card's image; when false, this is the
    /// undo path and ChangePrevCard restores the previous card.
    /// </summary>
    public void UpdateDeck(Card _card, bool isRemove) {
        if (isRemove) {
            CurrentDeck.ChangeCardImage(_card.CardShape, _card.CardNumber);
        }
        else
            ChangePrevCard();
    }
    
    /// <summary>
    /// Restores the last pushed card. If the stack is empty, the joker flag is cleared and a new
    /// card is rolled from the chance list with the current percent.
    /// </summary>
    public void ChangePrevCard(){
        if (collectStack.Count > 0) {
            CardInfo info = collectStack.Pop();
            CurrentDeck.ChangeCard(info.cardShape, info.cardNumber);
        }
        else {
            if (CurrentDeck.Type == Deck.DECKTYPE.JOKER)
                CurrentDeck.SetJoker(false);

            MakeChanceCardList();
            CurrentDeck.SetCard(carddeckChancePercent, chanceCardList);
        }
    }

    public int GetCardCount() {
        return deckList.Count;
    }

    /// <summary>
    /// Undoes a flip. A pooled deck is given CurrentDeck through ChangeCard before the sequence
    /// starts, CurrentDeck reverts in OnStart, and the pooled deck turns back into row slot 0 while
    /// the other decks move back one slot.
    /// </summary>
    public void UndoDeck() {
        // Finishes any earlier rollback sequence before a new one moves the same decks.
        HOTween.Complete("rollback");
        
        float duration = 0.1f;
        Deck deck = BMPool.GetItem<Deck>("Deck", myTransform);
        deck.ChangeCard(CurrentDeck);
        deck.transform.localPosition = CurrentDeck.transform.localPosition;

        // deckList and the collider change only on completion, so the returning deck is not in the
        // row while it animates.
        Sequence seq = new Sequence(new SequenceParms().Id("rollback").OnStart(() => {
            ChangePrevCard();
        }).OnComplete(() => {
            deckList.Insert(0, deck);
            ResizeCollider();
        }));
        
        // First half: the deck slides 2 units left and turns to 80 degrees about y.
        Vector3 pos = new Vector3(deck.transform.localPosition.x - 2.0f, deck.transform.localPosition.y, -0.1f * (deckList.Count + 1));
        TweenParms parms = new TweenParms().Prop("localPosition", pos);
        seq.Insert(0.0f, HOTween.To(deck.transform, duration, parms));

        pos = new Vector3(0, 80, 0);
        parms = new TweenParms().Prop("localEulerAngles", pos);
        seq.Insert(0.0f, HOTween.To(deck.transform, duration, parms));

        // Deck i moves to the slot of index i + 1, which frees slot 0 for the returning deck.
        for (int i = 0; i < deckList.Count; i++) {
            pos = new Vector3(-0.5f * (i + 1), 0, -0.1f * deckList.Count + 0.1f * (i + 1));
            parms = new TweenParms().Prop("localPosition", pos);
            seq.Insert(0.0f, HOTween.To(deckList[i].gameObject.transform, duration, parms));
        }

        // At the halfway point, while the deck is turned, it is marked as an undo card and
        // ChangeHide switches its face.
        seq.InsertCallback(duration, () => {
            deck.SetUndoCard();
            deck.ChangeHide();
        });

        // The second half lands the deck in slot 0 at z = -0.1*(Count + 1), in front of the
        // shifted row.
        pos = new Vector3(0, 0, -0.1f * (deckList.Count + 1));
        parms = new TweenParms().Prop("localPosition", pos);
        seq.Insert(duration, HOTween.To(deck.transform, duration, parms));

        pos = new Vector3(0, 0, 0);
        parms = new TweenParms().Prop("localEulerAngles", pos);
        seq.Insert(duration, HOTween.To(deck.transform, duration, parms));

        BMSoundHelper.Play("card_turn");
        seq.Play();
    }

    /// <summary>
    /// Adds _count pooled non-joker decks to the back of the row.
    /// </summary>
    public void AddCard(int _count) {
        Deck deck = null;
        for (int i = 0; i < _count; i++) {
            deck = BMPool.GetItem<Deck>("Deck", myTransform);
            if (deck != null) {
                deck.Init(false);
                deck.gameObject.transform.localPosition = new Vector3(-0.5f * deckList.Count, 0, -0.1f * _count + 0.1f * i);
                deck.gameObject.transform.localScale = Vector3.one;
                deck.gameObject.transform.localEulerAngles = Vector3.zero;
                deckList.Add(deck);
            }
        }
        
        ResizeCollider();
    }

    /// <summary>
    /// Pushes CurrentDeck's number and shape only when it is a NORMAL deck.
    /// </summary>
    private void StackCard() {
        if (CurrentDeck.Type == Deck.DECKTYPE.NORMAL) {
            collectStack.Push(new CardInfo(CurrentDeck.CardNumber, CurrentDeck.CardShape));
        }
    }

    /// <summary>
    /// Builds carddeckcount decks, all left inactive; index 0 becomes CurrentDeck and the rest form
    /// the row.
    /// </summary>
    private void CreateCard(Data.Level _levelData) {
        Deck deck = null;

        // Welcome-back adds 30, while the fail, success and play rules each assign a value from
        // the level base. A later rule that applies therefore replaces any earlier result,
        // including the welcome-back bonus.
        carddeckChancePercent = _levelData.carddeckChancePercent;
        WelcomeBackDeckChance(_levelData.carddeckChancePercent);
        ContinueusFailDeckChance(_levelData.carddeckChancePercent);
        ContinueusSuccessDeckChance(_levelData.carddeckChancePercent);
        ContinueusPlayDeckChance(_levelData.carddeckChancePercent);

        //조커덱 준비
        int jokerChance = _levelData.jokercardChancePercent;
        // From pack 1 level 5 onward, a fail streak of n adds (n + 1) * 10; for example, n = 2
        // with a base of 5 gives 35.
        if (_levelData.packIndex > 1 || (_levelData.packIndex == 1 && _levelData.levelIndex > 4)) {
            if (Director.continueusFailCount > 0) {
                jokerChance = ((Director.continueusFailCount + 1) * 10) + jokerChance;
            }
        }
        // Next(1, 101) returns 1 to 100, so a chance of 35 hits on 35 of the 100 values. The joker
        // slot is any index below carddeckcount, and index 0 makes CurrentDeck the joker.
        int jokerRoll = PlaySceneHandler.r.Next(1, 101);
        int jokerIndex = -1;
        if (jokerRoll <= jokerChance)
            jokerIndex = PlaySceneHandler.r.Next(0, _levelData.carddeckcount);

        for (int i=0; i<_levelData.carddeckcount; i++) {
            deck = BMPool.GetItem<Deck>("Deck", myTransform);
            if (deck != null) {
                deck.Init(i == jokerIndex);
                // Uses a world position offset from the handler's position, while the other layout
                // code uses local positions.
                Vector3 pos = new Vector3(-0.5f * i + myTransform.position.x, myTransform.position.y, -0.1f * _levelData.carddeckcount + 0.1f * i + myTransform.position.z);
                Quaternion rot = Quaternion.Euler(Vector3.zero);
                deck.transform.SetPositionAndRotation(pos, rot);
                deck.gameObject.transform.localScale = Vector3.one;
                deck.gameObject.SetActive(false);

                if (i == 0)
                    SetCurrentDeck(deck, _levelData.carddeckChancePercent);
                else
                    deckList.Add(deck);
            }
        }        

        ResizeCollider();
    }

    /// <summary>
    /// The bounds start as a zero-size box at the handler's world position and grow over the first
    /// two row decks, so an empty row gives a collider of zero size.
    /// </summary>
    private void ResizeCollider() {
        Bounds deckBounds = GetDeckBound(2);

        // z is set to (Count + 1) * -0.1, just in front of the front deck at -0.1*Count.
        Vector3 center = new Vector3(deckBounds.center.x + Mathf.Abs(myTransform.localPosition.x), deckBounds.center.y + Mathf.Abs(myTransform.position.y), (deckList.Count + 1) * -0.1f);
        collider.center = center;
        collider.size = deckBounds.size;
    }

    /// <summary>
    /// Moves every row deck to its slot without animation after the front deck leaves.
    /// </summary>
    private void RepositionDeck() {
        for (int i = 0; i < deckList.Count; i++) {
            deckList[i].gameObject.transform.localPosition = new Vector3(-0.5f * i, 0, -0.1f * deckList.Count + 0.1f * i);
        }
    }
    
    /// <summary>
    /// Hands deckList[0] to CurrentDeck.ChangeCard, returns that deck to the pool and closes the
    /// gap it leaves.
    /// </summary>
    private void ChangeCurrentDeck() {
        CurrentDeck.ChangeCard(deckList[0], true);
        RemoveDeck(deckList[0]);
        RepositionDeck();
        ResizeCollider();
    }

    /// <summary>
    /// Makes _deck current, gives it a card rolled from the chance list and places it right of the
    /// row; with the handler at local x -1.3, it lands at x 3.6.
    /// </summary>
    private void SetCurrentDeck(Deck _deck, int chancePercent) {
        CurrentDeck = _deck;
        MakeChanceCardList();
        CurrentDeck.SetCard(chancePercent, chanceCardList);
        if (deckList.Contains(CurrentDeck))
            deckList.Remove(CurrentDeck);
        CurrentDeck.transform.localPosition = new Vector3(Mathf.Abs(myTransform.localPosition.x) + 2.3f, 0, 0);
    }
    
    /// <summary>
    /// Only decks that are still in the row go back to the pool, so a second call for the same deck
    /// does nothing.
    /// </summary>
    private void RemoveDeck(Deck _deck) {
        if (deckList.Contains(_deck)) {
            deckList.Remove(_deck);
            BMPool.Abandon(_deck.gameObject);
        }
    }
    
    private void RemoveAllDeck() {
        for (int i = 0; i < deckList.Count; i++)
            BMPool.Abandon(deckList[i].gameObject);
        deckList.Clear();

        BMPool.Abandon(CurrentDeck.gameObject);
        
        collectStack.Clear();
        visibleCardList = null;
    }

    /// <summary>
    /// Reads visibleCardList, so it works only between EnterGame and LeaveGame.
    /// </summary>
    private void MakeChanceCardList() {
        chanceCardList.Clear();
        for (int i = 0; i < visibleCardList.Count; i++) {
            // Link cards (LINK1 and LINK2) never take part in the chance roll.
            if (visibleCardList[i].CardAbility != (int)Card.CARD_ABILITY.LINK1 && visibleCardList[i].CardAbility != (int)Card.CARD_ABILITY.LINK2)
                chanceCardList.Add(visibleCardList[i]);
        }
    }

    /// <summary>
    /// Clicks are ignored during a tutorial lock, after Lock, or while IsPlayingAnimation is set.
    /// The flag is set at once, so a second click before the flip ends is dropped. The flip
    /// animates deckList[0], so the row must hold at least one deck.
    /// </summary>
    void OnMouseDown() {
        if(TutorialHandler.Instance.TutorialLock)
            return;

        if (isLock)
            return;
        
        if (IsPlayingAnimation)
            return;
        IsPlayingAnimation = true;
        
        if (OnBeginMouseDownEvent != null)
            OnBeginMouseDownEvent();

        // Raises the chance floor before the front deck is given its card.
        ContinueusFailDeckLastCardChance();
        // Saves the card about to be covered so it can be undone.
        StackCard();
        BMSoundHelper.Play("card_turn");
        AnimationChangeCurrentDeck(() => {
            ChangeCurrentDeck();
            if (OnEndMouseDownEvent != null)
                OnEndMouseDownEvent();

            IsPlayingAnimation = false;
        }); 
    }

    /// <summary>
    /// Adds 30 only if the welcome-back bonus has not been used, the level base is 40 or less, and
    /// the last play was at least 7 whole days ago.
    /// </summary>
    private void WelcomeBackDeckChance(int basePercent) {
        if (Director.didWelcomebackChance)
            return;

        if (basePercent > 40)
            return;
        
        if ((System.DateTime.Now - BMPlatform.lastPlayed).Days >= 7)
            carddeckChancePercent += 30;
    }

    /// <summary>
    /// From three straight fails on, sets base + (fails - 1) * 10; with a base of 20 and 4 fails
    /// this gives 50.
    /// </summary>
    private void ContinueusFailDeckChance(int basePercent) {
        if (Director.continueusFailCount < 3)
            return;

        if (Director.didContinueusChance)
            return;

        carddeckChancePercent = basePercent + ((Director.continueusFailCount - 1) * 10);
    }

    /// <summary>
    /// Under the same fail-streak rules, sets a floor of 100 - (row size - 1) * 10: 80 with 3 decks
    /// left, and 100 with one.
    /// </summary>
    private void ContinueusFailDeckLastCardChance() {
        if (Director.continueusFailCount < 3)
            return;

        if (Director.didContinueusChance)
            return;
        
        int minPercent = 100 - (((deckList.Count - 1) * 10));
        carddeckChancePercent = carddeckChancePercent > minPercent ? carddeckChancePercent : minPercent;
    }

    /// <summary>
    /// From three straight successes on, divides the base by (successes - 1) using integer
    /// division; a base of 30 with 3 successes gives 15.
    /// </summary>
    private void ContinueusSuccessDeckChance(int basePercent) {
        if (Director.continueusSuccessCount < 3)
            return;

        carddeckChancePercent = basePercent / (Director.continueusSuccessCount - 1);
    }

    /// <summary>
    /// Tracks a daily play streak in PlayerPrefs with two date strings stamped at midnight,
    /// CONTINUEUS_START and CONTINUEUS_LAST.
    /// </summary>
    private void ContinueusPlayDeckChance(int basePercent) {
        if (Director.didContinueusPlayChance)
            return;

        string lastDateString = PlayerPrefs.GetString("CONTINUEUS_LAST", string.Empty);

        // On the first run, both stamps are set to today and no bonus applies.
        if (string.IsNullOrEmpty(lastDateString)) {
            PlayerPrefs.SetString("CONTINUEUS_LAST", System.DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
            PlayerPrefs.SetString("CONTINUEUS_START", System.DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
            return;
        }

        string todayString = System.DateTime.Now.ToString("yyyy-MM-dd 00:00:00");
        System.DateTime todayDate = System.DateTime.Parse(todayString);
        System.DateTime lastDate = System.DateTime.Parse(lastDateString);

        System.TimeSpan diffTimeSpan = todayDate - lastDate;
        // If the last play was yesterday, the streak day is today - start + 1. For days up to 7,
        // the value becomes base + day*5 + 10, with the bonus capped at 40; a start two days ago
        // gives day 3 and a bonus of 25.
        if (diffTimeSpan.Days == 1) {
            Director.isContinueusPlay = true;
            string startDateString = PlayerPrefs.GetString("CONTINUEUS_START", string.Empty);
            if (!string.IsNullOrEmpty(startDateString)) {
                System.DateTime startDate = System.DateTime.Parse(startDateString);
                diffTimeSpan = todayDate - startDate;
                if (diffTimeSpan.Days + 1 <= 7) {
                    int addPercentage = ((diffTimeSpan.Days + 1) * 5) + 10;
                    if (addPercentage > 40)
                        addPercentage = 40;
                    carddeckChancePercent = basePercent + addPercentage;
                }
                
                // LAST moves forward only when a start stamp exists; otherwise both stamps restart
                // below.
                PlayerPrefs.SetString("CONTINUEUS_LAST", todayString);
            }
            else {
                PlayerPrefs.SetString("CONTINUEUS_LAST", System.DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
                PlayerPrefs.SetString("CONTINUEUS_START", System.DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
            }
        }
        else if (diffTimeSpan.Days > 1) {
            // A gap of more than one day restarts the streak, and a repeat run on the same day
            // changes nothing.
            PlayerPrefs.SetString("CONTINUEUS_LAST", System.DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
            PlayerPrefs.SetString("CONTINUEUS_START", System.DateTime.Now.ToString("yyyy-MM-dd 00:00:00"));
        }
    }    

    /// <summary>
    /// Replaces the percent used by later SetCard rolls.
    /// </summary>
    public void ChangeCardChance(int _cardChance) {
        carddeckChancePercent = _cardChance;
    }

    /// <summary>
    /// Bounds of the whole row, starting from a zero-size box at the handler's position.
    /// </summary>
    public Bounds GetDeckBound() {
        Bounds deckBounds = new Bounds(gameObject.transform.position, Vector3.zero);
        for (int i = 0; i < deckList.Count; i++)
            deckBounds.Encapsulate(deckList[i].GetBounds());

        return deckBounds;
    }
    
    /// <summary>
    /// Like the overload without a count, but covers only the first count decks, with count clamped
    /// to the row size.
    /// </summary>
    public Bounds GetDeckBound(int count) {
        Bounds deckBounds = new Bounds(gameObject.transform.position, Vector3.zero);

        if (deckList.Count < count)
            count = deckList.Count;

        for (int i = 0; i < count; i++)
            deckBounds.Encapsulate(deckList[i].GetBounds());

        return deckBounds;
    }

    /// <summary>
    /// Gives 3, 4 and 5 for combos 1, 2 and 3, and credits the amount through
    /// PlaySceneHandler.GetCoinInPlay as well as returning it.
    /// </summary>
    private int GetClearDeckReward(int _combo) {
        int reward = 3 + (_combo - 1);
        PlaySceneHandler.GetCoinInPlay(reward, "cleardeckreward");
        return reward;
    }

    //애니메이션
    private void AnimationChangeCurrentDeck(TweenDelegate.TweenCallback OnComplete) {
        // Flips the front deck. In the first half it slides 2 units right and turns to 80 degrees
        // while decks 1 to Count - 1 move up one slot. At the halfway point it gets its card and
        // jumps 1 unit left of CurrentDeck, then lands 0.1 in front of it and turns flat. Any
        // earlier changeDeck sequence is finished first.
        HOTween.Complete("changeDeck");
        
        float duration = 0.1f;
        Sequence seq = new Sequence(new SequenceParms().Id("changeDeck").OnComplete(OnComplete));

        Vector3 pos = new Vector3(deckList[0].transform.localPosition.x + 2.0f, deckList[0].transform.localPosition.y, deckList[0].transform.localPosition.z);
        TweenParms parms = new TweenParms().Prop("localPosition", pos);
        seq.Insert(0.0f, HOTween.To(deckList[0].transform, duration, parms));
        
        pos = new Vector3(0, 80, 0);
        parms = new TweenParms().Prop("localEulerAngles", pos);
        seq.Insert(0.0f, HOTween.To(deckList[0].transform, duration, parms));

        for (int i = 1; i < deckList.Count; i++) {
            pos = new Vector3(-0.5f * (i - 1), 0, -0.1f * deckList.Count + 0.1f * (i - 1));
            parms = new TweenParms().Prop("localPosition", pos);
            seq.Insert(0.0f, HOTween.To(deckList[i].gameObject.transform, duration, parms));
        }

        // Decks that UndoDeck put back restore their card with SetCardToUndo, and any other deck
        // rolls a new card from the chance list.
        seq.InsertCallback(duration, () => {
            if (!deckList[0].IsUndoCard)
            {
                MakeChanceCardList();
                deckList[0].SetCard(carddeckChancePercent, chanceCardList);
            }
            else
            {
                deckList[0].SetCardToUndo();
            }
            deckList[0].transform.localPosition = new Vector3(CurrentDeck.transform.localPosition.x - 1.0f, CurrentDeck.transform.localPosition.y, CurrentDeck.transform.localPosition.z);
        });

        pos = new Vector3(CurrentDeck.transform.localPosition.x, CurrentDeck.transform.localPosition.y, CurrentDeck.transform.localPosition.z - 0.1f);
        parms = new TweenParms().Prop("localPosition", pos);
        seq.Insert(duration, HOTween.To(deckList[0].transform, duration, parms));

        pos = new Vector3(0, 0, 0);
        parms = new TweenParms().Prop("localEulerAngles", pos);
        seq.Insert(duration, HOTween.To(deckList[0].transform, duration, parms));

        seq.Play();
    }
    
    /// <summary>
    /// Number and shape of a replaced card, stored in collectStack.
    /// </summary>
    struct CardInfo {
        public int cardNumber;
        public char cardShape;

        public CardInfo(int _num, char _shape) {
            cardNumber = _num;
            cardShape = _shape;
        }
    }
}
