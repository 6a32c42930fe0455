using System;
using System.Collections.Generic;
using UnityEngine;

namespace EPrefab
{
	/// <summary>
	/// One grid cell of the level editor and the cards that cover it, kept from the lowest layer to
	/// the highest. Its mouse messages are raised as static events for the editor: the left button
	/// through OnMouseDown/OnMouseUp, the right button while the pointer is over it.
	/// </summary>
	public class Tile : MonoBehaviour
	{
		public static event Action<Tile> OnMouseOverEvent;
		public static event Action<Tile> OnMouseExitEvent;
		public static event Action<Tile> OnLeftMouseDownEvent;
		public static event Action<Tile> OnRightMouseDownEvent;
		public static event Action<Tile> OnLeftMouseUpEvent;
		public static event Action<Tile> OnRightMouseUpEvent;

		// The placement highlight, shown while a card would go on this tile.
		[SerializeField] private tk2dSprite highlight;

		private readonly List<Card> cards = new List<Card>();
		private Vector2 position;

		private void Awake()
		{
			highlight.gameObject.SetActive(false);
		}

		public void Init()
		{
			cards.Clear();
			ChangeState(false);
		}

		public void SetInfo(int x, int y)
		{
			position = new Vector2(x, y);
		}

		public Vector2 GetPosition()
		{
			return position;
		}

		/// <summary>The tile's size in world units; a card covers 2x2 tiles.</summary>
		public Vector3 GetSize()
		{
			return Vector3.one;
		}

		public void ChangeState(bool highlighted)
		{
			highlight.gameObject.SetActive(highlighted);
		}

		/// <summary>Shows only the cards of the given layer on this tile.</summary>
		public void ShowCardInLayer(int layer)
		{
			for (int i = 0; i < cards.Count; ++i)
			{
				cards[i].gameObject.SetActive((int)cards[i].GetIndex().z == layer);
			}
		}

		public int GetCardCount()
		{
			return cards.Count;
		}

		public Card GetCard(int index)
		{
			return cards[index];
		}

		/// <summary>The layer of the topmost card, or -1 when the tile is empty.</summary>
		public int GetHeightestLayerIndex()
		{
			if (cards.Count == 0) return -1;
			return (int)cards[cards.Count - 1].GetIndex().z;
		}

		public Card GetHeightestLayerCard()
		{
			if (cards.Count == 0) return null;
			return cards[cards.Count - 1];
		}

		/// <summary>Adds the card above every card of its layer or lower.</summary>
		public void AddCard(Card card)
		{
			if (cards.Contains(card)) return;
			int i = cards.Count;
			while (i > 0 && cards[i - 1].GetIndex().z > card.GetIndex().z) --i;
			cards.Insert(i, card);
		}

		public void RemoveCard(Card card)
		{
			cards.Remove(card);
		}

		private void OnMouseOver()
		{
			if (OnMouseOverEvent != null) OnMouseOverEvent(this);
			if (Input.GetMouseButtonDown(1) && OnRightMouseDownEvent != null) OnRightMouseDownEvent(this);
			if (Input.GetMouseButtonUp(1) && OnRightMouseUpEvent != null) OnRightMouseUpEvent(this);
		}

		private void OnMouseExit()
		{
			if (OnMouseExitEvent != null) OnMouseExitEvent(this);
		}

		private void OnMouseDown()
		{
			if (OnLeftMouseDownEvent != null) OnLeftMouseDownEvent(this);
		}

		private void OnMouseUp()
		{
			if (OnLeftMouseUpEvent != null) OnLeftMouseUpEvent(this);
		}
	}
}
