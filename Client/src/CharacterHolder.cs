/*
 * Fills the holder with one Character per entry from a prefab that carries a Character component;
 * these cards take the CHARACTER target, not the holder's target type.
 */
using SymeRix;
using System.Collections.Generic;
using UnityEngine;

public class CharacterHolder : CardHolder
{
    public void SetCharacters(List<SymeRix.Character> characters)
    {
        ClearCards();

        foreach (var character in characters)
        {
            Character characterObject = Object.Instantiate(this.cardObject, this.transform).GetComponent<Character>();
            characterObject.SetCard(character);
            this.cards.Add(characterObject);
        }
        RefreshCards();
    }
}
