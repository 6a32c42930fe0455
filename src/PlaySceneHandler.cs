/*
 * Runs a level of the card game: tap handling, item effects, fitting the board to the screen, and
 * the end-of-level flow. A card tap passes the lock and visibility checks, and then CanCollectCard
 * decides between three outcomes. The card is collected (combo, score, and a flight to the deck
 * tracked in moveToDeckList and finished in OnCardMoveCallback), a gift opens, or the card shakes.
 * A deck tap resets the combo and leaves undo set to DECK; an empty deck brings up the end,
 * more-card and video buttons. On a clear or a give-up, ShowResultPopup updates the Director
 * streak counters, and CoClearProcess waits for animations, pays the reward and queues
 * ResultPopup, whose command picks the next scene or a replay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;

using PriveLio.Common;
using PriveLio.Data;
using BMCommon = PriveLio.Common;

public partial class PlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    /// <summary>
    /// Item kinds. CoUsedItem lowercases the name to get the wallet key, so HIGHLIGHT spends
    /// "highlight" and BOMB spends "bomb".
    /// </summary>
    public enum ITEM
    {
        NONE,
        HIGHLIGHT,
        HAMMER,
        WAVE,
        JOKER,
        BOMB
    }

    /// <summary>
    /// What the undo button would revert: nothing, the last deck draw, or the last collected card.
    /// </summary>
    private enum UNDOTYPE
    {
        NONE,
        DECK,
        CARD
    }

    public static System.Random r = null;
    
    /// <summary>
    /// Set to HAMMER while the hammer is armed and back to NONE when it is used or cancelled; tap
    /// and button handlers check it before acting.
    /// </summary>
    public static ITEM UsingItem { get; private set; }
    /// <summary>
    /// Coins gained during this level through GetCoinInPlay. Init resets it, and it is passed to
    /// ResultPopup.
    /// </summary>
    static int gainCoins = 0;
    static System.Action ago, agp;
    /// <summary>
    /// Both counters start at 1 so the first undo or card purchase pays the base price; each use
    /// adds 100 to the next price.
    /// </summary>
    int undoUseCount = 1, morecardUseCount = 1;
    /// <summary>
    /// True between a logged stage start and its end, so each is reported only once.
    /// </summary>
    bool stageLog = false;

    /// <summary>
    /// Input lock for this scene's own taps and buttons, separate from Scene.Lock and
    /// DeckHandler.Lock. Being static, it is shared by every instance.
    /// </summary>
    public static bool isLock { get; private set; }

    public static void Lock()
    {
        isLock = true;
    }

    public static void Unlock()
    {
        isLock = false;
    }
    
    /// <summary>
    /// Formats with digit grouping and at least one digit: 12345 becomes 12,345 and 0 stays 0.
    /// </summary>
    public static void UpdateCoin(TextMeshPro _text)
    {
        _text.text = string.Format("{0:#,0}", PriveLio.Wallet.GetItemCount("coin"));
    }

    /// <summary>
    /// Adds to the level's running total as well as to the wallet, and saves at once.
    /// </summary>
    public static void GetCoinInPlay(int _coin, string _where)
    {
        gainCoins += _coin;
        
        PriveLio.Wallet.Gain("coin", _coin, _where);
        PriveLio.Wallet.Save();
    }

    private void Init(Data.Level levelData)
    {
        // The seed keeps only the low 16 bits of the tick count, so it falls between 0 and 65535.
        r = new System.Random((int)System.DateTime.Now.Ticks & 0x0000FFFF);
        
        // The title joins the localized pack name and the 1-based level number: packIndex 0 with
        // levelIndex 2 reads the "package_1_b" string and appends "-3".
        string packTitle = Singleton<LocalizationManager>.Instance.GetString(string.Format("package_{0}_b", levelData.packIndex + 1));

        this.title.text = string.Format("{0}-{1}", packTitle, levelData.levelIndex + 1);

        // Resets all per-level state. This also serves a replay, which calls Init again without
        // leaving the scene.
        isLock = false;

        undoUseCount = 1;
        morecardUseCount = 1;

        comboHandler.Init(currentLeveldata.levelCost);

        DeckHandler.Instance.moveToDeckList.Clear();

        gainCoins = 0;

        cardHintHandler.Init();

        UsingItem = ITEM.NONE;

        itemCurtain.SetActive(false);

        // The joker button appears from the fifth level of the second pack on: packIndex 1 with
        // levelIndex 4 or more, or any later pack. packIndex 1 with levelIndex 3 still hides it.
        if (levelData.packIndex >= 1)
        {
            if (levelData.packIndex == 1 && levelData.levelIndex >= 4)
            {
                btnJoker.SetActive(true);
            }
            else if (levelData.packIndex > 1)
            {
                btnJoker.SetActive(true);
            }
            else
            {
                btnJoker.SetActive(false);
            }
        }
        else
        {
            btnJoker.SetActive(false);
        }

        btnEndGame.Show(false);

        btn5MoreCards.Show(false);

        btn5MoreCardsVideo.Show(false);

        SetUndo(UNDOTYPE.NONE);

        UpdateCost();

        UpdateCoin(textCoin);

        // DWATT
        StartStageEvent(levelData);

        // Every level start counts toward the play-count quest and the ads-free popup's play
        // counter.
        Singleton<SPT.QuestManager>.Instance.UpdatePlayCountQuest();

        GooglePlayPopupHandler.ReportPlayCountQuest();

        AdsFreePopupHandler.PlayCount++;

        UpdateQuestBadge();
    }

    /// <summary>
    /// Plays the pre-level items one at a time. Both locks are set and the use effect runs; its
    /// callback applies the item and spends one from the wallet. The loop polls every 0.1 s until
    /// that callback sets isDone, then waits a frame before the next item.
    /// </summary>
    IEnumerator CoUsedItem(Queue<ITEM> items)
    {
        bool isDone = true;
        ItemUseEffect effect = null;
        ITEM curItem = ITEM.NONE;

        while (items.Count > 0)
        {
            isDone = false;

            Lock();
            DeckHandler.Instance.Lock();

            effect = BMPool.GetItem<ItemUseEffect>("itemUsePopup");
            // curItem is captured by the callback. The loop does not move on until the callback
            // has run, so the variable still holds this item at that point.
            curItem = items.Dequeue();
            effect.Play(curItem, () =>
            {
                if (curItem == ITEM.HIGHLIGHT)
                {
                    PlayerPrefs.SetInt("used_highlight_item", 1);
                    PlayerPrefs.Save();

                    cardHintHandler.UseHint();
                }
                else if(curItem == ITEM.BOMB)
                {
                    PlayerPrefs.SetInt("used_bomb_item", 1);
                    PlayerPrefs.Save();

                    CardHandler.Instance.UseBombItem();
                }

                PriveLio.Wallet.Use(curItem.ToString().ToLower(), 1, "use");
                PriveLio.Wallet.Save();

                // A tutorial keeps both locks until its lesson frees them, as CoShowCards does.
                if (!TutorialHandler.Instance.IsTutorial)
                {
                    Unlock();
                    DeckHandler.Instance.Unlock();
                }

                isDone = true;
            });

            while(!isDone)
            {
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForEndOfFrame();
        }
    }

    void SetItem()
    {
        // Binds slot 0 to the hammer and slot 1 to the wave, so btnItems needs at least two
        // entries. The joker count shows "+" when none are owned.
        btnItems[0].SetItem(ITEM.HAMMER);
        btnItems[1].SetItem(ITEM.WAVE);

        for (int i = 0; i < btnItems.Length; i++)
        {
            btnItems[i].UpdateItem();
        }

        if (PriveLio.Wallet.GetItemCount("joker") <= 0)
        {
            textJokerCount.text = "+";
        }
        else
        {
            textJokerCount.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("joker"));
        }
    }

    /// <summary>
    /// Same refresh as SetItem without rebinding the slots; it runs after each purchase or use.
    /// </summary>
    void UpdateItems()
    {
        for (int i = 0; i < btnItems.Length; i++)
        {
            btnItems[i].UpdateItem();
        }

        if (PriveLio.Wallet.GetItemCount("joker") <= 0)
        {
            textJokerCount.text = "+";
        }
        else
        {
            textJokerCount.text = string.Format("{0}", PriveLio.Wallet.GetItemCount("joker"));
        }
    }

    UNDOTYPE undoType = UNDOTYPE.NONE;

    /// <summary>
    /// NONE hides the undo button and any other type shows it. In pack 0, level index 3, showing it
    /// starts the second undo tutorial the first time.
    /// </summary>
    void SetUndo(UNDOTYPE type)
    {
        undoType = type;

        if (type == UNDOTYPE.NONE)
        {
            btnUndo.SetActive(false);
        }
        else
        {
            btnUndo.SetActive(true);

            if (currentLeveldata.packIndex == 0 && currentLeveldata.levelIndex == 3)
            {
                if (!TutorialHandler.Instance.ShowedUndo2Tutorial)
                {
                    TutorialHandler.Instance.StartUndo2Tutorial();
                }
            }
        }
    }

    /// <summary>
    /// Scales the board to the screen. heightRatio compares the room between the top bar and the
    /// deck with half the card area's height, widthRatio compares half the screen width with half
    /// the card area's width, and the smaller one wins. Example without a banner: height extent 20,
    /// top bar at y -2 and a deck 4 tall leave 10 - 2 - 2 = 6. Half the card height is 5, giving
    /// 1.2; half width 5 over half card width 5 gives 1.0. The ratio is then 1.0 + 0.5 = 1.5, times
    /// 0.55 = 0.825.
    /// </summary>
    void CalcScreenRatio()
    {
        float bannerHeight = AdManager.GetBannerHeightInPixel();

        float posOffsetY = PriveLio.Common.BMTool.ConvertPixelToWorldLength(cam, bannerHeight);

        var deckBound = DeckHandler.Instance.GetDeckBound();
        var cardBound = CardHandler.Instance.GetCardBound();

        tk2dCamera tk2dCam = cam.GetComponent<tk2dCamera>();

        // A camera that inherits its config takes its screen extents from the inherited one.
        if (tk2dCam.InheritConfig != null)
        {
            tk2dCam = tk2dCam.InheritConfig;
        }

        Rect screenExtSize = tk2dCam.ScreenExtents;

        float camScreenHeightSize = screenExtSize.height * 0.5f;
        float camScreenWidthSize = screenExtSize.width * 0.5f;

        float topHeightSize = 0f;

        // With a banner, its height in world units also comes off the room above the deck.
        if(BannerAnchor.BannerActive)
        {
            topHeightSize = camScreenHeightSize - posOffsetY - Mathf.Abs(topHeight.localPosition.y) - (deckBound.size.y * 0.5f);
        }
        else
        {
            topHeightSize = camScreenHeightSize - Mathf.Abs(topHeight.localPosition.y) - (deckBound.size.y * 0.5f);
        }

        float cardHalfHeightSize = cardBound.size.y * 0.5f;
        float cardHalfWidthSize = cardBound.size.x * 0.5f;

        float heightRatio = topHeightSize / cardHalfHeightSize;
        float widthRatio = camScreenWidthSize / cardHalfWidthSize;

        float ratio = (heightRatio > widthRatio) ? widthRatio : heightRatio;

        if (BannerAnchor.BannerActive)
        {
            ratio += 1f;
        }
        else
        {
            ratio += 0.5f;
        }

        ratio *= 0.55f;

        // Cards get 97 % of the ratio, capped at 0.97; the deck, the hint and the tutorial hint
        // get the ratio capped at 1. A ratio of 0.825 gives cards about 0.800 and the deck 0.825;
        // a ratio of 1.2 gives cards 0.97 and the deck 1.
        float dratio = ratio * 0.97f;

        if (dratio > 1) dratio = 0.97f;

        CardHandler.Instance.transform.localScale = Vector3.one * dratio;

        dratio = ratio;

        if (dratio > 1) dratio = 1f;

        DeckHandler.Instance.transform.localScale = Vector3.one * dratio;
        cardHintHandler.transform.localScale = Vector3.one * dratio;

        TutorialHandler.Instance.SetHintScale( Vector3.one * dratio );

        // With a banner, the deck moves up by the banner height.
        if (BannerAnchor.BannerActive)
        {
            DeckHandler.Instance.transform.localPosition = 
                new Vector3(
                    DeckHandler.Instance.transform.localPosition.x,
                    DeckHandler.Instance.transform.localPosition.y + posOffsetY,
                    DeckHandler.Instance.transform.localPosition.z
                );
        }

        // Bounds are read again because the scaling and the deck move changed them.
        deckBound = DeckHandler.Instance.GetDeckBound();
        cardBound = CardHandler.Instance.GetCardBound();

        float deckPosY = deckBound.max.y;

        float spaceAbove = (Mathf.Abs(topHeight.position.y)) - cardBound.max.y;
        float spaceBelow = cardBound.min.y - deckPosY;

        // The card area moves by half the difference between the space above it and the space below
        // it (up when more is above, down when more is below), which centres it between the top bar
        // and the deck.
        float cardCenterPosY = spaceAbove - spaceBelow;

        // Example: 3 units above and 1 below move the area up by 1, leaving 2 on each side.
        cardCenterPosY *= 0.5f;

        cardCenterPosY = CardHandler.Instance.transform.position.y + cardCenterPosY;

        // x is set to the negated bound centre x.
        CardHandler.Instance.transform.position = new Vector3(-cardBound.center.x, cardCenterPosY, 0f);
    }

    /// <summary>
    /// Rules in order: a gift is never collected here, an inked card needs a joker on the deck, a
    /// ball or bat asks CardHandler, and any other card asks DeckHandler.
    /// </summary>
    bool CanCollectCard(Card _card)
    {
        if (_card.CardAbility == (int)Card.CARD_ABILITY.GIFT)
        {
            return false;
        }

        if (_card.IsInkedCard() && !DeckHandler.Instance.CurrentDeck.IsJoker)
        {
            return false;
        }

        if (_card.CardAbility == (int)Card.CARD_ABILITY.BALL || _card.CardAbility == (int)Card.CARD_ABILITY.BAT)
        {
            return CardHandler.Instance.CanCollectCard(_card);
        }
        else
        {
            return DeckHandler.Instance.CanCollectCard(_card);
        }
    }

    /// <summary>
    /// Handles gifts and the hammer. Ball and bat cards are skipped, and the same lock, animation
    /// and visibility checks as a normal tap apply.
    /// </summary>
    void OnCardMouseDownEventForItem(Card _card)
    {
        if (_card.CardAbility == (int)Card.CARD_ABILITY.BAT || _card.CardAbility == (int)Card.CARD_ABILITY.BALL)
        {
            return;
        }

        if(isLock)
        {
            return;
        }
        
        if (DeckHandler.Instance.IsPlayingAnimation)
        {
            return;
        }

        if (CardHandler.Instance.VisibleCardList.Contains(_card) == false)
        {
            return;
        }

        if (_card.IsVisible == false)
        {
            return;
        }

        // 망치
        if (UsingItem == ITEM.HAMMER)
        {
            // Marks the hammer as used at least once.
            PlayerPrefs.SetInt("used_hammer_item", 1);
            PlayerPrefs.Save();

            Scene.Lock();

            if (TutorialHandler.Instance.IsTutorial)
            {
                TutorialHandler.Instance.NextTutorialItem();
            }

            ItemHammer item = BMPool.GetItem<ItemHammer>("ItemHammer");
            // Only when the hammer effect finishes is the hammer charged, the mode cleared and the
            // card scored as one combo step.
            item.Play(_card.myTransform.position, () =>
            {
                PriveLio.Wallet.Use("hammer", 1, "use");
                PriveLio.Wallet.Save();

                UpdateItems();

                Scene.Unlock();

                itemCurtain.SetActive(false);

                CardHandler.Instance.UseHammerItem(false);

                btnItems[0].UseItem(false);

                comboHandler.IncreaseCombo();

                comboHandler.AnimationFantaComboReward(_card.transform.position, () =>
                {
                    UpdateCoin(textCoin);
                });

                comboHandler.AnimationCardCombo(_card.transform.position, () =>
                {
                    UpdateCoin(textCoin);
                });

                scoreHandler.UpdateScore(_card.CardAbility, comboHandler.ContinueusCombo);

                CardHandler.Instance.UpdateUseHammerItem(_card);

                cardHintHandler.UpdateHint();

                // Breaking the last card clears the level.
                if (CardHandler.Instance.GetCardCount() <= 0)
                {
                    btnEndGame.Show(false);
                    btn5MoreCards.Show(false);
                    btn5MoreCardsVideo.Show(false);

                    SetUndo(UNDOTYPE.NONE);

                    ShowResultPopup(true);
                }

                SetUndo(UNDOTYPE.NONE);

                UsingItem = ITEM.NONE;
            });
        }
        else if (_card.CardAbility == (int)Card.CARD_ABILITY.GIFT)
        {
            // Gift: both locks hold until the opening animation ends. The first callback scores
            // the gift and then each card in the list it passes, one combo step each, so a gift
            // with 3 cards adds 4 steps. The second callback refreshes the board.
            Lock();

            DeckHandler.Instance.Lock();

            _card.UpdateCard();

            if (TutorialHandler.Instance.IsTutorial)
            {
                TutorialHandler.Instance.NextTutorialForClick();
            }

            _card.Animation((sp) =>
            {
                comboHandler.IncreaseCombo();

                comboHandler.AnimationFantaComboReward(_card.transform.position, () =>
                {
                    UpdateCoin(textCoin);
                });

                comboHandler.AnimationCardCombo(_card.transform.position, () =>
                {
                    UpdateCoin(textCoin);
                });
                
                scoreHandler.UpdateScore(_card.CardAbility, comboHandler.ContinueusCombo);

                // The first callback's argument must be a List<Card>.
                var cards = sp as List<Card>;

                for(int i = 0; i < cards.Count; i++)
                {
                    comboHandler.IncreaseCombo();

                    comboHandler.AnimationFantaComboReward(cards[i].transform.position, () =>
                    {
                        UpdateCoin(textCoin);
                    });

                    comboHandler.AnimationCardCombo(cards[i].transform.position, () =>
                    {
                        UpdateCoin(textCoin);
                    });
                    
                    scoreHandler.UpdateScore(cards[i].CardAbility, comboHandler.ContinueusCombo);
                }
            }, (cp) =>
            {
                cardHintHandler.UpdateHint();

                // If the gift emptied the board, the level is cleared and the locks stay set.
                if (CardHandler.Instance.GetCardCount() <= 0)
                {
                    btnEndGame.Show(false);
                    btn5MoreCards.Show(false);
                    btn5MoreCardsVideo.Show(false);

                    SetUndo(UNDOTYPE.NONE);

                    ShowResultPopup(true);
                    // The result's locks stay on through the clear.
                    return;
                }

                SetUndo(UNDOTYPE.NONE);

                Unlock();

                DeckHandler.Instance.Unlock();

                for(int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
                {
                    CardHandler.Instance.VisibleCardList[i].UpdateVisibleCard(true);
                }
            });
        }
    }

    /// <summary>
    /// Normal tap, after the lock, animation and visibility checks: a collectible card scores and
    /// flies to the deck, an uninked gift opens through the item path, and anything else shakes.
    /// </summary>
    void OnCardMouseDownEvent(Card _card)
    {
        if(isLock)
        {
            return;
        }
        
        if (DeckHandler.Instance.IsPlayingAnimation)
        {
            return;
        }

        if (CardHandler.Instance.VisibleCardList.Contains(_card) == false)
        {
            return;
        }

        if (_card.IsVisible == false)
        {
            return;
        }

        // 잠금카드는 무시함
        if (CanCollectCard(_card))
        {
            if (TutorialHandler.Instance.IsTutorial)
            {
                TutorialHandler.Instance.NextTutorialForClick();
            }

            // Only a BASE card can be undone; other abilities hide the undo button.
            if (_card.CardAbility == (int)Card.CARD_ABILITY.BASE)
            {
                SetUndo(UNDOTYPE.CARD);
            }
            else
            {
                SetUndo(UNDOTYPE.NONE);
            }

            // Tapping the last card locks input at once, so nothing else is tapped before the
            // clear flow.
            if (CardHandler.Instance.GetCardCount() <= 1)
            {
                Lock();

                btnEndGame.Show(false);
                btn5MoreCards.Show(false);
                btn5MoreCardsVideo.Show(false);

                SetUndo(UNDOTYPE.NONE);
            }

            comboHandler.IncreaseCombo();

            comboHandler.AnimationFantaComboReward(_card.transform.position, () =>
            {
                UpdateCoin(textCoin);
            });

            comboHandler.AnimationCardCombo(_card.transform.position, () =>
            {
                UpdateCoin(textCoin);
            });

            scoreHandler.UpdateScore(_card.CardAbility, comboHandler.ContinueusCombo);

            // 카드 이동 애니메이션 시작
            Vector3 _pos = DeckHandler.Instance.CurrentDeck.myTransform.position;
            // Scale factor to the deck's size: a deck world scale of 1.0 and a card world scale of
            // 0.8 give 1.25.
            float ratio = DeckHandler.Instance.CurrentDeck.myTransform.lossyScale.x / _card.myTransform.lossyScale.x;
            Vector3 _scale = Vector3.one * ratio;
            // These values are read before UpdateCard runs and are handed to the move callback, so
            // it works with the card as it was when tapped.
            bool isRemove = _card.ability.IsRemoveCard();
            int _cardAbility = _card.CardAbility;

            // A card with a linkCard skips the deck update here and in OnCardMoveCallback.
            if(_card.linkCard == null)
            {
                DeckHandler.Instance.UpdateDeckInfo(_card);
            }

            CardHandler.Instance.UpdateCard(_card, isRemove);

            cardHintHandler.RemoveHint();

            // deck에 이동할 카드 리스트에 추가
            if (_card.ability.IsRemoveCard())
            {
                // While a card flies it sits in moveToDeckList and the deck stays locked.
                // OnCardMoveCallback removes it and unlocks once the list is empty, and undo can
                // pull it back before then.
                DeckHandler.Instance.moveToDeckList.Add(_card);

                DeckHandler.Instance.Lock();
            }

            _card.Animation(_pos, _scale, null, () =>
            {
                OnCardMoveCallback(_card, isRemove, _cardAbility);
            });
        }
        else if (_card.CardAbility == (int)Card.CARD_ABILITY.GIFT && !_card.IsInkedCard())
        {
            OnCardMouseDownEventForItem(_card);
        }
        else
        {
            _card.AnimationShake();
        }
    }

    void OnDeckBeginMouseDownEvent()
    {
        // 튜토리얼 카드 덱 누르는거 감지해서 해제
        if (TutorialHandler.Instance.IsTutorial)
        {
            TutorialHandler.Instance.NextTutorialForClick();
        }

        comboHandler.DecreaseCombo();

        if (DeckHandler.Instance.CurrentDeck.Type != Deck.DECKTYPE.JOKER)
        {
            // When the deck is not a joker, cards matching its number shake. If any did, the
            // miss-card quest counts it, and on the first three levels of pack 0 before a clear,
            // the first undo tutorial starts.
            bool shookPlayableCard = CardHandler.Instance.AnimationShake(DeckHandler.Instance.CurrentDeck.CardNumber);

            if (shookPlayableCard)
            {
                Singleton<SPT.QuestManager>.Instance.UpdateMissCardQuest();

                GooglePlayPopupHandler.ReportMissCardQuest();

                if (currentLeveldata.packIndex == 0 && currentLeveldata.levelIndex <= 2 && !currentLeveldata.record.isClear)
                {
                    TutorialHandler.Instance.StartUndo1Tutorial();
                }
            }
        }
        
        cardHintHandler.RemoveHint();
    }

    /// <summary>
    /// After a draw, an empty deck shows the end and more-card buttons; otherwise
    /// CardHandler.UpdateCardPerTurn runs. Either way the draw becomes undoable.
    /// </summary>
    void OnDeckEndMouseDownEvent()
    {
        if (DeckHandler.Instance.GetCardCount() <= 0)
        {
            StartCoroutine(CoShowButtons());
        }
        else
        {
            CardHandler.Instance.UpdateCardPerTurn();
        }

        SetUndo(UNDOTYPE.DECK);

        cardHintHandler.UpdateHint();
    }

    /// <summary>
    /// Intro: both locks are set and the board deals. Once at most 80 % of the cards are still
    /// animating, the deck deals and must finish. Example: 10 cards give a threshold of 8, and 9
    /// cards give (int)7.2 = 7.
    /// </summary>
    IEnumerator CoShowCards(ITEM[] usedItems)
    {
        Lock();

        DeckHandler.Instance.Lock();

        TutorialHandler.Instance.StartTutorial(currentLeveldata);

        if (!PlayerPrefs.HasKey("TUTORIAL_joker"))
        {
            if (currentLeveldata.packIndex >= 1)
            {
                if (currentLeveldata.packIndex == 1 && currentLeveldata.levelIndex >= 4)
                {
                    TutorialHandler.Instance.StartTutorial("joker");
                }
                else if (currentLeveldata.packIndex > 1)
                {
                    TutorialHandler.Instance.StartTutorial("joker");
                }
            }
        }

        CardHandler.Instance.AnimationStartProduction();

        bool isDone = CardHandler.Instance.AnimationCount <= (int)( CardHandler.Instance.GetCardCount() * 0.8f );

        while(!isDone)
        {
            isDone = CardHandler.Instance.AnimationCount <= (int)( CardHandler.Instance.GetCardCount() * 0.8f );
            
            yield return new WaitForSeconds(0.1f);
        }

        DeckHandler.Instance.AnimationStartProduction();

        isDone = DeckHandler.Instance.AnimationCount <= 0;

        while(!isDone)
        {
            isDone = DeckHandler.Instance.AnimationCount <= 0;
            
            yield return new WaitForSeconds(0.1f);
        }

        // Outside a tutorial, input opens here; a tutorial leaves it locked for its own steps.
        if(!TutorialHandler.Instance.IsTutorial)
        {
            DeckHandler.Instance.Unlock();

            Unlock();
        }

        // 아이템 보유 체크
        Queue<ITEM> items = new Queue<ITEM>();

        // usedItems needs two entries: slot 0 counts only if it is HIGHLIGHT and slot 1 only if it
        // is BOMB, and the highlight plays first.
        if (usedItems[0] == ITEM.HIGHLIGHT)
        {
            items.Enqueue(usedItems[0]);
        }

        if (usedItems[1] == ITEM.BOMB)
        {
            items.Enqueue(usedItems[1]);
        }

        if (items.Count > 0)
        {
            yield return StartCoroutine(CoUsedItem(items));
        }

        for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
        {
            CardHandler.Instance.VisibleCardList[i].UpdateVisibleCard(true);
        }

        TutorialHandler.Instance.NextTutorial();
    }

    /// <summary>
    /// The video option shows only when an ad is ready, fewer than five videos were watched today
    /// and the wallet holds under 4000 coins.
    /// </summary>
    IEnumerator CoShowButtons()
    {
        btn5MoreCards.Show(true);

        if (PriveLio.Context.AdManager.IsPossibleToShowVideo() && IsPossible5MoreCardsVideoItem() && PriveLio.Wallet.GetItemCount("coin") < 4000)
        {
            btn5MoreCardsVideo.Show(true);
        }

        btnEndGame.Show(true);

        yield return null;
    }

    /// <summary>
    /// Ends a card's flight. It updates the deck and the board, drops the card from moveToDeckList
    /// and reopens input, then locks again for the clear flow if no cards remain. Visible cards are
    /// refreshed last.
    /// </summary>
    private void OnCardMoveCallback(Card _card, bool _isRemove, int _cardAbility)
    {
        if(_card.linkCard == null)
        {
            // deck 정보를 갱신
            DeckHandler.Instance.UpdateDeck(_card, _isRemove);
        }

        // 카드 정보를 갱신
        CardHandler.Instance.UpdateRemove(_card, _isRemove);

        // 힌트 갱신
        cardHintHandler.UpdateHint();

        DeckHandler.Instance.moveToDeckList.Remove(_card);

        if(DeckHandler.Instance.moveToDeckList.Count > 0)
        {
            DeckHandler.Instance.Lock();
        }
        else
        {
            DeckHandler.Instance.Unlock();
        }

        Unlock();

        if (CardHandler.Instance.GetCardCount() <= 0)
        {
            Lock();
        
            cardHintHandler.UpdateHint();

            btnEndGame.Show(false);
            btn5MoreCards.Show(false);
            btn5MoreCardsVideo.Show(false);

            SetUndo(UNDOTYPE.NONE);

            ShowResultPopup(true);
        }

        for(int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
        {
            CardHandler.Instance.VisibleCardList[i].UpdateVisibleCard(true);
        }
    }

    /// <summary>
    /// A clear records the fail streak and then resets it: three or more fails in a row before this
    /// clear set didContinueusChance. A fail adds one to the fail streak and zeroes the success
    /// streak.
    /// </summary>
    void ShowResultPopup(bool _isClear)
    {
        Scene.Lock();

        Lock();

        if (TutorialHandler.Instance.IsTutorial)
        {
            TutorialHandler.Instance.CloseTutorial();
        }

        if (_isClear)
        {
            if (Director.continueusFailCount >= 3)
            {
                Director.didContinueusChance = true;
            }

            if(Director.isContinueusPlay)
            {
                Director.didContinueusPlayChance = true;
            }

            Director.continueusFailCount = 0;
            Director.continueusSuccessCount++;

            Director.didWelcomebackChance = true;

            FirstOfferPopupHandler.LevelClearCount++;
        }
        else
        {
            Director.continueusFailCount++;
            Director.continueusSuccessCount = 0;
        }

        StartCoroutine(CoClearProcess(_isClear));
    }

    /// <summary>
    /// Waits for the remaining deck cards' reward animation and for the score animation, then tears
    /// down the board and deck before any popup opens.
    /// </summary>
    IEnumerator CoClearProcess(bool _isClear)
    {
        cardHintHandler.Init();

        DeckHandler.Instance.AnimationRewardCoin(
            scoreHandler.UpdateClearDeckScore
        );

        bool isDone = DeckHandler.Instance.AnimationCount <= 0;

        while (!isDone)
        {
            isDone = DeckHandler.Instance.AnimationCount <= 0;
            
            yield return new WaitForSeconds(0.1f);
        }

        while (scoreHandler.IsAnimationing)
        {
            yield return new WaitForSeconds(0.1f);
        }

        CardHandler.Instance.LeaveGame();
        DeckHandler.Instance.LeaveGame();

        if (_isClear)
        {
            int starCount = scoreHandler.StarCount;

            EndStageEvent(true, starCount);

            // The reference is pack and level (1-based, two digits), then the deck count, then
            // morecardUseCount: pack 0, level 4, 7 cards and one purchase give "01_05_7_2".
            string reference = string.Format( "{0:D2}_{1:D2}_{2}_{3}",
                currentLeveldata.packIndex + 1,
                currentLeveldata.levelIndex + 1,
                DeckHandler.Instance.GetCardCount(),
                morecardUseCount
            );

            DWATTHelper.logEvent("CLEAR_DECK_INFO", reference);

            LevelClearEffect levelClear = BMPool.GetItem<LevelClearEffect>("LevelClear");
            // ClearReward pays the coins at this point, so the gainCoins sent to ResultPopup
            // includes them.
            levelClear.SetCoin(ClearReward());
            levelClear.Play(coinImgTrans.position, () =>
            {
                Scene.Unlock();

                UpdateCoin(textCoin);

                Scene.QueuePopup("ResultPopup", new object[] {
                        currentLeveldata,
                        _isClear,
                        scoreHandler.StarCount,
                        gainCoins
                    },
                    OnResultPopupCallback
                );
            });
        }
        else
        {
            EndStageEvent(false);

            Scene.Unlock();

            Scene.QueuePopup("ResultPopup", new object[] {
                        currentLeveldata,
                        _isClear,
                        scoreHandler.StarCount,
                        gainCoins
                    },
                OnResultPopupCallback
            );
        }
    }

    /// <summary>
    /// isLock is held while settings and the quit confirmation are open, and every exit path
    /// unlocks. Only "package" and "main" end the stage as failed and change scene.
    /// </summary>
    void ShowSettingPopup()
    {
        Lock();
        
        Scene.QueuePopup("SettingPopup", SettingPopupHandler.STATE.PLAY, (parms) =>
        {
            if(parms != null)
            {
                string quitState = parms as string;

                if(!string.IsNullOrEmpty(quitState))
                {
                    // 게임 종료하시겠습니까?
                    Scene.ShowPopup("PlayQuitPopup", quitState, (quitParms) =>
                    {
                        quitState = quitParms as string;
                        
                        if(!string.IsNullOrEmpty(quitState))
                        {
                            // DWATT
                            if (quitState.Equals("package"))
                            {
                                EndStageEvent(false);

                                Unlock();

                                Scene.ChangeTo("PackageScene", PackageSceneHandler.STATE.NONE);
                            }
                            else if (quitState.Equals("main"))
                            {
                                EndStageEvent(false);

                                Unlock();

                                Scene.ChangeTo("MainScene", null);
                            }
                            else
                            {
                                Unlock();
                            }
                        }
                        else
                        {
                            Unlock();
                        }
                    });
                }
                else
                {
                    Unlock();
                }
            }
            else
            {
                Unlock();
            }
        });
    }

    void OnResultPopupCallback(object param)
    {
        string command = param as string;

        // A null or empty command is asserted and ignored.
        if (string.IsNullOrEmpty(command))
        {
            PriveLio.Diagnostics.Debugger.Assert(false, "OnResultPopupCallback param is null");
            return;
        }

        int pi = currentLeveldata.packIndex;
        int li = currentLeveldata.levelIndex + 1;

        if (li >= DataContainer<Data.Root>.Data.packs[pi].levels.Length)
        {
            ++pi;

            if (pi >= DataContainer<Data.Root>.Data.packs.Length)
            {
                --pi;
                --li;
            }
            else
            {
                li = 0;
            }
        }

        if (command.Equals("main"))
        {
            Scene.ChangeTo("MainScene", null);
        }
        else if (command.Equals("packageclear"))
        {
            Scene.ShowPopup("PackageClearPopup", currentLeveldata, (packageParms) =>
            {
                UpdateCoin(textCoin);

                Scene.ChangeTo("PackageScene", PackageSceneHandler.STATE.PACKCLEAR);
            });
        }
        else if (command.Equals("next"))
        {
            // A level whose clear animation has not played yet opens the package scene in the
            // LEVELCLEAR state.
            if (!currentLeveldata.record.isClearAnimation)
            {
                Scene.ChangeTo("PackageScene", PackageSceneHandler.STATE.LEVELCLEAR);
            }
            else
            {
                Scene.ChangeTo("PackageScene", PackageSceneHandler.STATE.NONE);
            }
        }
        else if (command.Equals("replay"))
        {
            // Replay repeats the OnEnterScene setup in the same order but does not subscribe the
            // events again. CoClearProcess already ended the stage event, so Init logs a new
            // start. Declining goes to the package scene.
            Scene.ShowPopup("ReadyPopup", currentLeveldata, (parms) =>
            {
                if (parms != null)
                {
                    Init(currentLeveldata);

                    CardHandler.Instance.EnterGame(currentLeveldata);
                    DeckHandler.Instance.EnterGame(currentLeveldata, CardHandler.Instance.VisibleCardList);
                    
                    scoreHandler.Init(
                        currentLeveldata.star1Score,
                        currentLeveldata.star2Score,
                        currentLeveldata.star3Score
                    );
                    
                    CalcScreenRatio();
                    
                    SetItem();

                    StartCoroutine(CoShowCards((ITEM[])parms));
                }
                else
                {
                    Scene.ChangeTo("PackageScene", PackageSceneHandler.STATE.NONE);
                }
            });
        }
        else if (command.Equals("packagescene"))
        {
            Scene.ChangeTo("PackageScene", PackageSceneHandler.STATE.NONE);
        }
    }

    /// <summary>
    /// Three quarters of levelCost, truncated: 150 gives 112.
    /// </summary>
    int ClearReward()
    {
        int _coin = (int)(currentLeveldata.levelCost * 0.75f);

        GetCoinInPlay(_coin, "clearreward");

        return _coin;
    }

    /// <summary>
    /// Shows the same price formulas that the purchase and undo handlers charge.
    /// </summary>
    void UpdateCost()
    {
        int _cost = 2 * currentLeveldata.levelCost + (morecardUseCount - 1) * 100;

        btn5MoreCardCost.text = string.Format("{0}", _cost);

        _cost = 200 + (undoUseCount - 1) * 100;

        btnUndoCost.text = string.Format("{0}", _cost);
    }

    /// <summary>
    /// Daily cap of five ad rewards, with the date key holding today's date at midnight. The first
    /// call stores it with a zero count, a later day resets the count, and on the same day the
    /// check refuses once the count reaches 5.
    /// </summary>
    bool IsPossible5MoreCardsVideoItem()
    {
        bool isPossible = true;

        string count_key = "5MORECARD_REWARD_COUNT";
        string date_key = "5MORECARD_REWARD_DATE";

        string savedDate = PlayerPrefs.GetString(date_key, string.Empty);

        if (string.IsNullOrEmpty(savedDate))
        {
            PlayerPrefs.SetInt(count_key, 0);
            PlayerPrefs.SetString(date_key, System.DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));

            PlayerPrefs.Save();
        }
        else
        {
            System.TimeSpan timeDiff = System.DateTime.Parse(System.DateTime.Now.ToString("yyyy/MM/dd 00:00:00")) - System.DateTime.Parse(savedDate);

            if (timeDiff.Days > 0)
            {
                PlayerPrefs.SetInt(count_key, 0);
                PlayerPrefs.SetString(date_key, System.DateTime.Now.ToString("yyyy/MM/dd 00:00:00"));

                PlayerPrefs.Save();
            }
            else if (timeDiff.Days <= 0)
            {
                int _count = PlayerPrefs.GetInt(count_key, 0);

                if (_count >= 5)
                {
                    isPossible = false;
                }
            }
        }

        return isPossible;
    }

    /// <summary>
    /// Called after a successful video reward; IsPossible5MoreCardsVideoItem resets the count on a
    /// new day.
    /// </summary>
    void IncreaseVideoShowCount()
    {
        string count_key = "5MORECARD_REWARD_COUNT";
        int _count = PlayerPrefs.GetInt(count_key, 0);
        _count++;
        PlayerPrefs.SetInt(count_key, _count);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Logs once per entry or replay. The reference is the 1-based pack and level, so packIndex 2
    /// with levelIndex 11 gives "03_12".
    /// </summary>
    void StartStageEvent(Data.Level level)
    {
        if (stageLog)
        {
            return;
        }

        stageLog = true;
        
        string stageReference = string.Empty;

        stageReference = string.Format("{0:D2}_{1:D2}", level.packIndex + 1, level.levelIndex + 1);
        DWATTHelper.startStageEvent(stageReference);
    }

    /// <summary>
    /// Does nothing without a matching start, so a quit and a result cannot both end the same
    /// stage. Failures omit starCount and pass -1.
    /// </summary>
    void EndStageEvent(bool state, int starCount = -1)
    {
        if (!stageLog)
        {
            return;
        }

        stageLog = false;

        DWATTHelper.endStageEvent(state, starCount);
    }

    /// <summary>
    /// The badge shows while QuestManager reports a CanGetQuestCount above zero.
    /// </summary>
    void UpdateQuestBadge()
    {
        if (Singleton<SPT.QuestManager>.Instance.CanGetQuestCount > 0)
        {
            questBadge.SetActive(true);
        }
        else
        {
            questBadge.SetActive(false);
        }
    }
}
