/*
 * Lays out a row of Card instances inside a width by height box whose lower-left corner is the
 * object's origin. The Set and Add methods instantiate the cardObject prefab as children, give
 * each one the holder's target type and player id, append it to cards and rerun RefreshCards,
 * which recomputes scale, spacing and sorting order for the whole row. The single-card AddCard
 * overloads skip that relayout, so callers must call RefreshCards afterwards. Lookups match on
 * Card.Id, and every face-down card has id 0.
 */
using System.Collections.Generic;
using SymeRix.Event.Game;
using UnityEngine;

public class CardHolder : MonoBehaviour
{
    public enum Align
    {
        LEFT,
        CENTER
    }

    public GameObject backgroundImage;

    public GameObject cardObject;
    public float height;
    public float width;
    public float gap;
    public Align align;
    public CardTarget.CardTargetType cardTargetType;


    /// <summary>
    /// Shared with CharacterHolder; list order is the left-to-right order on screen and the order
    /// in which sorting values are handed out.
    /// </summary>
    internal List<Card> cards = new List<Card>();

    /// <summary>
    /// Width of one card in local units: the card outline is 1 by 1.5 at scale 1, so height / 1.5
    /// makes a card exactly as tall as the holder.
    /// </summary>
    private float scale;
    private int playerId;

    /// <summary>
    /// The one card currently glowing through SelectCard, or null.
    /// </summary>
    private Card highlightCard;

    private Transform backgroundImageTransform;

    void Awake()
    {
        backgroundImageTransform = backgroundImage.transform;
    }

    void Start()
    {
        scale = height / 1.5f;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, new Vector2(transform.position.x + width, transform.position.y));
        Gizmos.DrawLine(transform.position, new Vector2(transform.position.x, transform.position.y + height));
        Gizmos.DrawLine(new Vector2(transform.position.x + width, transform.position.y), new Vector2(transform.position.x + width, transform.position.y + height));
        Gizmos.DrawLine(new Vector2(transform.position.x, transform.position.y + height), new Vector2(transform.position.x + width, transform.position.y + height));
    }

    public void SelectCard(int cardId, Color color)
    {
        var card = GetCardById(cardId);
        Debug.Log(string.Format("Selecing card with id {0} - {1}", card.Id, cardId));

        // Selecting the already highlighted card returns early, so a new color for it is not
        // applied.
        if (highlightCard == card)
        {
            return;
        }

        if (highlightCard != null)
        {
            highlightCard.SelectCard(false);
        }

        highlightCard = card;
        card.SelectCard(true, color);
    }

    /// <summary>
    /// Only cards created after this call receive the new player id; existing cards keep theirs.
    /// </summary>
    public void SetPlayerId(int playerId)
    {
        this.playerId = playerId;
    }

    public void SetCards(int count)
    {
        ClearCards();
        AddCards(count);
    }

    public void ClearCards()
    {
        foreach(var card in cards)
        {
            // Destroy removes the objects at the end of the frame, but the list is emptied at
            // once, so layout and lookups stop seeing them immediately.
            Destroy(card.gameObject);
        }
        cards.Clear();
    }

    public void SetCards(List<SymeRix.Card> cards)
    {
        ClearCards();
        AddCards(cards);
    }

    public void AddCards(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Card card = Object.Instantiate(cardObject, this.transform).GetComponent<Card>();
            card.SetHidden(true);
            card.SetCardSelect(cardTargetType, playerId);
            cards.Add(card);
        }
        RefreshCards();
    }

    public void AddCards(List<SymeRix.Card> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            Card card = Object.Instantiate(cardObject, this.transform).GetComponent<Card>();
            card.SetCard(cards[i], cardTargetType, playerId);
            this.cards.Add(card);
        }
        RefreshCards();
    }
    public Card AddCard(SymeRix.Card card)
    {
        Card cardObject = Object.Instantiate(this.cardObject, this.transform).GetComponent<Card>();
        cardObject.SetCard(card, cardTargetType, playerId);
        cards.Add(cardObject);
        return cardObject;
    }

    public Card AddCard()
    {
        Card card = Object.Instantiate(cardObject, this.transform).GetComponent<Card>();
        card.SetHidden(true);
        card.SetCardSelect(cardTargetType, playerId);
        cards.Add(card);
        return card;
    }

    /// <summary>
    /// Removes the leftmost card; the holder must not be empty.
    /// </summary>
    public void RemoveCard()
    {
        Destroy(cards[0].gameObject);
        cards.RemoveAt(0);
        RefreshCards();
    }

    public void RemoveCard(SymeRix.Card card)
    {
        Card toRemove = null;
        foreach (var c in cards)
        {
            // Matches by reference to the same SymeRix.Card object, not by id as RemoveCards
            // does.
            if (c.CardData == card)
            {
                toRemove = c;
                break;
            }
        }

        if (toRemove != null)
        {
            cards.Remove(toRemove);
            Destroy(toRemove.gameObject);
            RefreshCards();
        }
    }

    /// <summary>
    /// Removes cards from the front of the row; count must not exceed the number of cards.
    /// </summary>
    public void RemoveCards(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Destroy(cards[0].gameObject);
            cards.RemoveAt(0);
        }
        RefreshCards();
    }

    /// <summary>
    /// Matches by id, so an entry with id 0 matches every face-down card.
    /// </summary>
    public void RemoveCards(List<SymeRix.Card> cardsList)
    {
        List<Card> cardsToRemove = new List<Card>();

        foreach (var card in cards)
        {
            foreach (var c in cardsList)
            {
                if (card.Id == c.id)
                {
                    cardsToRemove.Add(card);
                }
            }
        }

        foreach (var card in cardsToRemove)
        {
            cards.Remove(card);
            Destroy(card.gameObject);
        }

        RefreshCards();
    }

    /// <summary>
    /// Returns the last count cards, newest first, without removing them: with five cards and count
    /// 2 it returns cards[4] then cards[3]. Asking for more cards than the holder has logs an error
    /// and returns every card.
    /// </summary>
    public List<Card> GetCards(int count)
    {
        List<Card> usedCards = new List<Card>();
        for (int i = this.cards.Count - 1; i > this.cards.Count - count - 1; i--)
        {
            if (i < 0)
            {
                Debug.LogError("Removing more cards than have in hand! Want remove: " + count + " but card count is: " + this.cards.Count);
                break;
            }

            usedCards.Add(this.cards[i]);
        }
        return usedCards;
    }

    public List<Card> GetCards(List<SymeRix.Card> cardsList)
    {
        List<Card> usedCards = new List<Card>();

        foreach (var card in this.cards)
        {
            foreach(var c in cardsList)
            {
                if (card.Id == c.id)
                {
                    usedCards.Add(card);
                }
            }
        }

        return usedCards;
    }

    public void RefreshCards()
    {
        scale = height / 1.5f;

        //set background
        if (backgroundImage != null)
        {
            // The background is centered in the box and scaled in proportion to the box size.
            backgroundImageTransform.localPosition = new Vector2(width, height) / 2;
            backgroundImageTransform.localScale = new Vector2(width, height) * 3.125f;
        }

        if (cards.Count < 1)
        {
            return;
        }
        float cardGap = gap * scale;
        float posGap = scale + cardGap;
        float objectWidth = cards.Count * scale;
        float startPos = 0;
        // When cards at full spacing would overflow the width, they overlap instead. The step
        // becomes scale * (width - scale) / (objectWidth - scale), which puts the last card's
        // right edge exactly at width. With height 3 (scale 2), width 10, gap 0.1 and six cards,
        // 13 units are needed, so the step is 1.6 and the last card ends at 10.
        if (width < objectWidth + ((cards.Count - 1) * cardGap))
        {
            float z = (width - scale) / (objectWidth - scale);
            posGap = scale * z;
        }
        else
        {
            // Centering applies only when the row fits; an overflowing row always starts at the
            // left edge.
            if (this.align == Align.CENTER)
            {
                startPos = width / 2 - (objectWidth + (cards.Count - 1) * cardGap) / 2;
            }
        }
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].gameObject.transform.localScale = new Vector2(scale, scale);
            // x is the card's center, y of scale * 0.75 is half a card's height so the cards sit
            // on the bottom edge, and z of -i brings later cards toward the camera.
            cards[i].transform.localPosition = new Vector3(startPos + scale * 0.5f + posGap * i, scale * 0.75f, -1 * i);
            // Steps of 3 give each card its own band of orders, so later cards draw over earlier
            // ones.
            cards[i].SetSortingOrder(i * 3);
        }
    }

    /// <summary>
    /// Returns the first card with this id, or null.
    /// </summary>
    public Card GetCardById(int id)
    {
        foreach(var card in cards)
        {
            if (card.Id == id)
            {
                return card;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the live list, so changes made through it affect the holder directly.
    /// </summary>
    public List<Card> GetAllCards()
    {
        return cards;
    }
}
