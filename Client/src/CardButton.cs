/*
 * Builds a fresh card from the stored list entry and card type when clicked, and hands it to the
 * shared card view for display.
 */
using UnityEngine;
using SymeRix;

public class CardButton : MonoBehaviour
{
    public SymeRix.Card.CardType cardType;
    public CardList.Card cardData;

    public Card card;

    public void Clicked()
    {
        SymeRix.Card showCard = new SymeRix.Card();
        showCard.type = cardType;
        showCard.name = cardData.name;
        showCard.text = cardData.text;
        showCard.actions = cardData.actions;
        showCard.secondActions = cardData.secondActions;

        card.SetCard(showCard);
    }
}
