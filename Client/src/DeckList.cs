/*
 * Asset that groups a named deck's character and black-card name lists with its base, blue and
 * green card lists.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/DeckList", order = 1)]
public class DeckList : ScriptableObject
{
    public string name;
    public CharacterList characters;
    public CharacterList blackCards;
    public CardList baseCards;
    public CardList blueCards;
    public CardList greenCards;
}
