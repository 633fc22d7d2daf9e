/*
 * Shows a character as a Card by wrapping its id, name and text in a character-type SymeRix.Card,
 * then swapping in the character frame and showing one life sprite per point of life.
 */
using SymeRix;
using SymeRix.Event.Game;
using UnityEngine;

public class Character : Card
{
    public SpriteRenderer[] lifes;
    public int characterLife;
    public string charaterName;

    private SymeRix.Character character;

    public void SetCard(SymeRix.Character character)
    {
        this.character = character;
        this.characterLife = character.life;
        this.charaterName = character.name;
        SymeRix.Card card = new SymeRix.Card()
        {
            id = character.id,
            name = character.name,
            type = SymeRix.Card.CardType.CHARACTER_CARD,
            text = character.text
        };

        // This overload reuses the player id stored by an earlier three-argument call, or -1.
        base.SetCard(card, CardTarget.CardTargetType.CHARACTER);

        cardImageSpriteRenderer.sprite = StreamingAssetsManager.GetCharacterImage(character.name.ToLower());

        spriteRenderer.sprite = StreamingAssetsManager.GetCharacterCard();

        // Life sprites are loaded only once, detected by the first slot having no sprite.
        if (lifes[0].sprite == null)
        {
            for (int i = 0; i < lifes.Length; i++)
            {
                lifes[i].sprite = StreamingAssetsManager.GetLife();
            }
        }

        for (int i = 0; i < lifes.Length; i++)
        {
            // With life 3 and five slots, slots 0 to 2 are shown; a life of zero or less shows
            // none.
            lifes[i].gameObject.SetActive(i < character.life);
        }
    }

    public SymeRix.Character GetCharacter()
    {
        return this.character;
    }

    public override void SetSortingOrder(int sortingOrder)
    {
        base.SetSortingOrder(sortingOrder);
        for(int i = 0; i < lifes.Length; i++)
        {
            lifes[i].sortingOrder = sortingOrder + 3;
        }
    }
}
