/*
 * Asset that pairs one card type with a list of name strings.
 */
using System.Collections.Generic;
using SymeRix;
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/CharacterList", order = 1)]
public class CharacterList : ScriptableObject
{
    public SymeRix.Card.CardType cardType;
    public List<string> name;
}
