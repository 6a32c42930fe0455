using System;
using System.Collections.Generic;
using UnityEngine;

namespace EPrefab
{
	/// <summary>One grid cell of the level editor and the cards that cover it.</summary>
	public class Tile : MonoBehaviour
	{
		public static event Action<Tile> OnMouseOverEvent;
		public static event Action<Tile> OnMouseExitEvent;
		public static event Action<Tile> OnLeftMouseDownEvent;
		public static event Action<Tile> OnRightMouseDownEvent;
		public static event Action<Tile> OnLeftMouseUpEvent;
		public static event Action<Tile> OnRightMouseUpEvent;

		private readonly List<Card> cards = new List<Card>();
		private Vector2 position;

		public void Init()
		{
			cards.Clear();
		}

		public void SetInfo(int x, int y)
		{
			position = new Vector2(x, y);
		}

		public Vector2 GetPosition()
		{
			return position;
		}

		public Vector3 GetSize()
		{
			return Vector3.one;
		}

		public void ChangeState(bool highlighted)
		{
		}

		public void ShowCardInLayer(int layer)
		{
		}

		public int GetCardCount()
		{
			return cards.Count;
		}

		public Card GetCard(int index)
		{
			return cards[index];
		}

		public int GetHeightestLayerIndex()
		{
			return -1;
		}

		public Card GetHeightestLayerCard()
		{
			return null;
		}

		public void AddCard(Card card)
		{
			cards.Add(card);
		}

		public void RemoveCard(Card card)
		{
			cards.Remove(card);
		}
	}
}
