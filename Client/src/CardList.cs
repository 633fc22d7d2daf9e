/*
 * Asset that describes one card type and, for each card, its name, its text, four integer lists
 * and two lists of action strings.
 */
using System.Collections.Generic;
using SymeRix;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/CardList", order = 1)]
public class CardList : ScriptableObject
{
    [System.Serializable]
    public class Card
    {
        public string name;
        public string text;
        public List<int> hearts;
        public List<int> tiles;
        public List<int> clovers;
        public List<int> pikes;
        public List<string> actions;

        public List<string> secondActions;
    }

    /// <summary>
    /// One card type applies to every entry in cards.
    /// </summary>
    public SymeRix.Card.CardType cardType;
    public List<Card> cards;
}
