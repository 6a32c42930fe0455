using System;
using System.Collections.Generic;
using UnityEngine;

namespace EPrefab
{
	/// <summary>A card placed in the level editor, with the cards under and over it.</summary>
	public class Card : MonoBehaviour
	{
		public static event Action<Card> OnRightMouseDownEvent;
		public static event Action<Card> OnLeftMouseDownEvent;

		public int cardNumber;
		public int cardAbility;
		public int moveTurn;
		public int randomChancePercent;
		public string sBottomCards;
		public bool isMoveWithChild;

		private readonly List<Card> bottomCards = new List<Card>();
		private readonly List<Card> topCards = new List<Card>();
		private Vector3 index;

		public Transform MyTransform { get { return transform; } }

		public Vector3 GetIndex()
		{
			return index;
		}

		public void SetIndex(Vector3 newIndex)
		{
			index = newIndex;
		}

		public void SetCard(EditorSceneHandler.CARD_NUM num)
		{
			cardNumber = (int)num;
		}

		public void SetCardAbility(EditorSceneHandler.CARD_ABILITY ability)
		{
			cardAbility = (int)ability;
		}

		public int GetBottomCardCount() { return bottomCards.Count; }
		public Card GetBottomCard(int i) { return bottomCards[i]; }
		public void AddBottomCard(Card card) { bottomCards.Add(card); }
		public void RemoveBottomCard(Card card) { bottomCards.Remove(card); }
		public int GetTopCardCount() { return topCards.Count; }
		public void AddTopCard(Card card) { topCards.Add(card); }
		public void RemoveTopCard(Card card) { topCards.Remove(card); }
	}
}
