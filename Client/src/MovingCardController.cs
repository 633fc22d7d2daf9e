/*
 * Animates server card moves one at a time through a queue. MoveCard turns a CardMove into one
 * MovingCard entry per card. The source is either a pile card (base, drop) or cards inside a
 * holder, and the target is a holder or the drop pile. MoveNext takes the next entry and removes
 * the card from its source holder. It adds a hidden card to the target holder and puts the single
 * shared movingCard sprite on the source. Update steps the sprite toward the target, and on
 * arrival it reveals the target card and starts the next entry. The moving flag keeps flights one
 * at a time, so moves that arrive mid-flight are only appended.
 */
using static SymeRix.Event.Game.CardTarget;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MovingCardController : MonoBehaviour
{
	/// <summary>
	/// One queued flight: the data shown during flight (null when hidden), the visual start and end
	/// cards, and the holders to remove from and add to.
	/// </summary>
	private class MovingCard
    {
		public SymeRix.Card cardData;
		public Card sourceCard;
		public Card targetCard;
		public CardHolder sourceCardHolder;
		public CardHolder targetCardHolder;
	}

	/// <summary>
	/// The single sprite reused for every flight.
	/// </summary>
	public Card movingCard;
	public float movingSpeed;

	/// <summary>
	/// Set per flight to distance × movingSpeed, so each flight lasts about 1/movingSpeed seconds
	/// whatever the distance; movingSpeed 2 gives half a second.
	/// </summary>
	private float currentMovingSpeed;

	private bool moving;
	private SymeRix.Card cardData;
	private Card targetCard;
	private Vector2 targetPosition;
	private Vector2 targetDirection;

	private List<MovingCard> movingCardsList;

	private GameScene gameScene;

	void Start()
    {
		movingCardsList = new List<MovingCard>();
		// GameScene must sit on the same GameObject; it supplies the piles and player tables.
		gameScene = GetComponent<GameScene>();
    }

	void Update()
	{
		if (moving)
		{
			float distance = Vector2.Distance(movingCard.transform.position, targetPosition);
			Vector2 step = targetDirection * currentMovingSpeed * Time.deltaTime;
			// Snaps when the remaining distance is no more than the next step, so the sprite never
			// overshoots; it is then hidden instead of placed exactly.
			if (distance > step.magnitude)
			{
				movingCard.transform.position += new Vector3(step.x, step.y);
			}
			else
			{
				// targetCard is either the placeholder hidden in MoveNext or the drop pile card,
				// and it is shown and given data only on arrival.
				if (targetCard != null)
				{
					targetCard.gameObject.SetActive(true);
					targetCard.SetCard(cardData);
				}
				moving = false;
				movingCard.gameObject.SetActive(false);
				Debug.Log("Finished moving card " + (targetCard == null ? "null" : (targetCard.CardData == null ? "null" : "" + targetCard.CardData.id)));
				// Chains into the next queued flight in the same frame; MoveNext sets moving back
				// to true if entries remain.
				MoveNext();
			}
		}
	}

	public void MoveCard(SymeRix.Event.Game.Event.CardMove cardMove)
	{
		List<Card> sourceCards = null;
		List<SymeRix.Card> cardsData = null;
		int cardCount = 0;
		CardHolder targetCardHolder = null, sourceCardHolder = null;
		Card sourceCard = null, targetCard = null;

		PlayerTable playerTable = gameScene.GetPlayerTable(cardMove.cardSource.playerId);
		switch (cardMove.cardSource.targetType)
		{
			case CardTargetType.BASE:
				sourceCard = gameScene.baseCard;
				// When the server sends no card data (hidden cards), only cardCount is used and
				// each flight shows null data; otherwise there is one flight per listed card.
				if (cardMove.cards.Count < 1)
				{
					cardCount = cardMove.cardCount;
				}
				else
				{
					cardsData = cardMove.cards;
				}
				break;
			case CardTargetType.DROP:
				sourceCard = gameScene.dropCard;
				if (cardMove.cards.Count < 1)
				{
					cardCount = cardMove.cardCount;
				}
				else
				{
					cardsData = cardMove.cards;
				}
				break;
			case CardTargetType.HAND:
				sourceCardHolder = playerTable.handCardHolder;
				// An opponent's hand cards have no local data, so it takes as many cards as the
				// larger of cardCount and cards.Count and pairs revealed data by index; with
				// cardCount 3 and one listed card, three cards fly and only the first shows the
				// revealed data.
				if (cardMove.cardSource.playerId != gameScene.OwnPlayerTable.PlayerId)
				{
					sourceCards = playerTable.handCardHolder.GetCards(cardMove.cardCount < cardMove.cards.Count ? cardMove.cards.Count : cardMove.cardCount);
					if (cardMove.cards != null)
					{
						cardsData = new List<SymeRix.Card>();
						foreach (var card in cardMove.cards)
						{
							cardsData.Add(card);
						}
						if (cardsData.Count != cardMove.cards.Count)
						{
							Debug.LogError("Got less/more cards from player than server send");
						}
					}
				}
				else
				{
					// Own hand cards are looked up by their data.
					sourceCards = playerTable.handCardHolder.GetCards(cardMove.cards);
				}
				break;
			case CardTargetType.TABLE:
				sourceCardHolder = playerTable.tableCardHolder;
				sourceCards = playerTable.tableCardHolder.GetCards(cardMove.cards);
				break;
			case CardTargetType.SELECT_LIST:
				sourceCardHolder = gameScene.selectListcardHolder;
				sourceCards = gameScene.selectListcardHolder.GetCards(cardMove.cards);
				// If none of the listed cards is in the selection list, the flight starts from the
				// base pile as for a BASE source.
				if (sourceCards.Count == 0)
				{
					sourceCard = gameScene.baseCard;
					if (cardMove.cards.Count < 1)
					{
						cardCount = cardMove.cardCount;
					}
					else
					{
						cardsData = cardMove.cards;
					}
				}
				break;
		}

		playerTable = gameScene.GetPlayerTable(cardMove.cardTarget.playerId);
		// Other target types leave both target fields null, while MoveNext needs a target holder
		// whenever targetCard is null.
		switch (cardMove.cardTarget.targetType)
		{
			case CardTargetType.HAND:
				targetCardHolder = playerTable.handCardHolder;
				break;
			case CardTargetType.TABLE:
				targetCardHolder = playerTable.tableCardHolder;
				break;
			case CardTargetType.DROP:
				targetCard = gameScene.dropCard;
				break;
		}

		// For holder sources, each source card gets one entry, using data from cardsData by index
		// or else the card's own CardData.
		if (sourceCard == null)
        {
			int i = 0;
			foreach (var card in sourceCards)
			{
				MovingCard movingCard = new MovingCard
				{
					cardData = (cardsData != null && cardsData.Count > i) ? cardsData[i] : card.CardData,
					sourceCard = card,
					targetCard = targetCard,
					sourceCardHolder = sourceCardHolder,
					targetCardHolder = targetCardHolder
				};
				i++;
				movingCardsList.Add(movingCard);
			}
		}
		else
        {
			// Count-only pile moves produce face-down flights.
			if (cardCount > 0)
            {
				for (int i = 0; i < cardCount; i++)
				{
					MovingCard movingCard = new MovingCard
					{
						cardData = null,
						sourceCard = sourceCard,
						targetCard = targetCard,
						sourceCardHolder = sourceCardHolder,
						targetCardHolder = targetCardHolder
					};
					movingCardsList.Add(movingCard);
				}
			}
            else
            {
				foreach (var card in cardsData)
				{
					MovingCard movingCard = new MovingCard
					{
						cardData = card,
						sourceCard = sourceCard,
						targetCard = targetCard,
						sourceCardHolder = sourceCardHolder,
						targetCardHolder = targetCardHolder
					};
					movingCardsList.Add(movingCard);
				}
			}
        }

		// Starts only when idle; otherwise the entries wait for the current flight to end.
		TryMoveNext();
	}

	private void TryMoveNext()
    {
		if (!moving)
        {
			MoveNext();
        }
    }

	private void MoveNext()
    {
		if (movingCardsList.Count < 1)
        {
			moving = false;
			return;
        }

		moving = true;

		MovingCard movingCard = movingCardsList[0];
		// Entries leave in the order they were added.
		movingCardsList.Remove(movingCard);

		Debug.Log("Start moving card " + (movingCard.cardData == null ? "null" : "" + movingCard.cardData.id));

		if (movingCard.sourceCardHolder != null)
		{
			// Opponent hand holders remove an unspecified card because their cards carry no known
			// data; other holders remove the matching card.
			if(movingCard.sourceCardHolder.cardTargetType == CardTargetType.HAND && movingCard.sourceCardHolder != gameScene.OwnPlayerTable.handCardHolder)
            {
				movingCard.sourceCardHolder.RemoveCard();
            }
            else
            {
				movingCard.sourceCardHolder.RemoveCard(movingCard.cardData);
			}
		}

		if (movingCard.targetCard == null)
		{
			// The same split applies when adding: an opponent's hand gets a blank card.
			// RefreshCards runs before the position is read below, so the flight aims at the
			// card's refreshed place.
			if (movingCard.targetCardHolder.cardTargetType == CardTargetType.HAND && movingCard.targetCardHolder != gameScene.OwnPlayerTable.handCardHolder)
			{
				targetCard = movingCard.targetCardHolder.AddCard();
			}
			else
			{
				targetCard = movingCard.targetCardHolder.AddCard(movingCard.cardData);
			}
			movingCard.targetCardHolder.RefreshCards();
			targetCard.gameObject.SetActive(false);
		}
		else
		{
			targetCard = movingCard.targetCard;
		}

		cardData = movingCard.cardData;
		targetPosition = targetCard.transform.position;
		if (movingCard.sourceCard == null)
        {
			Debug.LogWarning("Moving source card missing and is null");
			// A missing source falls back to the base pile so the flight still has a start point.
			movingCard.sourceCard = gameScene.baseCard;
		}
		targetDirection = (targetCard.transform.position - movingCard.sourceCard.transform.position).normalized;

		// Copying the source's position and scale makes the flight start looking like the source
		// card.
		this.movingCard.transform.position = movingCard.sourceCard.transform.position;
		this.movingCard.transform.localScale = movingCard.sourceCard.transform.localScale;
		this.movingCard.gameObject.SetActive(true);
		this.movingCard.SetCard(movingCard.cardData);
		this.currentMovingSpeed = Vector2.Distance(this.movingCard.transform.position, targetPosition) * movingSpeed;
	}

}
