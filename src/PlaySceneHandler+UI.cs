/*
 * Handles the play screen's buttons and its entry and exit. OnEnterScene unpacks the level and the
 * items chosen before play, runs Init, hooks the card and deck tap events, lets CardHandler and
 * DeckHandler build the layout, scales it, and starts the CoShowCards intro. OnLeaveScene unhooks
 * the same four events and tears the handlers down. The click handlers share the static isLock
 * flag and the UsingItem mode with the tap logic in the other half of the class. They spend coins
 * or items through PriveLio.Wallet and save at once, and they wrap their animations in Scene.Lock
 * and Scene.Unlock so further input waits until the animation ends.
 */
using UnityEngine;
using TMPro;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

using PriveLio.Common;
using PriveLio.Data;

public partial class PlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    [SerializeField]
    Camera cam = null;

    [SerializeField]
    GameObject curtain = null;

    [SerializeField]
    ScoreHandler scoreHandler = null;

    [SerializeField]
    ComboHandler comboHandler = null;

    [SerializeField]
    CardHintHandler cardHintHandler = null;

    [SerializeField]
    Transform topHeight = null;

    [SerializeField]
    TextMeshPro title = null;

    [SerializeField]
    ButtonShowupAnimation btnEndGame = null;

    [SerializeField]
    GameObject btnUndo = null;

    [SerializeField]
    ButtonShowupAnimation btn5MoreCards = null;

    [SerializeField]
    ButtonShowupAnimation btn5MoreCardsVideo = null;

    [SerializeField]
    Transform bannerAnchor = null;

    [SerializeField]
    PlaySceneItem[] btnItems = null;

    [SerializeField]
    TextMeshPro btnUndoCost = null;

    [SerializeField]
    TextMeshPro btn5MoreCardCost = null;

    [SerializeField]
    TextMeshPro textCoin = null;

    [SerializeField]
    Transform coinImgTrans = null;

    [SerializeField]
    TextMeshPro textJokerCount = null;

    [SerializeField]
    GameObject btnJoker = null;

    [SerializeField]
    GameObject itemCurtain = null;

    [SerializeField]
    GameObject questBadge = null;

    const int COMBO_COUNT = 5;

    public void DoDataExchange()
    {
    }

    /// <summary>
    /// Level being played, set on entry and read by the cost formulas, the tutorial checks and the
    /// result flow.
    /// </summary>
    Data.Level currentLeveldata = null;

    public void OnEnterScene(object param)
    {
        // param must be an object array: index 0 holds the Data.Level and index 1 the ITEM array
        // chosen before play.
        object[] sceneArgs = param as object[];

        // Cleared before Init so that StartStageEvent inside it logs a fresh stage start on each
        // entry.
        stageLog = false;

        currentLeveldata = sceneArgs[0] as Data.Level;
        Init(currentLeveldata);

        // Each subscription here is removed in OnLeaveScene; without that, re-entering the scene
        // would attach the handlers twice and every tap would run twice.
        Card.OnMouseDownEvent += OnCardMouseDownEvent;
        Card.OnMouseDownEventForItem += OnCardMouseDownEventForItem;
        DeckHandler.Instance.OnBeginMouseDownEvent += OnDeckBeginMouseDownEvent;
        DeckHandler.Instance.OnEndMouseDownEvent += OnDeckEndMouseDownEvent;

        // Cards enter before the deck because the deck is given the visible card list that
        // CardHandler builds.
        CardHandler.Instance.EnterGame(currentLeveldata);
        DeckHandler.Instance.EnterGame(currentLeveldata, CardHandler.Instance.VisibleCardList);

        scoreHandler.Init(
            currentLeveldata.star1Score,
            currentLeveldata.star2Score,
            currentLeveldata.star3Score
        );

        // Runs after both handlers have entered because it measures their bounds.
        CalcScreenRatio();

        SetItem();

        StartCoroutine(CoShowCards((PlaySceneHandler.ITEM[])sceneArgs[1]));

        CustomStretcher.Instance.ChangeBG("play");
    }

    public void OnLeaveScene()
    {
        r = null;

        Card.OnMouseDownEvent -= OnCardMouseDownEvent;
        Card.OnMouseDownEventForItem -= OnCardMouseDownEventForItem;
        DeckHandler.Instance.OnBeginMouseDownEvent -= OnDeckBeginMouseDownEvent;
        DeckHandler.Instance.OnEndMouseDownEvent -= OnDeckEndMouseDownEvent;

        CardHandler.Instance.LeaveGame();
        DeckHandler.Instance.LeaveGame();

        TutorialHandler.Instance.CloseTutorial();
    }

    void OnClickQuest()
    {
        // Quest, store and settings share these guards: the click is ignored while isLock is set
        // or the tutorial blocks buttons.
        if(isLock)
        {
            return;
        }

        if(TutorialHandler.Instance.IsBlockButton)
        {
            return;
        }
        
        BMSoundHelper.Play("btn_click");

        // The coin text and quest badge are refreshed once the popup closes.
        Scene.ShowPopup("QuestPopup", null, (parms) =>
        {
            UpdateCoin(textCoin);
            UpdateQuestBadge();
        });
    }

    void OnClickStore()
    {
        if(isLock)
        {
            return;
        }

        if(TutorialHandler.Instance.IsBlockButton)
        {
            return;
        }
        
        BMSoundHelper.Play("btn_click");

        Scene.ShowPopup("StorePopup", null, (parms) =>
        {
            UpdateCoin(textCoin);
        });
    }

    void OnClickEndGame()
    {
        BMSoundHelper.Play("btn_click");

        // Ending by hand is passed to ShowResultPopup as a failed stage.
        ShowResultPopup(false);
    }

    void OnClick5MoreCards()
    {
        BMSoundHelper.Play("btn_click");

        // Price grows by 100 with each earlier use: with levelCost 150 the first purchase costs
        // 300, the second 400 and the third 500. UpdateCost displays the same formula.
        int _cost = 2 * currentLeveldata.levelCost + (morecardUseCount - 1) * 100;

        // 코인이 없으면 상점 팝업
        if (PriveLio.Wallet.GetItemCount("coin") < _cost)
        {
            Scene.ShowPopup("StorePopup", "nocoin", (parms) =>
            {
                UpdateCoin(textCoin);
            });

            return;
        }
        // The scene lock is released only in the animation callback, after the new cards have
        // appeared.
        Scene.Lock();

        DeckHandler.Instance.AddCard(5);

        DeckHandler.Instance.AnimationAppearCards(() =>
        {
            Scene.Unlock();

            cardHintHandler.UpdateHint();
        });

        // New cards clear any pending undo, which hides the undo button.
        SetUndo(UNDOTYPE.NONE);

        btnEndGame.Show(false);
        btn5MoreCards.Show(false);
        btn5MoreCardsVideo.Show(false);

        // Coins are taken after the cards are queued; the balance was already checked against the
        // price above.
        PriveLio.Wallet.Use("coin", _cost, "morecard");
        PriveLio.Wallet.Save();

        // Raises the deck's card chance: the first use adds 30 points, later uses multiply by 1.2,
        // and the result is rounded and capped at 100. A chance of 50 gives 80 on first use, 70
        // gives 84 on a later use, and 90 on first use gives 120, clamped to 100.
        float percent = DeckHandler.Instance.CarddeckChancePercent + 30f;

        if (morecardUseCount > 1) percent = DeckHandler.Instance.CarddeckChancePercent * 1.2f;

        int roundPercent = (int)Mathf.Round(percent);

        if (roundPercent > 100) roundPercent = 100;

        DeckHandler.Instance.ChangeCardChance(roundPercent);

        morecardUseCount++;

        UpdateCost();
        UpdateCoin(textCoin);
    }

    void OnClick5MoreCardsVideo()
    {
        BMSoundHelper.Play("btn_click");

        Scene.Lock();

        // The scene stays locked until the ad result arrives. On success it unlocks once the new
        // cards have appeared; on failure it unlocks right after the error popup opens.
        PriveLio.Context.AdManager.ShowVideo("rewardad", (bool _isSuccess) =>
        {
            if (_isSuccess)
            {
                DeckHandler.Instance.AddCard(5);

                DeckHandler.Instance.AnimationAppearCards(() =>
                {
                    Scene.Unlock();

                    cardHintHandler.UpdateHint();
                });

                SetUndo(UNDOTYPE.NONE);

                btnEndGame.Show(false);
                btn5MoreCards.Show(false);
                btn5MoreCardsVideo.Show(false);

                // Same chance rule as the coin purchase.
                float percent = DeckHandler.Instance.CarddeckChancePercent + 30f;

                if (morecardUseCount > 1) percent = DeckHandler.Instance.CarddeckChancePercent * 1.2f;

                int roundPercent = (int)Mathf.Round(percent);

                if (roundPercent > 100) roundPercent = 100;

                DeckHandler.Instance.ChangeCardChance(roundPercent);

                // Counts toward the daily cap checked by IsPossible5MoreCardsVideoItem.
                IncreaseVideoShowCount();

                // The video reward shares morecardUseCount with the coin purchase, so watching an
                // ad also raises the next coin price.
                morecardUseCount++;
                UpdateCost();
            }
            else
            {
                Scene.ShowPopup("NetworkErrorPopup");
                Scene.Unlock();
            }
        });
    }

    void OnClickUndoCard()
    {
        BMSoundHelper.Play("btn_click");

        // Undo is refused while a tutorial step holds it or while the deck is animating.
        if (TutorialHandler.Instance.IsTutorial && TutorialHandler.Instance.TutorialUndoLock)
        {
            return;
        }

        if (DeckHandler.Instance.IsPlayingAnimation)
        {
            return;
        }

        // Undo costs 200 the first time, then 300, 400 and so on, because undoUseCount starts at
        // 1.
        int _cost = 200 + (undoUseCount - 1) * 100;

        // 코인이 없으면 상점 팝업
        if (PriveLio.Wallet.GetItemCount("coin") < _cost)
        {
            Scene.ShowPopup("StorePopup", "nocoin", (parms) =>
            {
                UpdateCoin(textCoin);
            });

            return;
        }

        // The deck stays locked through the undo, and each branch below releases it when its work
        // or animation ends.
        DeckHandler.Instance.Lock();

        // DECK reverts the last deck draw; CARD returns the last collected card.
        if (undoType == UNDOTYPE.DECK)
        {
            DeckHandler.Instance.UndoDeck();
            DeckHandler.Instance.Unlock();

            btnEndGame.Show(false);
            btn5MoreCards.Show(false);
            btn5MoreCardsVideo.Show(false);
        }
        else if (undoType == UNDOTYPE.CARD)
        {
            // A card still flying to the deck sits in moveToDeckList. The newest one is pulled
            // back, its flight is stopped, and it returns from where it currently is.
            if(DeckHandler.Instance.moveToDeckList.Count > 0)
            {
                Card _card = DeckHandler.Instance.moveToDeckList[DeckHandler.Instance.moveToDeckList.Count - 1];
                DeckHandler.Instance.moveToDeckList.Remove(_card);

                _card.KillAnimation();

                CardHandler.Instance.UndoCard(_card.transform.position, () =>
                {
                    DeckHandler.Instance.Unlock();
                });

                CardHandler.Instance.UpdateRemove(_card, true);

                // The deck stays locked while other cards are still in flight.
                if (DeckHandler.Instance.moveToDeckList.Count > 0)
                {
                    DeckHandler.Instance.Lock();
                }
                else
                {
                    DeckHandler.Instance.Unlock();
                }
            }
            else
            {
                // With nothing in flight, the card is returned from the current deck position.
                CardHandler.Instance.UndoCard(DeckHandler.Instance.CurrentDeck.transform.position, () =>
                {
                    DeckHandler.Instance.Unlock();
                });
            }

            DeckHandler.Instance.ChangePrevCard();

            // The end-of-deck buttons hide when the deck still holds cards after the undo.
            if (DeckHandler.Instance.GetCardCount() > 0)
            {
                btnEndGame.Show(false);
                btn5MoreCards.Show(false);
                btn5MoreCardsVideo.Show(false);
            }
        }

        // One undo per move: it is cleared here and set again by the next tap or draw.
        SetUndo(UNDOTYPE.NONE);

        PriveLio.Wallet.Use("coin", _cost, "undo");
        PriveLio.Wallet.Save();

        undoUseCount++;

        UpdateCost();
        UpdateCoin(textCoin);

        // An undo also costs one combo step.
        comboHandler.DecreaseCombo(1);

        if (TutorialHandler.Instance.IsTutorial)
        {
            TutorialHandler.Instance.NextTutorialForUndo();
        }
    }

    void OnEscape()
    {
        // The back key opens settings only when no item mode is active, nothing is locked and the
        // tutorial allows buttons.
        if (UsingItem != PlaySceneHandler.ITEM.NONE)
        {
            return;
        }

        if (isLock)
        {
            return;
        }

        if (TutorialHandler.Instance.IsBlockButton)
        {
            return;
        }

        ShowSettingPopup();
    }

    void OnClickCheat()
    {
    }

    void OnClickHammerItem()
    {
        if (isLock)
        {
            return;
        }
        
        // Pressing the hammer while it is active cancels hammer mode and clears the curtain and
        // the button highlight.
        if (UsingItem == PlaySceneHandler.ITEM.HAMMER)
        {
            UsingItem = PlaySceneHandler.ITEM.NONE;

            CardHandler.Instance.UseHammerItem(false);

            btnItems[0].UseItem(false);

            itemCurtain.SetActive(false);

            Scene.Unlock();

            return;
        }

        // isLock is held while the booster popup may be open, and each path below releases it.
        Lock();

        BMSoundHelper.Play("btn_click");

        if (PriveLio.Wallet.GetItemCount("hammer") <= 0)
        {
            // With no hammers left the booster popup opens. Hammer mode starts only if the wallet
            // holds one when the popup closes.
            Scene.ShowPopup("BoosterPopup", PlaySceneHandler.ITEM.HAMMER, (parms) =>
            {
                UpdateCoin(textCoin);

                if (PriveLio.Wallet.GetItemCount("hammer") > 0)
                {
                    UpdateItems();

                    itemCurtain.SetActive(true);

                    CardHandler.Instance.UseHammerItem(true);

                    btnItems[0].UseItem(true);

                    UsingItem = ITEM.HAMMER;
                }

                Unlock();
            });
        }
        else
        {
            itemCurtain.SetActive(true);

            CardHandler.Instance.UseHammerItem(true);

            btnItems[0].UseItem(true);

            UsingItem = ITEM.HAMMER;

            Unlock();
        }

        // Advances the tutorial at step 1_7, whichever path ran above.
        if (TutorialHandler.Instance.IsTutorial && TutorialHandler.Instance.TutorialKey.Equals("1_7"))
        {
            TutorialHandler.Instance.NextTutorialItem();
        }
    }

    void OnClickWaveItem()
    {
        // The wave cannot start while another item mode, such as the hammer, is active.
        if (UsingItem != PlaySceneHandler.ITEM.NONE)
        {
            return;
        }

        if (isLock)
        {
            return;
        }

        BMSoundHelper.Play("btn_click");

        if (PriveLio.Wallet.GetItemCount("wave") <= 0)
        {
            Scene.ShowPopup("BoosterPopup", PlaySceneHandler.ITEM.WAVE, (parms) =>
            {
                UpdateCoin(textCoin);
                UpdateItems();
            });

            return;
        }

        // Input waits until the wave effect finishes and the hint has been refreshed.
        Scene.Lock();

        ItemWave item = BMPool.GetItem<ItemWave>("ItemWave");
        item.Play(()=>
        {
            cardHintHandler.UpdateHint();

            Scene.Unlock();
        });

        CardHandler.Instance.UseWaveItem();

        PriveLio.Wallet.Use("wave", 1, "use");
        PriveLio.Wallet.Save();

        // Marks the wave item as used at least once.
        PlayerPrefs.SetInt("used_wave_item", 1);
        PlayerPrefs.Save();

        UpdateItems();

        if (TutorialHandler.Instance.IsTutorial && TutorialHandler.Instance.TutorialKey.Equals("2_0"))
        {
            TutorialHandler.Instance.NextTutorialItem();
        }
    }

    void OnClickJokerItem(tk2dUIItem _item)
    {
        if (isLock)
        {
            return;
        }
        // isLock stays set until the joker flight completes or the booster popup closes.
        Lock();

        BMSoundHelper.Play("btn_click");

        if (PriveLio.Wallet.GetItemCount("joker") <= 0)
        {
            Scene.ShowPopup("BoosterPopup", PlaySceneHandler.ITEM.JOKER, (parms) =>
            {
                UpdateCoin(textCoin);
                UpdateItems();

                Unlock();
            });

            return;
        }

        // A pooled Deck object starts on the joker button, sized to the current deck's world
        // scale, and flies to the deck.
        Deck card = BMPool.GetItem<Deck>("Deck");
        card.transform.position = _item.transform.position;
        card.transform.localScale = DeckHandler.Instance.CurrentDeck.transform.lossyScale;
        card.transform.localEulerAngles = Vector3.zero;
        card.Init(true);

        card.SetCard(0, null);
        card.SetCardShine(false);

        float chaseTimer = 0.7f;

        // Forces any earlier joker sequence with the same id to its end before a new one is built.
        HOTween.Complete("ani_joker");

        // The joker is spent only when the flight completes. The current deck card then takes the
        // joker, and the flying copy goes back to the pool.
        var seq = new Sequence(new SequenceParms().Id("ani_joker").OnComplete(()=>
        {
            if (TutorialHandler.Instance.IsTutorial)
            {
                TutorialHandler.Instance.NextTutorialJoker();
            }

            PriveLio.Wallet.Use("joker", 1, "use");
            PriveLio.Wallet.Save();

            UpdateItems();

            DeckHandler.Instance.CurrentDeck.ChangeCard( card, true );
            BMPool.Abandon( card.gameObject );

            if(cardHintHandler.IsUse)
            {
                cardHintHandler.UpdateHint();
            }

            Scene.Unlock();
            Unlock();
        } ));

        // Curved path through two points. The first lies halfway across in x, 10 units above the
        // start and 10 lower in z than the deck. The second is the deck position at that same z.
        Vector3[] path =
        {
            new Vector3((DeckHandler.Instance.CurrentDeck.transform.position.x + card.transform.position.x) * 0.5f, card.transform.position.y + 10, DeckHandler.Instance.CurrentDeck.transform.position.z - 10),
            new Vector3(DeckHandler.Instance.CurrentDeck.transform.position.x, DeckHandler.Instance.CurrentDeck.transform.position.y, DeckHandler.Instance.CurrentDeck.transform.position.z - 10)
        };

        TweenParms tp = new TweenParms().Prop("position", new PlugVector3Path(path, false, PathType.Curved));
        seq.Insert(0, HOTween.To(card.transform, chaseTimer, tp));

        // A full 360-degree spin runs alongside the 0.7 s flight; Beyond360 makes the tween treat
        // 360 degrees as a full turn rather than as no turn.
        Vector3 rotMax = new Vector3(0f, 0f, 360f);
        tp = new TweenParms().Prop("localRotation", new PlugQuaternion(rotMax, false).Beyond360());
        seq.Insert(0, HOTween.To(card.transform, chaseTimer, tp));

        // Both locks are released in the sequence's OnComplete.
        Scene.Lock();
        seq.Play();
    }

    void OnClickSetting()
    {
        if (isLock)
        {
            return;
        }

        if (TutorialHandler.Instance.IsBlockButton)
        {
            return;
        }

        BMSoundHelper.Play("btn_click");

        ShowSettingPopup();
    }
}
