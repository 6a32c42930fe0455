/*
 * Runs scripted in-game lessons as Unity coroutines that dim the board, place pooled hint markers
 * over chosen cards or buttons, and lock or unlock the play scene and deck while they wait.
 * StartTutorial turns a level's pack and level index, or a raw key, into a coroutine name from the
 * tutorials table and starts it by name, keeping the handle so CloseTutorial can stop it. Each
 * lesson moves forward by waiting on the shared isDone flag, which the Next* methods and OnClickOK
 * set from outside; the undo lessons wait on nextUndo instead. CloseTutorial records completion in
 * PlayerPrefs, clears hints and coroutines, and releases both locks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using PriveLio;

public class TutorialHandler : SingletonMonoBehaviour<TutorialHandler>
{
	/// <summary>
	/// Top-level panel; IsBlockButton reports true only while it is active during a lesson. The
	/// undo lessons save its active state and restore it when they finish.
	/// </summary>
	[SerializeField]
	private GameObject root;

	[SerializeField]
	private TextMeshPro desc;

	/// <summary>
	/// Holds the text panel. Init shows it and puts it back at local (0, 4, -5); several lessons
	/// hide it before handing off or closing.
	/// </summary>
	[SerializeField]
	private GameObject contents;

	/// <summary>
	/// Revealed two seconds after the marker in Tutorial_4, 5, 6, 8 and 9. CoPlayHelp stalls while
	/// it is active.
	/// </summary>
	[SerializeField]
	private GameObject btnOK;

	/// <summary>
	/// Shown only when TUTORIAL_&lt;key&gt; is already in PlayerPrefs. CloseTutorial writes that
	/// key, so skipping is offered only when a lesson is replayed.
	/// </summary>
	[SerializeField]
	private GameObject btnSkip;

	/// <summary>
	/// Anchor for the single marker placed in Tutorial_Joker's second step.
	/// </summary>
	[SerializeField]
	private Transform jokerTrans;

	/// <summary>
	/// Parent of every pooled hint marker. Its local z enters each marker's depth as target z - 10
	/// + this local z, so with the default -0.1 a card at z 0 gets a marker at z -10.1.
	/// </summary>
	[SerializeField]
	private Transform parentCardHint;

	/// <summary>
	/// Backdrop for lesson steps. Init hides it and re-enables bgCollider, which CoPlayHelp turns
	/// off while it shows the deck description.
	/// </summary>
	[SerializeField]
	private GameObject bg;

	[SerializeField]
	private BoxCollider bgCollider;
	
	[SerializeField]
	private tk2dUIMask mask;
	
	/// <summary>
	/// Cut-out around the deck card: it is placed at the card's world position, forced to local z
	/// 0.5, sized to the card's bounds and then rebuilt with Build().
	/// </summary>
	[SerializeField]
	private tk2dUIMask deckMask;

	/// <summary>
	/// Pulled to local z -15 while an undo lesson runs and set to -7 afterwards.
	/// </summary>
	[SerializeField]
	private Transform btnUndo;
	
	[SerializeField]
	private TextMeshPro undoText;

	/// <summary>
	/// Shown only by Tutorial_undo2 and hidden again by Init.
	/// </summary>
	[SerializeField]
	private GameObject btnUndoOK;
	
	[SerializeField]
	private ComboHandler comboHandler;

	/// <summary>
	/// During their lessons the item buttons are raised to local z -15 and given a
	/// PuddingAnimation; afterwards they return to z -0.1.
	/// </summary>
	[SerializeField]
	private Transform btnHammerItem;

	[SerializeField]
	private Transform btnWaveItem;

	/// <summary>
	/// Callout placed beside an item button, offset in world space by +2 or +3 in x and +2 in y.
	/// </summary>
	[SerializeField]
	private GameObject tapTextbox;

	/// <summary>
	/// Name of the coroutine last started by name. Tutorial_1 and Tutorial_2 overwrite it with
	/// CoPlayHelp when they hand off.
	/// </summary>
	private string tutorial;
	/// <summary>
	/// Holds either packIndex_levelIndex or the raw key passed to StartTutorial. CloseTutorial
	/// builds the TUTORIAL_ completion key from it, and CoPlayHelp compares it with 0_1.
	/// </summary>
	private string tutorialKey;
	/// <summary>
	/// Handshake flag. Lessons poll it every 0.1 s and clear it after each step, while the Next*
	/// methods and OnClickOK set it.
	/// </summary>
	private bool isDone;
	/// <summary>
	/// Same handshake for the undo lessons; only NextTutorialForUndo sets it.
	/// </summary>
	private bool nextUndo;
	/// <summary>
	/// Pooled CardHint objects on screen. Every path that clears the list first returns each object
	/// with BMPool.Abandon.
	/// </summary>
	private List<GameObject> hints;
	/// <summary>
	/// Handles of lessons started through StartTutorial and of CoPlayHelp, kept so CloseTutorial
	/// can stop them. The undo lessons are not added, and Tutorial_undo1 uses the count to tell
	/// whether a main lesson is running.
	/// </summary>
	private List<Coroutine> coroutines;
	/// <summary>
	/// CoPlayHelp's counter toward the next hint refresh; clicks and NextTutorial reset it to 0.
	/// </summary>
	private float hintTimer;
	/// <summary>
	/// Set true where a step locks the deck and false where it unlocks; read through TutorialLock.
	/// </summary>
	private bool tutorialLock;
	/// <summary>
	/// Starts true on every Init and is cleared only by Tutorial_undo1.
	/// </summary>
	private bool tutorialUndoLock;
	/// <summary>
	/// Maps a tutorial key to a coroutine method name. The names must match the method names
	/// exactly, because StartCoroutine(string) looks the method up by name on this component.
	/// </summary>
	private Dictionary<string, string> tutorials;
	/// <summary>
	/// Scale given to parentCardHint by Init and after the joker marker, which uses a scale of one
	/// instead.
	/// </summary>
	private Vector3 hintScale;

	/// <summary>
	/// Set by NextTutorialForCombo; nothing in this class clears it.
	/// </summary>
	public bool isCombo;
	/// <summary>
	/// Set when the second undo lesson starts and never reset here, so ShowedUndo2Tutorial stays
	/// true for the life of this component.
	/// </summary>
	private bool showedUndo2Tutorial;

	/// <summary>
	/// The collections are built in the constructor, so they exist before any Unity message runs.
	/// Keys are packIndex_levelIndex for level lessons, plus joker, undo1 and undo2 for lessons
	/// started by key.
	/// </summary>
	public TutorialHandler()
	{
		hints = new List<GameObject>();
		coroutines = new List<Coroutine>();
		tutorials = new Dictionary<string, string>()
		{
			{ "0_0", "Tutorial_1" },
			{ "0_1", "Tutorial_2" },
			{ "0_9", "Tutorial_3" },
			{ "joker", "Tutorial_Joker" },
			{ "1_9", "Tutorial_4" },
			{ "2_4", "Tutorial_5" },
			{ "4_9", "Tutorial_6" },
			{ "undo1", "Tutorial_undo1" },
			{ "undo2", "Tutorial_undo2" },
			{ "9_0", "Tutorial_8" },
			{ "15_4", "Tutorial_9" },
			{ "1_14", "Tutorial_bomb" },
			{ "1_7", "Tutorial_hammer" },
			{ "2_0", "Tutorial_wave" }
		};
		hintScale = Vector3.one;
	}
	public string TutorialKey { get { return tutorialKey; } }
	public bool TutorialLock { get { return tutorialLock; } }
	public bool TutorialUndoLock { get { return tutorialUndoLock; } }
	/// <summary>
	/// True from a StartTutorial that finds a lesson until CloseTutorial or the next Init; the undo
	/// lessons also set it.
	/// </summary>
	public bool IsTutorial { 
		get; 
		private set; 
	}
	
	//튜토리얼 중 조작 키 제한
	public bool IsBlockButton
	{
		// Both conditions are needed. Input is not blocked during the waiting phases before root
		// appears, nor after an undo lesson restores a hidden root.
		get
		{
			if (IsTutorial && root.activeSelf)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Resets lesson UI and flags before each StartTutorial, whether or not the key has a lesson.
	/// The coroutines list is left untouched; CloseTutorial is what empties it.
	/// </summary>
	private void Init()
	{
		tutorialUndoLock = true;
		tutorialLock = false;
		isDone = false;
		nextUndo = false;
		root.SetActive(false);
		contents.SetActive(true);
		contents.transform.localPosition = new Vector3(0, 4, -5);
		parentCardHint.localPosition = new Vector3(0, 0, -0.1f);
		parentCardHint.localScale = hintScale;
		bg.SetActive(false);
		bgCollider.enabled = true;
		mask.gameObject.SetActive(false);
		deckMask.gameObject.SetActive(false);
		undoText.gameObject.SetActive(false);
		btnUndoOK.SetActive(false);

		IsTutorial = false;
		tapTextbox.SetActive(false);
		for (int i = 0; i < hints.Count; ++i)
		{
			BMPool.Abandon(hints[i]);
		}
		hints.Clear();
	}

	/// <summary>
	/// Takes effect at the next Init, or after the joker marker step, when the value is copied onto
	/// parentCardHint.
	/// </summary>
	public void SetHintScale(Vector3 scale)
	{
		hintScale = scale;
	}
	
	/// <summary>
	/// Resets first, then starts this level's lesson unless a guard below applies; levels without
	/// an entry leave IsTutorial false. For example, pack 1, level 7 gives the key 1_7, the hammer
	/// lesson.
	/// </summary>
	public void StartTutorial(Data.Level level)
	{
		Init();
		tutorialKey = string.Format("{0}_{1}", level.packIndex, level.levelIndex);

		if (tutorials.ContainsKey(tutorialKey))
		{
			//hammer item 사용 여부
			if (tutorialKey.Equals("1_7") && PlayerPrefs.HasKey("used_hammer_item"))
			{
				return;
			}

			//wave item 사용 여부
			if (tutorialKey.Equals("2_0") && PlayerPrefs.HasKey("used_wave_item"))
			{
				return;
			}

			//bomb item 사용 여부
			if (tutorialKey.Equals("1_14") && PlayerPrefs.HasKey("used_bomb_item"))
			{
				return;
			}

			// Editor mode suppresses every level lesson; StartTutorial(string) has no such check.
			if (PlayerPrefs.GetInt("EDITOR_MODE", 0) == 1)
				return;

			// Only the three item lessons are suppressed once completed. The others replay and
			// show btnSkip instead.
			if(tutorialKey.Equals("1_14") && PlayerPrefs.HasKey("TUTORIAL_1_14"))
				return;

			if(tutorialKey.Equals("1_7") && PlayerPrefs.HasKey("TUTORIAL_1_7"))
				return;

			if(tutorialKey.Equals("2_0") && PlayerPrefs.HasKey("TUTORIAL_2_0"))
				return;

			// The handle is kept so CloseTutorial can stop this lesson.
			IsTutorial = true;
			tutorial = tutorials[tutorialKey];
			coroutines.Add(StartCoroutine(tutorial));
		}
	}

	/// <summary>
	/// Bypasses every guard of the level overload: no item, editor-mode or completion check. An
	/// unknown key leaves only the Init reset.
	/// </summary>
	public void StartTutorial(string key)
	{
		Init();
		tutorialKey = key;
		
		if (tutorials.ContainsKey(tutorialKey))
		{
			IsTutorial = true;
			tutorial = tutorials[tutorialKey];
			coroutines.Add(StartCoroutine(tutorial));
		}
	}

	/// <summary>
	/// Ends the running lesson; most lessons call it as their last step.
	/// </summary>
	public void CloseTutorial()
	{
		// Completion is written once and saved at once. StartTutorial checks it for the item
		// lessons, and every lesson uses it to decide whether to show btnSkip.
		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		if(!PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.SetInt(key, 1);
			PlayerPrefs.Save();
		}

		for (int i = 0; i < hints.Count; ++i)
		{
			BMPool.Abandon(hints[i]);
		}
		hints.Clear();

		// Stops the tracked lesson and CoPlayHelp. Undo lessons started by StartUndo1Tutorial or
		// StartUndo2Tutorial are not in this list.
		for (int i = 0; i < coroutines.Count; ++i)
		{
			StopCoroutine(coroutines[i]);
		}
		coroutines.Clear();

		for (int i = 0; i < coroutines.Count; ++i)
		{
			StopCoroutine(coroutines[i]);
		}
		coroutines.Clear();

		root.SetActive(false);
		tutorial = null;
		tutorialKey = null;
		IsTutorial = false;
		hintTimer = 0;
		isDone = false;
		nextUndo = false;
		// Both locks are released whether or not the lesson took them.
		PlaySceneHandler.Unlock();
		DeckHandler.Instance.Unlock();
		tutorialLock = false;
	}

	//click 했을 때
	public void NextTutorialForClick()
	{
		// Advances only while a marker is on screen, so a tap during a phase with no marker does
		// not end a wait. Hints are cleared and hintTimer is reset either way.
		if (hints.Count > 0)
		{
			isDone = true;
		}
		
		for (int i = 0; i < hints.Count; ++i)
		{
			BMPool.Abandon(hints[i]);
		}
		hints.Clear();
		hintTimer = 0;
	}

	/// <summary>
	/// Unlike NextTutorialForClick, this advances even with no marker showing, for example when
	/// CoPlayHelp could mark neither a card nor the deck.
	/// </summary>
	public void NextTutorial()
	{
		isDone = true;
		for (int i = 0; i < hints.Count; ++i)
		{
			BMPool.Abandon(hints[i]);
		}
		hints.Clear();
		hintTimer = 0;
	}

	/// <summary>
	/// Advances without touching hints or hintTimer, so markers already placed stay on screen.
	/// </summary>
	public void NextTutorialItem()
	{
		isDone = true;
	}

	/// <summary>
	/// Works like NextTutorial but leaves hintTimer as it is.
	/// </summary>
	public void NextTutorialJoker()
	{
		isDone = true;
		for (int i = 0; i < hints.Count; ++i)
		{
			BMPool.Abandon(hints[i]);
		}
		hints.Clear();
	}

	public void NextTutorialForCombo()
	{
		// Only the first call changes anything; later calls have no further effect.
		if (!isCombo)
		{
			isCombo = true;
		}
	}

	/// <summary>
	/// Always releases the undo lessons' wait through nextUndo. It also sets isDone when a marker
	/// is showing, so one tap can finish an undo step and a marked main step together.
	/// </summary>
	public void NextTutorialForUndo()
	{
		nextUndo = true;
		if (hints.Count > 0)
		{
			isDone = true;
		}
		for (int i = 0; i < hints.Count; ++i)
		{
			BMPool.Abandon(hints[i]);
		}
		hints.Clear();
		hintTimer = 0;
	}

	/// <summary>
	/// First board lesson. It forces the deck card to 1 and outlines the deck, then on the first
	/// signal marks the first visible 2, one above the deck value. After the player acts it shows
	/// follow-up text for one second and hands over to CoPlayHelp without calling CloseTutorial.
	/// </summary>
	IEnumerator Tutorial_1()
	{
		bg.SetActive(true);
		
		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));

		btnOK.SetActive(false);
		isDone = false;
		GameObject go = null;
		
		// The deck mask is sized from the deck bounds read after this change and one frame-end
		// wait.
		DeckHandler.Instance.CurrentDeck.ChangeCard(DeckHandler.Instance.CurrentDeck.CardShape, 1);
		yield return new WaitForEndOfFrame();
		
		deckMask.gameObject.SetActive(true);
		deckMask.transform.position = DeckHandler.Instance.CurrentDeck.myTransform.position;
		deckMask.transform.localPosition = new Vector3(deckMask.transform.localPosition.x, deckMask.transform.localPosition.y, 0.5f);
		deckMask.size = DeckHandler.Instance.CurrentDeck.GetBounds().size;
		deckMask.Build();

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// The play scene is locked while the text and marker are set up and unlocked below; the
		// deck stays locked until the next signal.
		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;
		root.SetActive(true);
		isDone = false;
		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_1_1");
		
		for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
		{
			if (CardHandler.Instance.VisibleCardList[i].CardNumber == 2)
			{
				go = BMPool.GetItem("CardHint", parentCardHint);
				go.transform.position = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
				hints.Add(go);
				// The marked card is pulled to local z -15 and stays there; nothing in this class
				// puts it back.
				CardHandler.Instance.VisibleCardList[i].myTransform.localPosition = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.localPosition.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.localPosition.y,
						-15);
				break;
			}
		}
		PlaySceneHandler.Unlock();
		
		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		bg.SetActive(false);
		mask.gameObject.SetActive(false);
		deckMask.gameObject.SetActive(false);
		DeckHandler.Instance.Unlock();
		tutorialLock = false;
		isDone = false;
		
		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_1_2");
		
		// Keeps the follow-up text on screen for one second before the panel is hidden.
		yield return new WaitForSeconds(1f);

		contents.SetActive(false);
		// CoPlayHelp is tracked as well, so CloseTutorial stops it; this lesson ends here.
		tutorial = "CoPlayHelp";
		coroutines.Add(StartCoroutine(tutorial));
	}

	/// <summary>
	/// Same flow as Tutorial_1, but the deck is forced to 11 and the first visible 10, one below,
	/// is marked, with no follow-up text.
	/// </summary>
	IEnumerator Tutorial_2()
	{
		bg.SetActive(true);
		
		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));

		btnOK.SetActive(false);
		isDone = false;
		GameObject go = null;
		
		DeckHandler.Instance.CurrentDeck.ChangeCard(DeckHandler.Instance.CurrentDeck.CardShape, 11);
		yield return new WaitForEndOfFrame();
		
		deckMask.gameObject.SetActive(true);
		deckMask.transform.position = DeckHandler.Instance.CurrentDeck.myTransform.position;
		deckMask.transform.localPosition = new Vector3(deckMask.transform.localPosition.x, deckMask.transform.localPosition.y, 0.5f);
		deckMask.size = DeckHandler.Instance.CurrentDeck.GetBounds().size;
		deckMask.Build();

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;
		root.SetActive(true);
		isDone = false;
		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_1_3");

		for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
		{
			if (CardHandler.Instance.VisibleCardList[i].CardNumber == 10)
			{
				go = BMPool.GetItem("CardHint", parentCardHint);
				go.transform.position = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
				hints.Add(go);
				CardHandler.Instance.VisibleCardList[i].myTransform.localPosition = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.localPosition.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.localPosition.y,
						-15);
				break;
			}
		}
		PlaySceneHandler.Unlock();

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		bg.SetActive(false);
		mask.gameObject.SetActive(false);
		deckMask.gameObject.SetActive(false);
		DeckHandler.Instance.Unlock();
		tutorialLock = false;
		isDone = false;

		contents.SetActive(false);
		tutorial = "CoPlayHelp";
		coroutines.Add(StartCoroutine(tutorial));
	}

	/// <summary>
	/// Forces the deck card to 10 and marks the first visible BARRIER card. Unlike the first two
	/// lessons it never locks the deck or shows bg, yet it still unlocks both handlers after
	/// placing the marker.
	/// </summary>
	IEnumerator Tutorial_3()
	{
		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));

		btnOK.SetActive(false);
		isDone = false;
		GameObject go = null;
		DeckHandler.Instance.CurrentDeck.ChangeCard(DeckHandler.Instance.CurrentDeck.CardShape, 10);

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		root.SetActive(true);
		isDone = false;
		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_3_1");
		
		for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
		{
			if (CardHandler.Instance.VisibleCardList[i].CardAbility == (int)Card.CARD_ABILITY.BARRIER)
			{
				go = BMPool.GetItem("CardHint", parentCardHint);
				go.transform.position = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
				hints.Add(go);
				break;
			}
		}
		PlaySceneHandler.Unlock();
		DeckHandler.Instance.Unlock();
		tutorialLock = false;

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// After the signal, deck card 0 is reassigned to 8 in the current deck's shape before the
		// lesson closes.
		DeckHandler.Instance.GetDeckCard(0).ChangeCardInfo(DeckHandler.Instance.CurrentDeck.CardShape, 8);

		CloseTutorial();
	}

	/// <summary>
	/// Two-part lesson. It marks a LINK1 card and offers OK after two seconds, then searches for a
	/// LINK2 card and keeps it marked until the card leaves the visible list.
	/// </summary>
	IEnumerator Tutorial_4()
	{
		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnOK.SetActive(false);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));
		isDone = false;

		GameObject go = null;

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;
		isDone = false;
		root.SetActive(true);

		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_5_1");


		for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
		{
			if (CardHandler.Instance.VisibleCardList[i].CardAbility == (int)Card.CARD_ABILITY.LINK1)
			{
				go = BMPool.GetItem("CardHint", parentCardHint);
				go.transform.position = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
				hints.Add(go);
				break;
			}
		}

		// btnOK appears only after two seconds; OnClickOK then clears the marker and sets isDone.
		yield return new WaitForSeconds(2f);
		btnOK.SetActive(true);

		PlaySceneHandler.Unlock();
		DeckHandler.Instance.Unlock();
		tutorialLock = false;

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		root.SetActive(false);
		isDone = false;
		bool isFind = false;
		Card crab = null;
		// Polls every 0.1 s until a LINK2 card is visible. If one never appears, the lesson
		// waits forever.
		while (!isFind)
		{
			for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
			{
				if (CardHandler.Instance.VisibleCardList[i].CardAbility == (int)Card.CARD_ABILITY.LINK2)
				{
					crab = CardHandler.Instance.VisibleCardList[i];
					go = BMPool.GetItem("CardHint", parentCardHint);
					go.transform.position = new Vector3(
							CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
							CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
							CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
					hints.Add(go);
					isFind = true;
					break;
				}
			}
			yield return new WaitForSeconds(0.1f);
		}

		root.SetActive(true);
		btnOK.SetActive(false);
		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_5_2");

		// Ends once crab is no longer in VisibleCardList. If the marker is cleared in the
		// meantime, for example by a click, it is re-created at crab's current position on the
		// next 0.1 s poll.
		while (CardHandler.Instance.VisibleCardList.Contains(crab))
		{
			if (hints.Count <= 0)
			{
				go = BMPool.GetItem("CardHint", parentCardHint);
				go.transform.position = new Vector3(
						crab.myTransform.position.x,
						crab.myTransform.position.y,
						crab.myTransform.position.z - 10 + parentCardHint.localPosition.z);
				hints.Add(go);
			}
			yield return new WaitForSeconds(0.1f);
		}

		CloseTutorial();
	}

	/// <summary>
	/// Single-step version of Tutorial_4's first half for a RANDOM card: lock, mark, offer OK after
	/// two seconds, unlock, then close on the next signal.
	/// </summary>
	IEnumerator Tutorial_5()
	{
		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));

		btnOK.SetActive(false);
		isDone = false;
		GameObject go = null;

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;
		root.SetActive(true);
		isDone = false;

		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_6_1");


		// If no RANDOM card is visible, no marker is placed, but the text and OK button still
		// appear.
		for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
		{
			if (CardHandler.Instance.VisibleCardList[i].CardAbility == (int)Card.CARD_ABILITY.RANDOM)
			{
				go = BMPool.GetItem("CardHint", parentCardHint);
				go.transform.position = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
				hints.Add(go);
				break;
			}
		}

		yield return new WaitForSeconds(2f);
		btnOK.SetActive(true);

		PlaySceneHandler.Unlock();
		DeckHandler.Instance.Unlock();
		tutorialLock = false;

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		CloseTutorial();
	}

	/// <summary>
	/// Same single-step pattern as Tutorial_5, for a MOVE card.
	/// </summary>
	IEnumerator Tutorial_6()
	{
		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));

		btnOK.SetActive(false);
		isDone = false;
		GameObject go = null;

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;
		root.SetActive(true);
		isDone = false;

		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_7_1");


		for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
		{
			if (CardHandler.Instance.VisibleCardList[i].CardAbility == (int)Card.CARD_ABILITY.MOVE)
			{
				go = BMPool.GetItem("CardHint", parentCardHint);
				go.transform.position = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
				hints.Add(go);
				break;
			}
		}

		yield return new WaitForSeconds(2f);
		btnOK.SetActive(true);

		PlaySceneHandler.Unlock();
		DeckHandler.Instance.Unlock();
		tutorialLock = false;

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		CloseTutorial();
	}

	/// <summary>
	/// Same single-step pattern as Tutorial_5, for a MULTIBARRIER card.
	/// </summary>
	IEnumerator Tutorial_8()
	{
		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));

		btnOK.SetActive(false);
		isDone = false;
		GameObject go = null;

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;
		root.SetActive(true);
		isDone = false;
		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_moss");
		
		for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
		{
			if (CardHandler.Instance.VisibleCardList[i].CardAbility == (int)Card.CARD_ABILITY.MULTIBARRIER)
			{
				go = BMPool.GetItem("CardHint", parentCardHint);
				go.transform.position = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
				hints.Add(go);
				break;
			}
		}
		
		yield return new WaitForSeconds(2f);
		btnOK.SetActive(true);

		PlaySceneHandler.Unlock();
		DeckHandler.Instance.Unlock();
		tutorialLock = false;
		
		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		CloseTutorial();
	}

	/// <summary>
	/// Same single-step pattern as Tutorial_5, for a CURTAIN card.
	/// </summary>
	IEnumerator Tutorial_9()
	{
		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));

		btnOK.SetActive(false);
		isDone = false;
		GameObject go = null;

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;
		root.SetActive(true);
		isDone = false;
		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_curtain");
		
		for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
		{
			if (CardHandler.Instance.VisibleCardList[i].CardAbility == (int)Card.CARD_ABILITY.CURTAIN)
			{
				go = BMPool.GetItem("CardHint", parentCardHint);
				go.transform.position = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
				hints.Add(go);
				break;
			}
		}
		
		yield return new WaitForSeconds(2f);
		btnOK.SetActive(true);

		PlaySceneHandler.Unlock();
		DeckHandler.Instance.Unlock();
		tutorialLock = false;
		
		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		CloseTutorial();
	}

	/// <summary>
	/// After the first signal it turns CardList entry 6 into a bomb, then marks the first visible
	/// BOMB card, pulls it to z -15 and closes on the next signal.
	/// </summary>
	IEnumerator Tutorial_bomb()
	{
		bg.SetActive(true);
		
		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));

		btnOK.SetActive(false);
		isDone = false;
		GameObject go = null;
		
		yield return new WaitForEndOfFrame();

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		// Needs at least seven entries in CardList. If the new bomb is not among the visible
		// cards, no marker is placed below.
		CardHandler.Instance.CardList[6].SetBombAbility();

		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;
		root.SetActive(true);
		isDone = false;

		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_bomb");

		for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
		{
			if (CardHandler.Instance.VisibleCardList[i].CardAbility == (int)Card.CARD_ABILITY.BOMB)
			{
				go = BMPool.GetItem("CardHint", parentCardHint);
				go.transform.position = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
				hints.Add(go);
				CardHandler.Instance.VisibleCardList[i].myTransform.localPosition = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.localPosition.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.localPosition.y,
						-15);
				break;
			}
		}
		PlaySceneHandler.Unlock();

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		bg.SetActive(false);
		mask.gameObject.SetActive(false);
		deckMask.gameObject.SetActive(false);
		DeckHandler.Instance.Unlock();
		tutorialLock = false;
		contents.SetActive(false);

		CloseTutorial();
	}

	/// <summary>
	/// Grants two hammers at the start, saves them at once and pushes them to the play scene
	/// through UpdateItems, so the grant is kept even if the lesson is skipped. Three isDone
	/// signals follow: one shows the prompt over the raised button, one restores the button, and
	/// one closes the lesson.
	/// </summary>
	IEnumerator Tutorial_hammer()
	{
		Wallet.Gain("hammer", 2, "tutorial");
		Wallet.Save();
		Scene.SendMessage<PlaySceneHandler>("UpdateItems");

		bg.SetActive(true);

		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));

		btnOK.SetActive(false);
		isDone = false;
		
		yield return new WaitForEndOfFrame();

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;
		root.SetActive(true);
		isDone = false;

		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_hammer");
		tapTextbox.SetActive(true);

		btnHammerItem.localPosition = new Vector3(btnHammerItem.localPosition.x, btnHammerItem.localPosition.y, -15);
		// The callout sits 2 units right of and 2 units above the button in world space, at the
		// button's depth.
		tapTextbox.transform.position = new Vector3(btnHammerItem.position.x + 2, btnHammerItem.position.y + 2, btnHammerItem.position.z);

		btnHammerItem.gameObject.AddComponent<PuddingAnimation>();

		PlaySceneHandler.Unlock();

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		bg.SetActive(false);
		mask.gameObject.SetActive(false);
		deckMask.gameObject.SetActive(false);
		DeckHandler.Instance.Unlock();
		tutorialLock = false;
		Destroy(btnHammerItem.gameObject.GetComponent<PuddingAnimation>());
		tapTextbox.SetActive(false);
		btnHammerItem.localPosition = new Vector3(btnHammerItem.localPosition.x, btnHammerItem.localPosition.y, -0.1f);

		isDone = false;

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		contents.SetActive(false);

		CloseTutorial();
	}

	/// <summary>
	/// Same as the hammer lesson, with two wave items and a callout offset of +3 in x, but it
	/// closes after two signals, not three.
	/// </summary>
	IEnumerator Tutorial_wave()
	{
		Wallet.Gain("wave", 2, "tutorial");
		Wallet.Save();
		Scene.SendMessage<PlaySceneHandler>("UpdateItems");

		bg.SetActive(true);

		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));

		btnOK.SetActive(false);
		isDone = false;

		yield return new WaitForEndOfFrame();

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;
		root.SetActive(true);
		isDone = false;

		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_wave");
		tapTextbox.SetActive(true);

		btnWaveItem.localPosition = new Vector3(btnWaveItem.localPosition.x, btnWaveItem.localPosition.y, -15);
		tapTextbox.transform.position = new Vector3(btnWaveItem.position.x + 3, btnWaveItem.position.y + 2, btnWaveItem.position.z);

		btnWaveItem.gameObject.AddComponent<PuddingAnimation>();

		PlaySceneHandler.Unlock();

		while (!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}

		bg.SetActive(false);
		mask.gameObject.SetActive(false);
		deckMask.gameObject.SetActive(false);
		DeckHandler.Instance.Unlock();
		tutorialLock = false;
		contents.SetActive(false);
		btnWaveItem.localPosition = new Vector3(btnWaveItem.localPosition.x, btnWaveItem.localPosition.y, -0.1f);

		Destroy(btnWaveItem.gameObject.GetComponent<PuddingAnimation>());

		CloseTutorial();
	}

	/// <summary>
	/// Grants one joker, then with both handlers unlocked keeps scanning until no visible card is
	/// one step from the deck value. Only then does it point at the joker, and after that at every
	/// visible card except LINK1 and LINK2.
	/// </summary>
	IEnumerator Tutorial_Joker()
	{
		Wallet.Gain("joker", 1, "tutorial");
		Wallet.Save();
		Scene.SendMessage<PlaySceneHandler>("UpdateItems");
		
		string key = string.Format("TUTORIAL_{0}", tutorialKey);
		btnSkip.SetActive(PlayerPrefs.HasKey(key));
		btnOK.SetActive(false);
		bool keepScanning = true;
		bool isFind = false;

		while(!isDone)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		isDone = false;

		GameObject go = null;

		PlaySceneHandler.Unlock();
		DeckHandler.Instance.Unlock();
		tutorialLock = false;

		// Each pass checks the visible cards in order, and scanning ends only on a pass where no
		// card is one step from the deck value and isDone was not set. With a deck card of 5, any
		// visible 4 or 6 keeps it going, and a tap during a pass also counts as found. An empty
		// visible list ends the scan at once.
		while (keepScanning)
		{
			for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
            {
				if (isDone)
				{
					isFind = true;
					break;
				}

				int upperNum = DeckHandler.Instance.CurrentDeck.CardNumber + 1;
				if (upperNum > 13)
				{
					upperNum = 1;
				}
				int lowerNum = DeckHandler.Instance.CurrentDeck.CardNumber - 1;
				if (lowerNum < 1)
				{
					lowerNum = 13;
				}
                if (CardHandler.Instance.VisibleCardList[i].CardNumber == upperNum || CardHandler.Instance.VisibleCardList[i].CardNumber == lowerNum)
                {
                    isFind = true;
                    break;
                }
            }
            if (!isFind)
            {
				keepScanning = false;
            }
			// Both flags are cleared after every pass, so a tap extends scanning by only one pass.
			isDone = false;
            isFind = false;
			yield return new WaitForSeconds(0.1f);
        }

		isDone = false;
		root.SetActive(true);
		// The joker marker uses a scale of one; hintScale is restored for the card markers in the
		// next step.
		parentCardHint.localScale = Vector3.one;
		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_4_1");

		go = BMPool.GetItem("CardHint", parentCardHint);
		go.transform.position = new Vector3(
				jokerTrans.position.x,
				jokerTrans.position.y,
				jokerTrans.position.z - 10 + parentCardHint.localPosition.z);

		hints.Add(go);

		// Only the deck is locked here; this lesson never locks the play scene.
		DeckHandler.Instance.Lock();
		tutorialLock = true;

		while (!isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

		isDone = false;

		desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_4_2");
		parentCardHint.localScale = hintScale;
        for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
        {
            // Every visible card is marked except LINK1 and LINK2 cards, which the joker step leaves
            // out.
            if (CardHandler.Instance.VisibleCardList[i].CardAbility != (int)Card.CARD_ABILITY.LINK1 && CardHandler.Instance.VisibleCardList[i].CardAbility != (int)Card.CARD_ABILITY.LINK2)
            {
				go = BMPool.GetItem("CardHint", parentCardHint);
				go.transform.position = new Vector3(
						CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
						CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
				hints.Add(go);
            }
        }

		while (!isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

		DeckHandler.Instance.Unlock();
		tutorialLock = false;

		CloseTutorial();
	}

	/// <summary>
	/// Runs the first undo lesson alongside any main lesson. The coroutine is not tracked, so
	/// CloseTutorial does not stop it. Editor mode skips it.
	/// </summary>
	public void StartUndo1Tutorial()
	{
		if (PlayerPrefs.GetInt("EDITOR_MODE", 0) == 1)
			return;

		StartCoroutine(Tutorial_undo1());
	}
	/// <summary>
	/// Shows the undo prompt over the raised undo button, waits for NextTutorialForUndo, then
	/// restores the root state it found. The ending depends on whether a main lesson is tracked:
	/// with one, it only releases the locks; without one, it closes the whole tutorial.
	/// </summary>
	IEnumerator Tutorial_undo1()
	{
		mask.gameObject.SetActive(false);
		deckMask.gameObject.SetActive(false);

		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;

		// IsTutorial is claimed only when no main lesson is tracked.
		if (coroutines.Count <= 0)
		{
			IsTutorial = true;
		}
		
		bool showRoot = root.activeSelf;
		root.SetActive(true);
		contents.SetActive(false);
		bg.SetActive(true);
		undoText.gameObject.SetActive(true);
		undoText.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_undo_1");
		btnUndo.localPosition = new Vector3(btnUndo.localPosition.x, btnUndo.localPosition.y, -15);
		// Moving the marker parent to local z 5 shifts the existing markers with it. New markers
		// follow the same formula, so a card at z 0 gets a marker at z -5 instead of -10.1.
		parentCardHint.localPosition = new Vector3(0, 0, 5);
		// The only place that clears tutorialUndoLock; it stays false until the next Init.
		tutorialUndoLock = false;
		nextUndo = false;

		while (!nextUndo)
		{
			yield return new WaitForSeconds(0.1f);
		}

		root.SetActive(showRoot);
		bg.SetActive(false);
		undoText.gameObject.SetActive(false);
		btnUndo.localPosition = new Vector3(btnUndo.localPosition.x, btnUndo.localPosition.y, -7);
		parentCardHint.localPosition = new Vector3(0, 0, -0.1f);

		if (coroutines.Count > 0)
		{
			PlaySceneHandler.Unlock();
			DeckHandler.Instance.Unlock();
			tutorialLock = false;
		}
		else
		{
			CloseTutorial();
		}
	}

	public bool ShowedUndo2Tutorial { get { return showedUndo2Tutorial; } }

	/// <summary>
	/// Marks the second undo lesson as shown before starting it, even if it is later cut short;
	/// editor mode skips both steps.
	/// </summary>
	public void StartUndo2Tutorial()
	{
		if (PlayerPrefs.GetInt("EDITOR_MODE", 0) == 1)
			return;

		showedUndo2Tutorial = true;
		StartCoroutine(Tutorial_undo2());
	}
	/// <summary>
	/// Unlike the first undo lesson, it always claims IsTutorial, shows btnUndoOK and leaves the
	/// marker parent where it is. It ends with CloseTutorial, which also stops any tracked main
	/// lesson.
	/// </summary>
	IEnumerator Tutorial_undo2()
	{
		mask.gameObject.SetActive(false);
		deckMask.gameObject.SetActive(false);

		IsTutorial = true;

		PlaySceneHandler.Lock();
		DeckHandler.Instance.Lock();
		tutorialLock = true;
		
		bool showRoot = root.activeSelf;
		root.SetActive(true);
		contents.SetActive(false);
		bg.SetActive(true);
		btnUndoOK.SetActive(true);
		undoText.gameObject.SetActive(true);
		undoText.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_undo_2");
		btnUndo.localPosition = new Vector3(btnUndo.localPosition.x, btnUndo.localPosition.y, -15);
		nextUndo = false;

		while (!nextUndo)
		{
			yield return new WaitForSeconds(0.1f);
		}

		root.SetActive(showRoot);
		bg.SetActive(false);
		undoText.gameObject.SetActive(false);
		btnUndo.localPosition = new Vector3(btnUndo.localPosition.x, btnUndo.localPosition.y, -7);
		
		CloseTutorial();
	}

	/// <summary>
	/// Runs after Tutorial_1 and Tutorial_2 and never ends by itself: once hintTimer reaches 1, it
	/// re-marks every visible card one above or below the deck card, or the deck pile when none
	/// match. Each pass waits for isDone, and the loop resets isDone at the end of every pass, so
	/// only CloseTutorial or StopCoroutine stops it.
	/// </summary>
	IEnumerator CoPlayHelp()
	{
		isDone = false;
		bool isShowDeckDesc = false;
		hintTimer = 0;
		GameObject go = null;
		while (!isDone)
		{
			// This adds fixedDeltaTime in a loop that yields about every 0.1 s, so hintTimer only
			// counts passes, not real seconds.
			hintTimer += Time.fixedDeltaTime;
			
			// Below the threshold a pass yields only to the end of the frame, unless btnOK is
			// showing. With a fixedDeltaTime of 0.02 the threshold is reached after 50 passes.
			if (hintTimer >= 1.0f)
			{
				bool isFind = false;
				// Old markers are returned first, so each refresh starts from an empty list.
				for (int i = 0; i < hints.Count; ++i)
				{
					BMPool.Abandon(hints[i]);
				}
				hints.Clear();
				// Unlike the lessons, this marks every matching card, not just the first.
				for (int i = 0; i < CardHandler.Instance.VisibleCardList.Count; ++i)
				{
					// The values wrap around 1 to 13. With a deck card of 13, upperNum is 1 and
					// lowerNum is 12. With a deck card of 1, upperNum is 2 and lowerNum is 13.
					int upperNum = DeckHandler.Instance.CurrentDeck.CardNumber + 1;
					if (upperNum > 13)
					{
						upperNum = 1;
					}
					int lowerNum = DeckHandler.Instance.CurrentDeck.CardNumber - 1;
					if (lowerNum < 1)
					{
						lowerNum = 13;
					}
					if (CardHandler.Instance.VisibleCardList[i].CardNumber == upperNum || CardHandler.Instance.VisibleCardList[i].CardNumber == lowerNum)
					{
						go = BMPool.GetItem("CardHint", parentCardHint);
						go.transform.position = new Vector3(
								CardHandler.Instance.VisibleCardList[i].myTransform.position.x,
								CardHandler.Instance.VisibleCardList[i].myTransform.position.y,
								CardHandler.Instance.VisibleCardList[i].myTransform.position.z - 10 + parentCardHint.localPosition.z);
						hints.Add(go);
						isFind = true;
					}
				}

				// With nothing to mark on the board, the hint falls back to the top deck card and
				// outlines it with deckMask. An empty deck leaves no marker, so only a signal that
				// needs none, such as OnClickOK or NextTutorial, ends this wait.
				if (!isFind)
				{
					// Shown at most once per run of CoPlayHelp; bgCollider is disabled for it, and
					// Init turns it back on.
					if (!isShowDeckDesc && tutorialKey.Equals("0_1"))		// 2번째 튜토리얼 덱 있는 카드 추가 설명
					{
						bg.SetActive(true);
						bgCollider.enabled = false;
						contents.SetActive(true);
						desc.text = Singleton<LocalizationManager>.Instance.GetString("tutorial_1_4");
						isShowDeckDesc = true;
					}

					if(DeckHandler.Instance.GetCardCount() > 0)
					{
						go = BMPool.GetItem("CardHint", parentCardHint);
						go.transform.position = new Vector3(
								DeckHandler.Instance.GetDeckCard(0).myTransform.position.x,
								DeckHandler.Instance.GetDeckCard(0).myTransform.position.y,
								DeckHandler.Instance.GetDeckCard(0).myTransform.position.z - 10 + parentCardHint.localPosition.z);

						deckMask.gameObject.SetActive(true);
						deckMask.transform.position = DeckHandler.Instance.GetDeckCard(0).myTransform.position;
						deckMask.transform.localPosition = new Vector3(deckMask.transform.localPosition.x, deckMask.transform.localPosition.y, 0.5f);
						deckMask.size = DeckHandler.Instance.GetDeckCard(0).GetBounds().size;
						deckMask.Build();

						hints.Add(go);
					}

					isDone = false;
					while (!isDone)
					{
						yield return new WaitForSeconds(0.1f);
					}
					bg.SetActive(false);
					deckMask.gameObject.SetActive(false);
					contents.SetActive(false);
				}
				else
				{
					while (!isDone)
					{
						yield return new WaitForSeconds(0.1f);
					}
				}
				
				// The timer restarts only after the wait, so the next refresh comes a full count
				// after the player acts.
				hintTimer = 0;
			}

			while (btnOK.activeSelf)
            {
                yield return new WaitForSeconds(0.1f);
            }

			yield return new WaitForEndOfFrame();
			isDone = false;
		}
	}

	/// <summary>
	/// Unlike NextTutorialForClick, this sets isDone even when no marker is showing, and it also
	/// plays the click sound.
	/// </summary>
	void OnClickOK()
	{
		BMSoundHelper.Play("btn_click");
		for (int i = 0; i < hints.Count; ++i)
		{
			BMPool.Abandon(hints[i]);
		}
		hints.Clear();
		isDone = true;
		hintTimer = 0;
	}

	/// <summary>
	/// Ends the whole tutorial through CloseTutorial. The skip button is visible only when
	/// completion was already recorded.
	/// </summary>
	void OnClickSkip()
	{
		BMSoundHelper.Play("btn_click");
		CloseTutorial();
	}
}
