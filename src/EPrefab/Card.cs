using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace EPrefab
{
	/// <summary>
	/// A card placed in the level editor, with the cards under and over it. While the pointer is over
	/// it, a held left button raises the left press every frame (so the editor can drag the card) and
	/// a right press raises the right press once.
	/// </summary>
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

		// The card's rank and ability, as the editor shows them.
		[SerializeField] private TextMeshPro textNumber;
		[SerializeField] private TextMeshPro textAbility;

		private readonly List<Card> bottomCards = new List<Card>();
		private readonly List<Card> topCards = new List<Card>();
		private Vector3 index;
		private Transform myTransform;

		public Transform MyTransform
		{
			get
			{
				if (myTransform == null) myTransform = transform;
				return myTransform;
			}
		}

		/// <summary>The tile (x, y) the card's 2x2 block starts at, and its layer (z).</summary>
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
			textNumber.text = num.ToString();
		}

		public void SetCardAbility(EditorSceneHandler.CARD_ABILITY ability)
		{
			cardAbility = (int)ability;
			textAbility.text = ability.ToString();
		}

		public int GetBottomCardCount() { return bottomCards.Count; }
		public Card GetBottomCard(int i) { return bottomCards[i]; }
		public void RemoveBottomCard(Card card) { bottomCards.Remove(card); }
		public int GetTopCardCount() { return topCards.Count; }
		public void RemoveTopCard(Card card) { topCards.Remove(card); }

		public void AddBottomCard(Card card)
		{
			if (!bottomCards.Contains(card)) bottomCards.Add(card);
		}

		public void AddTopCard(Card card)
		{
			if (!topCards.Contains(card)) topCards.Add(card);
		}

		private void OnMouseOver()
		{
			if (Input.GetMouseButton(0) && OnLeftMouseDownEvent != null) OnLeftMouseDownEvent(this);
			if (Input.GetMouseButtonDown(1) && OnRightMouseDownEvent != null) OnRightMouseDownEvent(this);
		}
	}
}
