/*
 * Runs a Unity level editor. It builds a tile grid, lets the user stack cards that each cover a
 * 2x2 block of tiles, and links overlapping cards as top and bottom neighbours. Levels are saved
 * to and loaded from numbered JSON text files, level files can be bundled into a pack file, and a
 * saved level can be played. Mouse input arrives through static Tile and Card events, which
 * OnEnterScene subscribes and OnLeaveScene removes. The handlers share tileList, which is indexed
 * x + y * tilesWidth, along with cardList, highestLayer and totalCardCount. CreateBoard must run
 * before any card is created, because card creation looks up tiles by that index.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using JsonFx.Json;
using Data;
using EPrefab;
using TMPro;

public class EditorSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	/// <summary>
	/// Per-level overrides read as a JSON array by ChangeLevelInfo, where element i-1 applies to
	/// level file i.
	/// </summary>
	private class LevelInfo
	{
		public int levelId;
		public int levelTime;
		public int carddeckCount;
		public int carddeckchancepercent;
		public int boardChancePercent;
	}

	/// <summary>
	/// Parallel arrays indexed by pack number. MakePackage reads names, desc, reward, levelcount
	/// and cost at the same index, so each array needs at least names.Length entries.
	/// </summary>
	private class PackInfo
	{
		public string[] names;
		public string[] desc;
		public int[] levelcount;
		public int[] reward;
		public int[] cost;
	}

	/// <summary>
	/// CreateCard turns saved values back into these members with Enum.Parse on their text, which
	/// accepts a member name or its numeric value, so renaming or reordering members changes how
	/// saved levels load.
	/// </summary>
	public enum CARD_NUM { RANDOM, ONE, TWO, THREE, FOUR, FIVE, SIX, SEVEN, EIGHT, NINE, TEN, ELEVEN, TWOELVE, THIRTEEN };
	public enum CARD_ABILITY { BASE, BARRIER, RANDOM, MOVE, LINK1, LINK2, MULTIBARRIER, CURTAIN };
	public enum EDIT_MODE { TILE, CARD };
	/// <summary>
	/// Static, so it is shared by every instance. TILE mode adds and removes cards, and CARD mode
	/// drags placed cards.
	/// </summary>
	public static EDIT_MODE editMode = EDIT_MODE.TILE;

	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	[SerializeField] private Transform tileParent;
	[SerializeField] private Transform cardParent;
	[SerializeField] private GameObject prefabTile;
	[SerializeField] private GameObject prefabCard;
	/// <summary>
	/// Width and height are counted in cards, and the board has twice as many tiles each way
	/// because every card covers 2x2 tiles, so 10 by 3 gives 20 by 6, which is 120 tiles.
	/// </summary>
	[SerializeField] private	int	width = 10;
	[SerializeField] private	int	height = 3;
	[SerializeField] private int carddeckCount = 5;
	[SerializeField] private int carddeckChancePercent = 50;
	[SerializeField] private int boardChancePercent;
	[SerializeField] private int jokercardChancePercent;

	public CARD_NUM cardNum = CARD_NUM.RANDOM;
	public CARD_ABILITY cardAbility = CARD_ABILITY.BASE;

	[SerializeField] private TextMeshPro textCardCount;
	[SerializeField] private TextMeshPro higherLayer;
	[SerializeField] private TextMeshPro mode;

	/// <summary>
	/// Passed to every tile by ShowCardInLayer and reset to 0 by CreateBoard.
	/// </summary>
	[SerializeField] private int showLayer;

	private List<EPrefab.Tile> tileList = new List<EPrefab.Tile>();
	/// <summary>
	/// Cards being loaded whose saved bottom-card references name cards not yet created; each later
	/// CreateCard(CardData) call tries to resolve them.
	/// </summary>
	private List<EPrefab.Card> notFindBottomCardList = new List<EPrefab.Card>();
	private List<EPrefab.Card> cardList = new List<EPrefab.Card>();
	/// <summary>
	/// Drives the card count label: set from the file on load, raised on placement and lowered on
	/// removal.
	/// </summary>
	private int totalCardCount = 0;
	private int tilesWidth = 0;
	private int tilesHeight = 0;

	public int levelIndex;
	public int levelCost;
	public int levelTime;

	[SerializeField] private	int	star1Score;
	[SerializeField] private	int	star2Score;
	[SerializeField] private	int	star3Score;

	/// <summary>
	/// Pairs a down event with the next up event, so a left press places a card only on its
	/// matching release in TILE mode.
	/// </summary>
	private bool isLeftMouseDown = false;
	private bool isRightMouseDown = false;

	/// <summary>
	/// Largest layer (z index) of any card; raised on creation and recomputed from all remaining
	/// cards on removal.
	/// </summary>
	private int	highestLayer = 0;


	private void Update()
	{
		// Toggling also clears every tile highlight, so an area lit by hovering in TILE mode does
		// not stay lit in CARD mode.
		if (Input.GetKeyUp(KeyCode.S)) {
			editMode = (editMode == EDIT_MODE.TILE) ? EDIT_MODE.CARD : EDIT_MODE.TILE;
			
			if (editMode == EDIT_MODE.TILE) {
				mode.text = string.Format("Adds&Removes cards");
			}
			else if (editMode == EDIT_MODE.CARD) {
				mode.text = string.Format("Transforms cards");
			}

			for (int i=0; i<tileList.Count; ++i) {
				tileList[i].ChangeState(false);
			}
		}

		// Each frame with wheel input changes carddeckCount by exactly one, however far the wheel
		// turned.
		if (Input.GetAxis("Mouse ScrollWheel") > 0f) {
			carddeckCount++;
		}

		if (Input.GetAxis("Mouse ScrollWheel") < 0f) {
			carddeckCount--;
		}
	}

	public void DoDataExchange()
	{}


	/// <summary>
	/// Resets the brush selection, the press flags and the mode label, then subscribes to the
	/// static tile and card events. Because the events are static, OnLeaveScene must remove the
	/// same handlers, or they would stay attached after the scene ends.
	/// </summary>
	public void OnEnterScene(object param)
	{
		cardAbility = CARD_ABILITY.BASE;
		cardNum = CARD_NUM.RANDOM;
		isLeftMouseDown = false;
		isRightMouseDown = false;

		editMode = EDIT_MODE.TILE;
		mode.text = string.Format("Adds&Removes cards");

		EPrefab.Tile.OnMouseOverEvent += OnTileMouseOverEvent;
		EPrefab.Tile.OnMouseExitEvent += OnTileMouseExitEvent;
		EPrefab.Tile.OnLeftMouseDownEvent += OnTileLeftMouseDownEvent;
		EPrefab.Tile.OnRightMouseDownEvent += OnTileRightMouseDownEvent;
		EPrefab.Tile.OnLeftMouseUpEvent += OnTileLeftMouseUpEvent;
		EPrefab.Tile.OnRightMouseUpEvent += OnTileRightMouseUpEvent;

		EPrefab.Card.OnRightMouseDownEvent += OnCardRightMouseDownEvent;
		EPrefab.Card.OnLeftMouseDownEvent += OnCardLeftMouseDownEvent;
	}

	public void OnLeaveScene()
	{
		EPrefab.Tile.OnMouseOverEvent -= OnTileMouseOverEvent;
		EPrefab.Tile.OnMouseExitEvent -= OnTileMouseExitEvent;
		EPrefab.Tile.OnLeftMouseDownEvent -= OnTileLeftMouseDownEvent;
		EPrefab.Tile.OnRightMouseDownEvent -= OnTileRightMouseDownEvent;
		EPrefab.Tile.OnLeftMouseUpEvent -= OnTileLeftMouseUpEvent;
		EPrefab.Tile.OnRightMouseUpEvent -= OnTileRightMouseUpEvent;

		EPrefab.Card.OnRightMouseDownEvent -= OnCardRightMouseDownEvent;
		EPrefab.Card.OnLeftMouseDownEvent -= OnCardLeftMouseDownEvent;
	}

	/// <summary>
	/// Destroys every tile and card object and empties all three lists. It also puts both parents
	/// back at unit scale at the origin so CreateBoard can lay out a fresh grid.
	/// </summary>
	private void Init()
	{
		// Tiles are reset before they are destroyed, and so are the cards on them.
		for (int i=0; i<tileList.Count; ++i) {
			tileList[i].Init();
			Destroy(tileList[i].gameObject);
		}
		for (int i=0; i<cardList.Count; ++i)
			Destroy(cardList[i].gameObject);

		tileList.Clear();
		notFindBottomCardList.Clear();
		cardList.Clear();
		cardParent.localScale = tileParent.localScale = Vector3.one;
		cardParent.localPosition = tileParent.localPosition = Vector3.zero;

		highestLayer = 0;
		
	}

	/// <summary>
	/// Rewrites existing level files in bulk. GetNextLevelIndex returns the first missing number,
	/// so if files 1 to 3 exist it returns 4, and the loop loads, patches and resaves levels 1 to 3
	/// from info[0] to info[2]. The info file is read from its own folder, whatever the postfix.
	/// </summary>
	public void ChangeLevelInfo()
	{
		LevelInfo[] info = null;
		string url = Application.dataPath + "/Data/EditorLevelInfo/info.txt";
		FileInfo textInfo = new FileInfo(url);
		if( textInfo.Exists == false )
			return;
		
		using (StreamReader jsonText = new StreamReader( url )) {
			var data = jsonText.ReadToEnd();
			info = JsonReader.Deserialize<LevelInfo[]>( data );
		}

		int levelCount = GetNextLevelIndex();
		for(int i=1; i<levelCount; ++i) {
			levelIndex = i;
			// LoadLevel restores levelIndex after rebuilding the board, so the SaveLevel below
			// writes back to the same file number.
			LoadLevel();
			levelTime = info[i-1].levelTime;
			carddeckCount = info[i-1].carddeckCount;
			carddeckChancePercent = info[i-1].carddeckchancepercent;
			boardChancePercent = info[i-1].boardChancePercent;
			SaveLevel();
		}
	}

	/// <summary>
	/// Only forwards showLayer; what each tile shows for that layer is decided by the tile.
	/// </summary>
	public void ShowCardInLayer()
	{
		for( int i=0; i<tileList.Count; ++i) {
			tileList[i].ShowCardInLayer(showLayer);
		}
	}

	/// <summary>
	/// Starts a new empty level: levelIndex becomes the first unused file number, so a later save
	/// creates a new file instead of overwriting one.
	/// </summary>
	public void CreateBoard()
	{
		Init();
		levelIndex = GetNextLevelIndex();
		showLayer = 0;

		totalCardCount = 0;
		textCardCount.text = string.Format("card count : {0}", totalCardCount);

		GameObject tile=null;
		EPrefab.Tile tileInfo=null;

		tilesWidth = width*2;
		tilesHeight = height*2;

		// Tiles are created row by row, so list position i maps to x = i % tilesWidth and y = i /
		// tilesWidth; with tilesWidth 20, i = 43 is tile (3,2).
		for( int i=0; i<tilesWidth*tilesHeight; ++i) {
			int x = i % (tilesWidth);
			int y = i / (tilesWidth);

			tile = GameObject.Instantiate(prefabTile, tileParent);
			tile.name = string.Format("{0}/{1}", x, y);

			if (tile != null) {
				tile.transform.localPosition = Vector3.zero;
				tile.transform.localScale = Vector3.one;
				tileInfo = tile.GetComponent<EPrefab.Tile>();
			}

			if (tileInfo != null) {
				tileInfo.SetInfo(x, y);
				tile.transform.localPosition = new Vector3(x * tileInfo.GetSize().x, y * tileInfo.GetSize().y, 0);
				tileList.Add(tileInfo);
			}
		}

		Bounds tileBounds = Scene.GetRenderBound(tileParent.gameObject);
		float tileParentScale = tileBounds.size.x > tileBounds.size.y ? tileBounds.size.x : tileBounds.size.y;
		tileParentScale = 1f;
		tileParent.localScale = Vector3.one * tileParentScale;
		tileParent.localPosition = new Vector3(-16.7f, -5f, 0);

		// Cards are children of cardParent, so it copies the tile parent's scale and offset to
		// keep card world positions lined up with tile positions.
		cardParent.localScale = tileParent.localScale;
		cardParent.localPosition = tileParent.localPosition;
	}

	/// <summary>
	/// Writes the level settings and every card to levels/{levelIndex}.txt, replacing any existing
	/// file with that number.
	/// </summary>
	public void SaveLevel()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("width", width);
		data.Add("height", height);
		data.Add("carddeckcount", carddeckCount);
		data.Add("carddeckChancePercent", carddeckChancePercent);
		data.Add("boardChancePercent", boardChancePercent);
		data.Add("jokercardChancePercent", jokercardChancePercent);

		data.Add("levelCost", levelCost);
		data.Add("levelTime", levelTime);
		data.Add("star1Score", star1Score);
		data.Add("star2Score", star2Score);
		data.Add("star3Score", star3Score);

		List<CardData> cards = new List<CardData>();

		EPrefab.Card card = null;
		CardData cardData = null;
		for (int i = 0; i < tileList.Count; i++)
		{
			for (int j = 0; j < tileList[i].GetCardCount(); j++)
			{
				// A card is registered on all four tiles of its area, so it is written only from
				// the tile whose position equals the card's own x,y index, which means each card
				// is saved exactly once.
				if ((int)tileList[i].GetPosition().x == (int)tileList[i].GetCard(j).GetIndex().x)
				if ((int)tileList[i].GetPosition().y == (int)tileList[i].GetCard(j).GetIndex().y)
				{
					card = tileList[i].GetCard(j);
					// Built from world position, rotation and local scale and stored as text;
					// CreateCard splits it on whitespace and reads the 16 values in the same
					// row-by-row order.
					Matrix4x4 matrix = Matrix4x4.TRS(card.transform.position, card.transform.rotation, card.transform.localScale);

					cardData = new CardData();
					cardData.x = (int)card.GetIndex().x;
					cardData.y = (int)card.GetIndex().y;
					cardData.z = (int)card.GetIndex().z;
					cardData.cardNumber = card.cardNumber;
					cardData.cardAbility = card.cardAbility;
					cardData.matrix4x4 = matrix.ToString();
					cardData.moveTurn = card.moveTurn;
					cardData.randomChancePercent = card.randomChancePercent;

					// Bottom cards are stored as x,y,z triples joined by "/", so bottom cards at
					// (0,0,1) and (2,0,1) become "0,0,1/2,0,1".
					string bottomCardInfo = string.Empty;
					for (int k = 0; k < card.GetBottomCardCount(); k++)
					{
						if (string.IsNullOrEmpty(bottomCardInfo))
						{
							bottomCardInfo = string.Format("{0},{1},{2}", card.GetBottomCard(k).GetIndex().x, card.GetBottomCard(k).GetIndex().y, card.GetBottomCard(k).GetIndex().z);
						}
						else
							bottomCardInfo = string.Format("{0}/{1},{2},{3}", bottomCardInfo, card.GetBottomCard(k).GetIndex().x, card.GetBottomCard(k).GetIndex().y, card.GetBottomCard(k).GetIndex().z);
					}
					cardData.bottomCards = bottomCardInfo;

					cards.Add(cardData);
				}
			}
		}

		data.Add("cards", cards);
		string jsonString = JsonWriter.Serialize(data);
		string url = GetTextPath();
		string path = string.Format("{0}/{1}.txt", url, levelIndex);
		File.WriteAllText(path, jsonString);
	}

	/// <summary>
	/// Rebuilds the board from the file for levelIndex. If the file does not exist it returns early
	/// and leaves the current board and settings untouched.
	/// </summary>
	public void LoadLevel()
	{
		cardAbility = CARD_ABILITY.BASE;
		cardNum = CARD_NUM.RANDOM;

		Level level = null;

		// CreateBoard overwrites levelIndex with the next free number, so the requested index is
		// kept here and restored after the board is built.
		int levelIndexTemp = levelIndex;
		string url = null;
		if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
			url = Application.dataPath + "/Data/text/levels/" + levelIndex + ".txt";
		else
			url = Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/levels/" + levelIndex + ".txt";

		FileInfo textInfo = new FileInfo(url);
		if( textInfo.Exists == false )
			return;
		
		using (StreamReader jsonText = new StreamReader( url )) {
			var data = jsonText.ReadToEnd();
			level = JsonReader.Deserialize<Level>( data );
		}

		star1Score = level.star1Score;
		star2Score = level.star2Score;
		star3Score = level.star3Score;
		width = level.width;
		height = level.height;

		levelCost = level.levelCost;
		levelTime = level.levelTime;
		carddeckCount = level.carddeckcount;
		carddeckChancePercent = level.carddeckChancePercent;
		boardChancePercent = level.boardChancePercent;
		jokercardChancePercent = level.jokercardChancePercent;

		// Must run after width and height are copied from the file, because it sizes the grid from
		// them.
		CreateBoard();

		totalCardCount = level.cards.Length;
		textCardCount.text = string.Format("card count : {0}", totalCardCount);
		levelIndex = levelIndexTemp;

		// Cards are created in file order, and references to cards not yet created wait in
		// notFindBottomCardList until those cards appear.
		for (int i = 0; i < level.cards.Length; i++)
		{
			CreateCard(level.cards[i]);
		}
	}

	/// <summary>
	/// Plays what was last saved for levelIndex rather than the board in memory. The play scene
	/// receives the level and a two-slot item array.
	/// </summary>
	public void PlayGame()
	{
		Level level = null;

		string url = null;
		if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
			url = Application.dataPath + "/Data/text/levels/" + levelIndex + ".txt";
		else
			url = Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/levels/" + levelIndex + ".txt";

		FileInfo textInfo = new FileInfo(url);
		if( textInfo.Exists == false )
			return;
				
		using (StreamReader jsonText = new StreamReader( url )) {
			var data = jsonText.ReadToEnd();
			level = JsonReader.Deserialize<Level>( data );
		}

		PlaySceneHandler.ITEM[] initialItem = new PlaySceneHandler.ITEM[2];
		object[] sendParam = new object[2];
		sendParam[0] = level;
		sendParam[1] = initialItem;
		Scene.ChangeTo("PlayScene", sendParam);
	}

	/// <summary>
	/// Builds Pack.txt from PackInfo and the numbered level files. Each pack takes the next run of
	/// file numbers, so with levelcount [3,2] pack 0 reads files 1 to 3 and pack 1 reads files 4
	/// and 5.
	/// </summary>
	public void MakePackage()
	{
		PackInfo info = null;
		string packInfoPath = null;
		if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
			packInfoPath = Application.dataPath + "/Data/text/PackInfo.txt";
		else
			packInfoPath = Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/PackInfo.txt";


		FileInfo textInfo = new FileInfo(packInfoPath);
		if( textInfo.Exists == false )
			return;
				
		using (StreamReader jsonText = new StreamReader( packInfoPath )) {
			var data = jsonText.ReadToEnd();
			info = JsonReader.Deserialize<PackInfo>( data );
		}

		List<Dictionary<string, object>> package = new List<Dictionary<string, object>>();
		Dictionary<string, object> dic = null;
		List<Level> levels = null;

		int firstLevelFile = 1;
		int endLevelFile = 1;
		int levelCount = 0;
		for(int i=0; i<info.names.Length; ++i) {
			dic = new Dictionary<string, object>();
			levels = new List<Level>();

			dic.Add("name",info.names[i]);
			dic.Add("index",i);
			dic.Add("desc",info.desc[i]);
			dic.Add("reward",info.reward[i]);

			// The next pack always starts where this pack's planned range ends, even if a missing
			// file stopped the inner loop early.
			firstLevelFile = endLevelFile;
			endLevelFile = firstLevelFile + info.levelcount[i];

			levelCount=0;
			for(int j=firstLevelFile; j<endLevelFile;++j) {
				string levelInfoPath = null;
				if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
					levelInfoPath = Application.dataPath + "/Data/text/levels/" + j + ".txt";
				else
					levelInfoPath = Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/levels/" + j + ".txt";
				FileInfo levelInfo = new FileInfo(levelInfoPath);
				if (levelInfo.Exists == false)
						break;
				using (StreamReader sr = new StreamReader(levelInfoPath)) {
					var data = sr.ReadToEnd();
					var level = JsonReader.Deserialize<Level>(data);
					level.packIndex = i;
					// Inside the pack, levels are renumbered from 0, and every level takes the
					// pack's cost instead of its own saved levelCost.
					level.levelIndex = levelCount;
					level.levelCost = info.cost[i];
					levelCount++;
					levels.Add(level);
				}
			}

			dic.Add("levels",levels);

			package.Add(dic);
		}

		string jsonString = JsonWriter.Serialize(package);
		string url = null;
		if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
			url = Application.dataPath + "/Data/text/Pack.txt";
		else
			url = Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/Pack.txt";

		File.WriteAllText(url, jsonString);
	}

	/// <summary>
	/// Recreates one saved card and wires its links. It first places the card at the centre of its
	/// 2x2 tile area; the saved matrix then sets its final position and rotation, so positions
	/// changed by dragging in CARD mode come back.
	/// </summary>
	private void CreateCard(CardData data)
	{
		GameObject cardObj = GameObject.Instantiate(prefabCard, cardParent);
		EPrefab.Card card = null;
		if (cardObj != null) {
			cardObj.transform.localPosition = Vector3.zero;
			cardObj.transform.localScale = Vector3.one;
			cardObj.transform.localEulerAngles = Vector3.zero;
			card = cardObj.GetComponent<EPrefab.Card>();
		}

		EPrefab.Tile tile = tileList[data.x + (data.y * tilesWidth)];
		List<EPrefab.Tile> placeArea = GetPlaceArea(tile);

		if (card != null) {

			Vector3 newIndex = new Vector3(data.x, data.y, data.z);

			Vector2 centerPos = Vector2.zero;
			for (int i=0; i<placeArea.Count; ++i) {
				centerPos.x += placeArea[i].transform.position.x;
				centerPos.y += placeArea[i].transform.position.y;
			}
			centerPos /= placeArea.Count;

			// Higher layers get a lower z: layer 3 sits at z = -0.3.
			Vector3 newPosition = new Vector3(centerPos.x, centerPos.y, -newIndex.z*0.1f);

			if ((int)newIndex.z > highestLayer) {
				highestLayer = (int)newIndex.z;
				higherLayer.text = string.Format("Higher Layer : {0}", highestLayer);
			}

			cardObj.transform.position = newPosition;

			card.SetIndex(newIndex);
			CARD_NUM number = (CARD_NUM)System.Enum.Parse(typeof(CARD_NUM), data.cardNumber.ToString());
			CARD_ABILITY ability = (CARD_ABILITY)System.Enum.Parse(typeof(CARD_ABILITY), data.cardAbility.ToString());
			card.SetCard(number);
			card.SetCardAbility(ability);
			card.sBottomCards = data.bottomCards;
			card.moveTurn = data.moveTurn;
			card.randomChancePercent = data.randomChancePercent;
			
			for (int i=0; i<placeArea.Count; ++i) {
				placeArea[i].AddCard(card);
			}
			cardList.Add(card);
		}

		// Split() with no arguments splits on any whitespace, which separates the tab- and
		// newline-separated values written by SaveLevel; only the first 16 tokens are read.
		string[] matrix = data.matrix4x4.Split();
		Matrix4x4 m = new Matrix4x4();
		m.m00 = float.Parse(matrix[0]);
		m.m01 = float.Parse(matrix[1]);
		m.m02 = float.Parse(matrix[2]);
		m.m03 = float.Parse(matrix[3]);
		m.m10 = float.Parse(matrix[4]);
		m.m11 = float.Parse(matrix[5]);
		m.m12 = float.Parse(matrix[6]);
		m.m13 = float.Parse(matrix[7]);
		m.m20 = float.Parse(matrix[8]);
		m.m21 = float.Parse(matrix[9]);
		m.m22 = float.Parse(matrix[10]);
		m.m23 = float.Parse(matrix[11]);
		m.m30 = float.Parse(matrix[12]);
		m.m31 = float.Parse(matrix[13]);
		m.m32 = float.Parse(matrix[14]);
		m.m33 = float.Parse(matrix[15]);

		cardObj.transform.position = m.ExtractPosition();
		cardObj.transform.rotation = m.ExtractRotation();

		// Runs backwards so that RemoveAt does not skip the next pending card. A pending card
		// leaves the list once it has as many bottom cards as references in its string.
		for (int i=notFindBottomCardList.Count-1; i>=0; --i) {
			string[] bottomCardList = notFindBottomCardList[i].sBottomCards.Split('/');
			for (int j=0; j<bottomCardList.Length; ++j) {
				string[] cardIndex = bottomCardList[j].Split(',');
				Vector3 bottomIndex = new Vector3(float.Parse(cardIndex[0]), float.Parse(cardIndex[1]), float.Parse(cardIndex[2]));
				if ((int)bottomIndex.x == (int)card.GetIndex().x
					&& (int)bottomIndex.y == (int)card.GetIndex().y
					&& (int)bottomIndex.z == (int)card.GetIndex().z)
				{
					notFindBottomCardList[i].AddBottomCard(card);
					card.AddTopCard(notFindBottomCardList[i]);
				}
				if (notFindBottomCardList[i].GetBottomCardCount() == bottomCardList.Length)
				{
					notFindBottomCardList.RemoveAt(i);
					break;
				}
			}
		}

		// Resolves this card's own references against cards already created. If any reference
		// cannot be found yet, the card is queued once in notFindBottomCardList to be finished
		// when that card loads.
		if (!string.IsNullOrEmpty(data.bottomCards)) {
			string[] bottomCardList = data.bottomCards.Split('/');
			for (int i=0; i<bottomCardList.Length; ++i) {
				string[] cardIndex = bottomCardList[i].Split(',');
				Vector3 bottomIndex = new Vector3(float.Parse(cardIndex[0]), float.Parse(cardIndex[1]), float.Parse(cardIndex[2]));
				int find = -1;
				for (int j=0; j<cardList.Count; ++j) {
					if ((int)cardList[j].GetIndex().x != (int)bottomIndex.x) continue;
					if ((int)cardList[j].GetIndex().y != (int)bottomIndex.y) continue;
					if ((int)cardList[j].GetIndex().z != (int)bottomIndex.z) continue;
					find = j;
					break;
				}

				if (find >= 0)
				{
					card.AddBottomCard(cardList[find]);
					cardList[find].AddTopCard(card);
				}
				else
				{
					if (!notFindBottomCardList.Contains(card))
						notFindBottomCardList.Add(card);
				}
			}
		}
	}

	// attach card to tile
	private void CreateCard(EPrefab.Tile _tile)
	{
		GameObject cardObj = GameObject.Instantiate(prefabCard, cardParent);
		EPrefab.Card card = null;
		if (cardObj != null) {
			cardObj.transform.localPosition = Vector3.zero;
			cardObj.transform.localScale = Vector3.one;
			cardObj.transform.localEulerAngles = Vector3.zero;
			card = cardObj.GetComponent<EPrefab.Card>();
		}

		List<EPrefab.Tile> placeArea = GetPlaceArea(_tile);
		int newLayer = _tile.GetHeightestLayerIndex() + 1;
		List<EPrefab.Card> topCardList = new List<EPrefab.Card>(); // 겹쳐진 카드의 섬들은 각각의 가장 높은 부분

		for (int i=0; i<placeArea.Count; ++i) {
			if (placeArea[i].GetHeightestLayerIndex() + 1 > newLayer) {
				newLayer = placeArea[i].GetHeightestLayerIndex() + 1;
			}
		}

		for (int i=0; i<placeArea.Count; ++i) {
			EPrefab.Card topCard = placeArea[i].GetHeightestLayerCard();
			if (topCard != null) {
				topCardList.Add(topCard);
			}
		}

		if (card != null) {
			for (int i=0; i<topCardList.Count; ++i) {
				topCardList[i].AddTopCard(card);
				card.AddBottomCard(topCardList[i]);
			}

			// The index keeps the anchor tile's x,y, and SaveLevel relies on that to write the
			// card once.
			Vector3 newIndex = new Vector3(_tile.GetPosition().x, _tile.GetPosition().y, newLayer);

			if (newLayer > highestLayer) {
				highestLayer = newLayer;
				higherLayer.text = string.Format("Higher Layer : {0}", highestLayer);
			}

			Vector2 centerPos = Vector2.zero;
			for (int i=0; i<placeArea.Count; ++i) {
				centerPos.x += placeArea[i].transform.position.x;
				centerPos.y += placeArea[i].transform.position.y;
			}
			centerPos /= placeArea.Count;


			Vector3 newPosition = new Vector3(centerPos.x, centerPos.y, -newIndex.z*0.1f);
			cardObj.transform.position = newPosition;

			card.SetIndex(newIndex);
			// Number and ability come from the current brush fields; cardAbility is set by
			// OnClickCardAbility.
			card.SetCard(cardNum);
			card.SetCardAbility(cardAbility);
			for (int i=0; i<placeArea.Count; ++i) {
				placeArea[i].AddCard(card);
			}

			totalCardCount++;
			textCardCount.text = string.Format("card count : {0}", totalCardCount);
			cardList.Add(card);
		}
	}

	/// <summary>
	/// Only a card with nothing on top of it is removed. It is detached from every tile and from
	/// the link lists of every card on them, and highestLayer is recomputed as the largest
	/// remaining z, which is 0 when no cards are left.
	/// </summary>
	private void RemoveCard(EPrefab.Card _card)
	{
		if (_card.GetTopCardCount() > 0) return;
		for (int i=0; i<tileList.Count; ++i) {
			tileList[i].RemoveCard(_card);
			for (int j=0; j<tileList[i].GetCardCount(); ++j) {
				tileList[i].GetCard(j).RemoveTopCard(_card);
				tileList[i].GetCard(j).RemoveBottomCard(_card);
			}
		}
		cardList.Remove(_card);
		int highest=0;
		for (int i=0; i<cardList.Count; ++i) {
			highest = highest < (int)cardList[i].GetIndex().z ? (int)cardList[i].GetIndex().z : highest;
		}
		highestLayer = highest;
		higherLayer.text = string.Format("Higher Layer : {0}", highestLayer);

		totalCardCount--;
		textCardCount.text = string.Format("card count : {0}", totalCardCount);
		Destroy(_card.gameObject);
	}

	/// <summary>
	/// A card covers this tile plus its right and upper neighbours, so the anchor cannot be in the
	/// last column or row; with tilesWidth 20, x = 19 is refused.
	/// </summary>
	private bool CanPlace(EPrefab.Tile _tile)
	{
		Vector2 tilePos = _tile.GetPosition();
		if (tilePos.x+1 >= tilesWidth || tilePos.y+1 >= tilesHeight) return false;
		return true;
	}

	private void ShowPlaceArea(EPrefab.Tile _tile, bool isShow)
	{
		List<EPrefab.Tile> list = GetPlaceArea(_tile);
		for (int i=0; i<list.Count; ++i) {
			list[i].ChangeState(isShow);
		}
	}

	/// <summary>
	/// Returns the anchor, right, upper and upper-right tiles. With tilesWidth 20 and anchor (3,1),
	/// these are indices 23, 24, 43 and 44. Callers check CanPlace first; without that check, an
	/// anchor in the last column would pick the first tile of the next row.
	/// </summary>
	private List<EPrefab.Tile> GetPlaceArea(EPrefab.Tile _base)
	{
		List<EPrefab.Tile> list = new List<EPrefab.Tile>();
		Vector2 tilePos = _base.GetPosition();
		list.Add(_base);
		list.Add(tileList[(int)(tilePos.x+1) + (int)(tilePos.y * tilesWidth)]);
		list.Add(tileList[(int)(tilePos.x) + (int)((tilePos.y+1) * tilesWidth)]);
		list.Add(tileList[(int)(tilePos.x+1) + (int)((tilePos.y+1) * tilesWidth)]);
		return list;
	}

	/// <summary>
	/// Counts up from 1 and returns the first number with no file, so if files 1, 2 and 4 exist it
	/// returns 3.
	/// </summary>
	private int GetNextLevelIndex()
	{
		int index = 1;
		string url = null;
		if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
			url = Application.dataPath + "/Data/text/levels/" + index + ".txt";
		else
			url = Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/levels/" + index + ".txt";

		FileInfo textInfo = new FileInfo(url);
		while(textInfo.Exists) {
			index++;
			if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
				url = Application.dataPath + "/Data/text/levels/" + index + ".txt";
			else
				url = Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/levels/" + index + ".txt";
			textInfo = new FileInfo(url);
		}
		return index;
	}

	/// <summary>
	/// Folder that SaveLevel writes to, which is also the folder the loaders read levels/{n}.txt
	/// from.
	/// </summary>
	private string GetTextPath()
	{
		string url = null;
		if (string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
			url = Application.dataPath + "/Data/text/levels";
		else
			url = Application.dataPath + "/Data/text/" + DataContainer<Data.Root>.GetPostfix() + "/levels";

		return url;
	}


	#region EventHandler
	// EventHandler
	private void OnTileMouseOverEvent(EPrefab.Tile _tile)
	{
		if (editMode != EDIT_MODE.TILE) return;

		if (CanPlace(_tile)) {
			ShowPlaceArea(_tile, true);
		}
	}

	private void OnTileMouseExitEvent(EPrefab.Tile _tile)
	{
		if (editMode != EDIT_MODE.TILE) return;

		if (CanPlace(_tile)) {
			ShowPlaceArea(_tile, false);
		}
	}

	private void OnTileLeftMouseDownEvent(EPrefab.Tile _tile)
	{
		if (editMode != EDIT_MODE.TILE) return;
		if (isLeftMouseDown) return;
		isLeftMouseDown = true;
	}

	private void OnTileRightMouseDownEvent(EPrefab.Tile _tile)
	{
		if (editMode != EDIT_MODE.TILE) return;
		if (isRightMouseDown) return;
		isRightMouseDown = true;
	}

	/// <summary>
	/// Placement happens on release, only when this handler's own down event set the flag first.
	/// </summary>
	private void OnTileLeftMouseUpEvent(EPrefab.Tile _tile)
	{
		if (editMode != EDIT_MODE.TILE) return;
		if (!isLeftMouseDown) return;
		isLeftMouseDown = false;
		if (CanPlace(_tile)) {
			CreateCard(_tile);
		}
	}

	/// <summary>
	/// Only clears the flag; right-click removal happens on the card's own down event instead.
	/// </summary>
	private void OnTileRightMouseUpEvent(EPrefab.Tile _tile)
	{
		if (editMode != EDIT_MODE.TILE) return;
		if (!isRightMouseDown) return;
		isRightMouseDown = false;
	}

	private void OnCardRightMouseDownEvent(EPrefab.Card _card)
	{
		if (editMode != EDIT_MODE.TILE) return;
		RemoveCard(_card);
	}

	/// <summary>
	/// The clicked item's name must be a CARD_ABILITY member name, or Enum.Parse throws.
	/// </summary>
	private void OnClickCardAbility(tk2dUIItem item)
	{
		CARD_ABILITY ability = (CARD_ABILITY)System.Enum.Parse(typeof(CARD_ABILITY), item.name);
		Debug.Log(ability);
		cardAbility = ability;
	}

	private void OnClickCreateBoard() {
		CreateBoard();
	}

	private void OnClickSaveLevel() {
		SaveLevel();
	}

	private void OnClickPlayGame() {
		PlayGame();
	}

	/// <summary>
	/// Does not go below 1. If the target file is missing, LoadLevel leaves the board unchanged but
	/// levelIndex still moves.
	/// </summary>
	private void OnClickPrevLevel() {
		levelIndex--;
		if (levelIndex <= 0) levelIndex = 1;
		LoadLevel();
	}

	/// <summary>
	/// There is no upper bound. Stepping past the last file keeps the current board under the new
	/// index, so saving then writes it as that new level.
	/// </summary>
	private void OnClickNextLevel() {
		levelIndex++;
		LoadLevel();
	}

	/// <summary>
	/// Drags the card toward the mouse, keeping its own z, if CanMove allows it. The offset passed
	/// to bottom cards comes from the requested goal, whether or not the card itself moved. That
	/// offset is halved unless A is held, so a drag of (2,0) moves the bottom cards by (1,0).
	/// </summary>
	private void OnCardLeftMouseDownEvent(EPrefab.Card _card)
	{
		if (editMode != EDIT_MODE.CARD) return;
		
		Vector3 initialPos = _card.MyTransform.position;
		Vector3 goalPos = cam.ScreenToWorldPoint(Input.mousePosition);
		goalPos = new Vector3(goalPos.x, goalPos.y, _card.MyTransform.localPosition.z);
		Vector3 dir = (goalPos - _card.MyTransform.position).normalized;
		bool canMove = CanMove(_card, goalPos, dir);
		if (canMove) {
			_card.MyTransform.position = goalPos;
		}
		Vector3 dist = goalPos - initialPos;
		if (!Input.GetKey(KeyCode.A)) {
			dist = new Vector3(dist.x * 0.5f, dist.y * 0.5f, dist.z);
		}
	
		if (_card.GetBottomCardCount() > 0) {
			if (_card.isMoveWithChild || Input.GetKey(KeyCode.A)) {
				MoveWithBottomCards(_card, dist);
			}
		}
	}

	/// <summary>
	/// Moves every bottom card by _dir and recurses downward, halving the offset again at each
	/// level unless A is held, so offsets go 1, then 0.5. Holding W skips bottom cards that have no
	/// bottom cards of their own.
	/// </summary>
	private void MoveWithBottomCards(EPrefab.Card _card, Vector3 _dir)
	{
		for (int i=0; i<_card.GetBottomCardCount(); ++i) {
			EPrefab.Card bottomCard = _card.GetBottomCard(i);
			if (Input.GetKey(KeyCode.W) && bottomCard.GetBottomCardCount() <= 0) continue;
			Vector3 initialPos = bottomCard.MyTransform.position;
			Vector3 goalPos = new Vector3(initialPos.x + _dir.x, initialPos.y + _dir.y, initialPos.z);

			Vector3 dir = (goalPos - initialPos).normalized;
			bool canMove = CanMove(bottomCard, goalPos, dir);
			if (canMove) {
				bottomCard.MyTransform.position = goalPos;
			}
			if (bottomCard.GetBottomCardCount() > 0) {
				Vector3 dist = _dir;
				if (!Input.GetKey(KeyCode.A)) {
					dist = new Vector3(_dir.x * 0.5f, _dir.y * 0.5f, _dir.z);
				}
				MoveWithBottomCards(bottomCard, dist);
			}
		}
	}

	/// <summary>
	/// Refuses a move that would take the card more than 2 units in x or 3 units in y past any of
	/// its bottom cards, but only in the direction of travel. With a bottom card at x = 5, a goal
	/// of x = 7.5 is refused when moving right but allowed when moving left. A card with no bottom
	/// cards can always move.
	/// </summary>
	private bool CanMove(EPrefab.Card _card, Vector3 _goal, Vector3 _dir)
	{
		float goalX = _goal.x;
		float goalY = _goal.y;

		for (int i=0; i<_card.GetBottomCardCount(); ++i) {
			EPrefab.Card bottomCard = _card.GetBottomCard(i);
			float bottomX = bottomCard.MyTransform.position.x;
			float bottomY = bottomCard.MyTransform.position.y;

			if (goalX > bottomX+2 && _dir.x > 0) return false;
			if (goalX < bottomX-2 && _dir.x < 0) return false;
			if (goalY > bottomY+3 && _dir.y > 0) return false;
			if (goalY < bottomY-3 && _dir.y < 0) return false;
		}

		return true;
	}
	#endregion
}
