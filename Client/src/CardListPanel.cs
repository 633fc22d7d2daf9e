/*
 * Shows a browsable list of the card catalogue in cardData, filtered by two dropdowns: one picks
 * all decks or a single deck, the other picks all kinds or one card kind. Start builds an empty
 * showDeckList of five holders, then RefreshAll fills the dropdown labels and calls RefreshList.
 * RefreshList empties the holders, copies the matching cards into them through AddDeck, destroys
 * the old buttons and makes one CardButton per entry. Every button shares the one card view, so
 * clicking any of them replaces what that view shows.
 */
using SymeRix;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardListPanel : MonoBehaviour
{
    public GameObject cardButtonPrefab;
    public GameObject cardListPanel;

    public CardData cardData;

    public TMPro.TMP_Dropdown expansionDropdown;
    public TMPro.TMP_Dropdown cardTypeDropdown;

    public Card card;

    /// <summary>
    /// Working copy that RefreshList rebuilds on every change; it stays null until Start runs.
    /// </summary>
    DeckList showDeckList;

    /// <summary>
    /// Dropdown indexes: selectedDeck 0 means all decks and n means cardData.deckList[n - 1];
    /// selectedType 0 means all kinds and 1 to 5 pick one holder in AddDeck.
    /// </summary>
    int selectedDeck;
    int selectedType;

    public void Start()
    {
        // The five holders start empty and carry their card type, which the button builders later
        // copy into each button; characters and black cards are kept as plain name lists, the
        // others as full card entries.
        showDeckList = ScriptableObject.CreateInstance<DeckList>();
        showDeckList.characters = ScriptableObject.CreateInstance<CharacterList>();
        showDeckList.characters.cardType = SymeRix.Card.CardType.CHARACTER_CARD;
        showDeckList.characters.name = new List<string>();

        showDeckList.baseCards = ScriptableObject.CreateInstance<CardList>();
        showDeckList.baseCards.cardType = SymeRix.Card.CardType.BASIC_CARD;
        showDeckList.baseCards.cards = new List<CardList.Card>();

        showDeckList.blueCards = ScriptableObject.CreateInstance<CardList>();
        showDeckList.blueCards.cardType = SymeRix.Card.CardType.BLUE_CARD;
        showDeckList.blueCards.cards = new List<CardList.Card>();

        showDeckList.greenCards = ScriptableObject.CreateInstance<CardList>();
        showDeckList.greenCards.cardType = SymeRix.Card.CardType.GREEN_CARD;
        showDeckList.greenCards.cards = new List<CardList.Card>();

        showDeckList.blackCards = ScriptableObject.CreateInstance<CharacterList>();
        showDeckList.blackCards.cardType = SymeRix.Card.CardType.BLACK_CARD;
        showDeckList.blackCards.name = new List<string>();

        card.SetSortingOrder(1);
        RefreshAll();
    }

    public void RefreshAll()
    {
        //Refresh show card
        card.SetCard(null);


        // Option order must match the indexes read in RefreshList: index 0 is the all entry, then
        // one option per deck in cardData.deckList order.
        expansionDropdown.options.Clear();
        expansionDropdown.options.Add(new TMPro.TMP_Dropdown.OptionData() { text = LocalizationManager.instance.GetValue("UI", "ALL") });
        foreach (DeckList data in cardData.deckList)
        {
            expansionDropdown.options.Add(new TMPro.TMP_Dropdown.OptionData() { text = LocalizationManager.instance.GetValue("UI", data.name) });
        }
        expansionDropdown.RefreshShownValue();

        // These six options line up with the cases in AddDeck, so the sixth one (index 5, labelled
        // by the HIGH_NOON_TYPE key) selects the black card holder.
        cardTypeDropdown.options.Clear();
        cardTypeDropdown.options.Add(new TMPro.TMP_Dropdown.OptionData() { text = LocalizationManager.instance.GetValue("UI", "ALL") });
        cardTypeDropdown.options.Add(new TMPro.TMP_Dropdown.OptionData() { text = LocalizationManager.instance.GetValue("UI", "CHARACTERS_TYPE") });
        cardTypeDropdown.options.Add(new TMPro.TMP_Dropdown.OptionData() { text = LocalizationManager.instance.GetValue("UI", "BASIC_TYPE") });
        cardTypeDropdown.options.Add(new TMPro.TMP_Dropdown.OptionData() { text = LocalizationManager.instance.GetValue("UI", "BLUE_TYPE") });
        cardTypeDropdown.options.Add(new TMPro.TMP_Dropdown.OptionData() { text = LocalizationManager.instance.GetValue("UI", "GREEN_TYPE") });
        cardTypeDropdown.options.Add(new TMPro.TMP_Dropdown.OptionData() { text = LocalizationManager.instance.GetValue("UI", "HIGH_NOON_TYPE") });
        cardTypeDropdown.RefreshShownValue();

        RefreshList();
    }

    public void RefreshList()
    {
        // A dropdown change before Start has built the holders would otherwise reach null lists.
        if (showDeckList == null)
            return;

        // Clearing first keeps cards from the previous filter out of the new list.
        showDeckList.characters.name.Clear();
        showDeckList.baseCards.cards.Clear();
        showDeckList.blueCards.cards.Clear();
        showDeckList.greenCards.cards.Clear();
        showDeckList.blackCards.name.Clear();


        if (selectedDeck == 0)
        { //This means all is selected
            
            foreach(DeckList deckList in cardData.deckList)
            {
                AddDeck(deckList);
            }
        }
        else
        {
            // Example: with three decks, dropdown index 2 reads cardData.deckList[1].
            AddDeck(cardData.deckList[selectedDeck - 1]);
        }


        //Destroy all buttons
        foreach (Transform button in cardListPanel.transform)
        {
            // Old buttons are destroyed before new ones are made, so a refresh does not keep
            // buttons from an earlier filter.
            Destroy(button.gameObject);
        }

        ShowListInButtons();
    }

    private void AddDeck(DeckList deckList)
    {
        // Any type index outside 0 to 5 adds nothing, which leaves the list empty.
        switch (selectedType)
        {
            case 0: //This means All selected
                AddCharacterList(showDeckList.characters, deckList.characters);
                AddCardList(showDeckList.baseCards, deckList.baseCards);
                AddCardList(showDeckList.blueCards, deckList.blueCards);
                AddCardList(showDeckList.greenCards, deckList.greenCards);
                AddCharacterList(showDeckList.blackCards, deckList.blackCards);
                break;
            case 1: //Characters
                AddCharacterList(showDeckList.characters, deckList.characters);
                break;
            case 2: //Basic
                AddCardList(showDeckList.baseCards, deckList.baseCards);
                break;
            case 3: //Blue
                AddCardList(showDeckList.blueCards, deckList.blueCards);
                break;
            case 4: //Green
                AddCardList(showDeckList.greenCards, deckList.greenCards);
                break;
            case 5: //Black
                AddCharacterList(showDeckList.blackCards, deckList.blackCards);
                break;
            default:
                break;
        }
    }

    private void AddCharacterList(CharacterList originalCharacterList, CharacterList newCharacterList)
    {
        // A deck may leave a holder unset; such a deck simply contributes nothing of that kind.
        if (newCharacterList == null)
            return;

        // Names are appended without a duplicate check, so a character present in two decks gets
        // two buttons when all decks are shown.
        foreach (string name in newCharacterList.name)
        {
            originalCharacterList.name.Add(name);
        }
    }

    /// <summary>
    /// Cards with the same name are merged by appending their suit lists to the first one found,
    /// which is a copy, so the catalogue's own lists stay as they are.
    /// </summary>
    private void AddCardList(CardList originalCardList, CardList newCardList)
    {
        if (newCardList == null)
            return;

        foreach (CardList.Card newCard in newCardList.cards)
        {
            bool found = false;
            // Linear search by name, so merging n incoming cards into m existing ones costs up to
            // n times m comparisons.
            foreach (CardList.Card originalCard in originalCardList.cards)
            {
                if (originalCard.name == newCard.name)
                {
                    //Slow but it will merge all information
                    originalCard.tiles.AddRange(newCard.tiles);
                    originalCard.hearts.AddRange(newCard.hearts);
                    originalCard.clovers.AddRange(newCard.clovers);
                    originalCard.pikes.AddRange(newCard.pikes);
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // Only the four suit lists are copied into new lists here, so later merges append
                // to this entry and not to the catalogue's lists.
                originalCardList.cards.Add(new CardList.Card
                {
                    name = newCard.name, text = newCard.text, actions = newCard.actions, secondActions = newCard.secondActions,
                    hearts = new List<int>(newCard.hearts), tiles = new List<int>(newCard.tiles),
                    clovers = new List<int>(newCard.clovers), pikes = new List<int>(newCard.pikes)
                });
            }
        }
    }

    /// <summary>
    /// Buttons are created in a fixed order, characters, basic, blue, green, then black, and each
    /// new instance is added as the last child of the panel.
    /// </summary>
    private void ShowListInButtons()
    {
        //set correct titles
        ShowCharactersInButtons(showDeckList.characters);
        ShowCardsInButtons(showDeckList.baseCards);
        ShowCardsInButtons(showDeckList.blueCards);
        ShowCardsInButtons(showDeckList.greenCards);
        ShowCharactersInButtons(showDeckList.blackCards);
    }

    private void ShowCharactersInButtons(CharacterList characterList)
    {
        // An empty holder, such as a kind excluded by the type filter, adds no buttons.
        if (characterList.name.Count == 0)
            return;

        foreach (string name in characterList.name)
        { 
            //Create button
            GameObject buttonObject = Instantiate(cardButtonPrefab, cardListPanel.transform);
            CardButton cardButton = buttonObject.GetComponent<CardButton>();
            cardButton.cardType = characterList.cardType;
            cardButton.card = card;

            // Character and black entries are only names, so the button gets a new card entry
            // whose name and text are both that name, with no actions or suits.
            cardButton.cardData = new CardList.Card();
            cardButton.cardData.name = name;
            cardButton.cardData.text = name;

            // The label is looked up under CARD_NAME with the raw name as key, while the button
            // keeps the raw name for Clicked.
            buttonObject.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetValue("CARD_NAME", name);
            Debug.Log(buttonObject.name);
        }
    }

    private void ShowCardsInButtons(CardList cardList)
    {
        if (cardList.cards.Count == 0)
            return;

        foreach(CardList.Card card in cardList.cards)
        {
            //Create button
            GameObject buttonObject = Instantiate(cardButtonPrefab, cardListPanel.transform);
            CardButton cardButton = buttonObject.GetComponent<CardButton>();
            cardButton.cardType = cardList.cardType;
            cardButton.card = this.card;
            // The button keeps a reference to the merged entry, so its suit lists include every
            // deck added in this refresh.
            cardButton.cardData = card;
            buttonObject.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetValue("CARD_NAME", card.name);
        }
    }

    /// <summary>
    /// The new index takes effect through the immediate rebuild.
    /// </summary>
    public void OnDeckDropdownChange(int id)
    {
        selectedDeck = id;
        RefreshList();
    }

    public void OnTypeDropdownChange(int id)
    {
        selectedType = id;
        RefreshList();
    }
}
