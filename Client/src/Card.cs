/*
 * Renders one game card as a stack of sprites and TextMeshPro text, and keeps the selection
 * descriptor that identifies the card to the rest of the client. SetCard fills the face from a
 * SymeRix.Card: a base texture by type, artwork by lower-cased name, the rank, the translated
 * name, and either translated rule text or action icons through CardActions children. A hidden
 * card shows only the back and ignores SetCard. SetSortingOrder stacks the layers from the glow
 * upward, and the glow object's active flag doubles as the selection state.
 */
using SymeRix;
using SymeRix.Event.Game;
using SymeRix.Event.Game.Select;
using TMPro;
using UnityEngine;

public class Card : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public SpriteRenderer cardImageSpriteRenderer;
    public SpriteRenderer cardSymbolSpriteRenderer;
    public SpriteRenderer andSpriteRenderer;
    public SpriteRenderer glowSpriteRenderer;

    public GameObject oneAction;
    public GameObject twoActions;

    public CardActions cardActions;
    public CardActions cardActions1;
    public CardActions cardActions2;

    public float maxCardNameWidth;

    public Canvas canvas;
    public TextMeshProUGUI textMeshCardName;
    public TextMeshProUGUI textMeshNumber;
    public TextMeshProUGUI textMeshCardText;

    /// <summary>
    /// Indexed by the card's number cast to int: index 0 is blank, 1 to 10 are digits and 11 to 14
    /// give J, Q, K, A, so a number of 12 shows Q.
    /// </summary>
    private static string[] numbers = {"", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A"};
    /// <summary>
    /// Position in this array is the sprite index put into card text, so a "&lt;CLOVERS&gt;" tag
    /// becomes "&lt;sprite index=2&gt;".
    /// </summary>
    private static string[] symbols = {"HEARTS", "TILES", "CLOVERS", "PIKES"};

    public CardTarget.CardTargetType cardTargetType;
    public bool hidden;
    /// <summary>
    /// When set, the one-argument SetCard deactivates the whole object for a null card and
    /// reactivates it for a non-null one.
    /// </summary>
    public bool disableOnNull;

    private CardSelect cardSelect;
    public CardSelect CardSelect { get => cardSelect; }

    private int id;
    public int Id { get => id; }

    private ClientController clientController;

    private bool specialBlue;
    public bool SpecialBlue { get => specialBlue; }

    private SymeRix.Card card;
    public SymeRix.Card CardData { get => card; }

    /// <summary>
    /// Starts at -1 and is replaced by each three-argument SetCard; the shorter overloads reuse the
    /// last stored value.
    /// </summary>
    private int playerId = -1;


    // Start is called before the first frame update
    public void Start()
    {
        clientController = ClientController.getClientController();

        // Cards built by CardHolder already got a descriptor through SetCardSelect before Start
        // runs, so only unconfigured cards fall back to one with player -1 and card id 0.
        if (cardSelect == null)
        {
            SetCardSelect(cardTargetType, -1);
        }

        if (hidden)
        {
            spriteRenderer.sprite = StreamingAssetsManager.GetBackCard();
        }

        if (andSpriteRenderer != null)
        {
            andSpriteRenderer.sprite = StreamingAssetsManager.GetAnd();
        }
    }

    /// <summary>
    /// Passing false does not restore the face; a later SetCard is needed, because SetCard returns
    /// early while hidden.
    /// </summary>
    public void SetHidden(bool hidden)
    {
        this.hidden = hidden;
        if (hidden)
        {
            spriteRenderer.sprite = StreamingAssetsManager.GetBackCard();
        }
    }

     void OnDrawGizmos()
    {
        float halfX = 0.5f * transform.localScale.x;
        float halfY = 0.75f * transform.localScale.y;
      
        Gizmos.color = Color.green;
        Gizmos.DrawLine(new Vector2(transform.position.x - halfX, transform.position.y - halfY), new Vector2(transform.position.x + halfX, transform.position.y - halfY));
        Gizmos.DrawLine(new Vector2(transform.position.x - halfX, transform.position.y - halfY), new Vector2(transform.position.x - halfX, transform.position.y + halfY));
        Gizmos.DrawLine(new Vector2(transform.position.x + halfX, transform.position.y - halfY), new Vector2(transform.position.x + halfX, transform.position.y + halfY));
        Gizmos.DrawLine(new Vector2(transform.position.x - halfX, transform.position.y + halfY), new Vector2(transform.position.x + halfX, transform.position.y + halfY));
    }

    /// <summary>
    /// Layers go up from the glow at the base: body at +1, artwork, symbol, canvas text and action
    /// icons at +2, and the "and" sprite at +3. CardHolder hands out i * 3 per card, and Character
    /// puts its life sprites at +3.
    /// </summary>
    public virtual void SetSortingOrder(int sortingOrder)
    {
        glowSpriteRenderer.sortingOrder = sortingOrder;
        spriteRenderer.sortingOrder = sortingOrder + 1;
        cardImageSpriteRenderer.sortingOrder = sortingOrder + 2;
        if (cardSymbolSpriteRenderer != null)
        {
            cardSymbolSpriteRenderer.sortingOrder = sortingOrder + 2;
        }

        canvas.sortingOrder = sortingOrder + 2;
        // The three CardActions are set together, so a prefab that has cardActions must also have
        // cardActions1 and cardActions2.
        if (cardActions != null)
        {
            cardActions.SetOrder(sortingOrder + 2);
            cardActions1.SetOrder(sortingOrder + 2);
            cardActions2.SetOrder(sortingOrder + 2);
        }

        if (andSpriteRenderer != null)
        {
            andSpriteRenderer.sortingOrder = sortingOrder + 3;
        }
    }
   
    public void SetCard(SymeRix.Card card)
    {
        if (disableOnNull)
        {
            if (card == null)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);
                this.SetCard(card, this.cardTargetType, playerId);
            }
        }
        else
        {
            this.SetCard(card, this.cardTargetType, playerId);
        }
    }


    public void SetCard(SymeRix.Card card, CardTarget.CardTargetType cardTargetType)
    {
        this.SetCard(card, cardTargetType, playerId);
    }

    public void SetCard(SymeRix.Card card, CardTarget.CardTargetType cardTargetType, int playerId)
    {
        // Hidden cards keep their back sprite, an id of 0 and whatever CardSelect they were given.
        if (hidden)
        {
            return;
        }

        this.playerId = playerId;

        this.card = card;
        // A null card gets id 0, which also becomes the cardId in the new selection descriptor.
        this.id = card == null ? 0 : card.id;

        SetCardSelect(cardTargetType, playerId, id);

        if (card == null)
        {
            spriteRenderer.sprite = StreamingAssetsManager.GetBackCard();
            cardImageSpriteRenderer.sprite = null;
            cardSymbolSpriteRenderer.sprite = null;

            textMeshNumber.text = "";

            textMeshCardText.gameObject.SetActive(false);

            oneAction.SetActive(false);
            twoActions.SetActive(false);
        }
        else
        {
            specialBlue = card.specialBlue;

            spriteRenderer.sprite = StreamingAssetsManager.GetBaseTexture(card.type);
            // Character cards take artwork from the character image set and all others from the
            // card image set, both keyed by the lower-cased name.
            cardImageSpriteRenderer.sprite = card.type == SymeRix.Card.CardType.CHARACTER_CARD ? StreamingAssetsManager.GetCharacterImage(card.name.ToLower()) : StreamingAssetsManager.GetCardImage(card.name.ToLower());
            if (cardSymbolSpriteRenderer != null)
            {
                cardSymbolSpriteRenderer.sprite = StreamingAssetsManager.getSymbolImage(card.symbol);
            }

            if (textMeshNumber != null)
            {
                textMeshNumber.text = Card.numbers[(int)card.number];
            }

            string translatedName = LocalizationManager.instance.GetValue("CARD_NAME", card.name.Split('-')[0].Trim());
            // The name is split on '-' and the first two parts are translated separately, so "A-B"
            // shows the translations of A and B joined by " - ", upper-cased; anything after a
            // second '-' is dropped.
            string nameAppendix = card.name.Split('-').Length > 1 ? " - " + LocalizationManager.instance.GetValue("CARD_NAME", card.name.Split('-')[1].Trim()) : "";
            textMeshCardName.text = (translatedName + nameAppendix).ToUpper();

            // Rule text takes precedence over actions, so a card with both shows only the text.
            if (card.text != null && card.text.Length > 0)
            {
                // The upper-cased text is the localization key; symbol tags in the translated
                // result are then swapped for TextMeshPro sprite tags.
                textMeshCardText.text = LocalizationManager.instance.GetValue("CARD_INFO", card.text.ToUpper());

                for (int i = 0; i < Card.symbols.Length; i++)
                {
                    textMeshCardText.text = textMeshCardText.text.Replace("<" + Card.symbols[i] + ">", "<sprite index=" + i + ">");
                }

                textMeshCardText.ForceMeshUpdate();
                textMeshCardText.gameObject.SetActive(true);

                if (cardActions != null)
                {
                    oneAction.SetActive(false);
                    twoActions.SetActive(false);
                }
            }
            else if (card.actions != null && card.actions.Count > 0)
            {
                //MultiActions
                if (card.secondActions != null && card.secondActions.Count > 0)
                {
                    // A card with a second action list uses the two-row layout, filling
                    // cardActions1 from actions and cardActions2 from secondActions.
                    cardActions1.SetActions(card.actions);
                    cardActions2.SetActions(card.secondActions);

                    textMeshCardText.gameObject.SetActive(false);
                    oneAction.SetActive(false);
                    twoActions.SetActive(true);
                }
                else
                {
                    cardActions.SetActions(card.actions);
                    textMeshCardText.gameObject.SetActive(false);
                    oneAction.SetActive(true);
                    twoActions.SetActive(false);
                }
            }
            else
            {
                textMeshCardText.gameObject.SetActive(false);
                if (cardActions != null)
                {
                    oneAction.SetActive(false);
                    twoActions.SetActive(false);
                }
            }
        }
    }

    public void SetCardSelect(CardTarget.CardTargetType cardTargetType, int playerId)
    {
        SetCardSelect(cardTargetType, playerId, 0);
    }

    public void SetCardSelect(CardTarget.CardTargetType cardTargetType, int playerId, int cardId)
    {
        this.cardTargetType = cardTargetType;
        // A new descriptor is built on each call, so a reference taken earlier from CardSelect
        // keeps the old values.
        this.cardSelect = new CardSelect() {targetType = cardTargetType, playerId = playerId, cardId = cardId};
    }


    /// <summary>
    /// The color is written only when selecting, so after deselection GetGlowColor still returns
    /// the last highlight color.
    /// </summary>
    public void SelectCard(bool select, Color color)
    {
        glowSpriteRenderer.gameObject.SetActive(select);
        if (select)
        {
            glowSpriteRenderer.color = color;
        }
    }

    public void SelectCard(bool select)
    {
        glowSpriteRenderer.gameObject.SetActive(select);
    }

    public bool IsSelected()
    {
        return glowSpriteRenderer.gameObject.activeSelf;
    }

    public Color GetGlowColor()
    {
        return glowSpriteRenderer.color;
    }
}
