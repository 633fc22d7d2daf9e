/*
 * Drives two running clients and a server process through their consoles to check the in-game
 * table. Most tests start from InGame, which pushes one full game state to the owner. They then
 * send single game events from the server console, addressed to "Guest 1", and poll the owner's
 * `show` dump until the expected lines appear. Clicks and hovers aim at screen positions read back
 * from that dump with At, so they follow the layout rather than fixed coordinates. Sends and
 * checks alternate, because each Show waits for the effect of the events sent before it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The game table, driven by events from the server stand-in's console.</summary>
public class GameTests
{
    /// <summary>
    /// The own BANG hand card, reused below when it moves from the hand to the drop pile.
    /// </summary>
    const string Card10 = "{\"id\":10,\"type\":\"BASIC_CARD\",\"symbol\":\"HEARTS\",\"number\":\"NUNMBER_A\",\"name\":\"BANG\"}";
    const string Card11 = "{\"id\":11,\"type\":\"BLUE_CARD\",\"symbol\":\"PIKES\",\"number\":\"NUNMBER_2\",\"name\":\"BARREL\",\"text\":\"BARREL\",\"specialBlue\":true}";
    /// <summary>
    /// A full state as player 1 sees it: player 1 is the Sheriff holding cards 10 and 11, and
    /// player 2 holds three hidden cards with a CANTEEN on the table, so the layout has both an own
    /// hand and an opponent's backs.
    /// </summary>
    const string Full = "{\"player\":{\"id\":1,\"userInfo\":{\"name\":\"Guest 1\"},\"gameRole\":\"SHERIFF\",\"playerStatus\":\"ALIVE\",\"life\":4,\"handCardsCount\":2,"
        + "\"handCardsInfo\":[" + Card10 + "," + Card11 + "],\"character\":{\"id\":3,\"name\":\"WILLY\",\"life\":4}},"
        + "\"players\":[{\"id\":2,\"userInfo\":{\"name\":\"Guest 2\"},\"playerStatus\":\"ALIVE\",\"life\":3,\"handCardsCount\":3,"
        + "\"tableCardsInfo\":[{\"id\":20,\"type\":\"GREEN_CARD\",\"name\":\"CANTEEN\"}],\"character\":{\"id\":4,\"name\":\"ROSE\",\"life\":4}}]}";

    /// <summary>
    /// Waits until BANG (own hand) and ROSE (player 2's character) are both shown, so each test
    /// starts with the full state laid out and not merely received.
    /// </summary>
    static Table InGame()
    {
        var t = new Table().Started();
        t.server.Send("Guest 1 GAME_EVENT FULL_GAME_EVENT " + Full);
        t.owner.Show("name=BANG", "name=ROSE");
        return t;
    }

    /// <summary>The screen position `show` gives a card.</summary>
    static string At(string shown, string card) => Regex.Match(shown, "card " + card + "[^\n]* at (\\S+ \\S+)").Groups[1].Value;

    [Fact]
    public void FullGameInfoLaysOutTheTablesAndASyncGapAsksForSync()
    {
        using var t = InGame();
        var shown = t.owner.Show("name=CANTEEN");
        // Player 2's three hidden hand cards are drawn as backs with id 0 and no name, all on the
        // row at y 960.
        Assert.Equal(3, Regex.Matches(shown, "card Card\\(Clone\\) id=0 name=- at \\d+ 960").Count);
        Assert.Matches("card Card\\(Clone\\) id=10 name=BANG at \\d+ 93", shown);
        Assert.Contains("text nicknameText: Guest 2", shown);
        // Only other players get a nickname label; the owner's own name must not appear as one.
        Assert.DoesNotContain("text nicknameText: Guest 1", shown);
        // The full state carried no syncId and this event arrives with 5; the client is expected
        // to answer with a SYNC request whose data is null.
        t.server.Send("Guest 1 GAME_EVENT LIFE_CHANGE {\"syncId\":5,\"playerId\":2,\"lifeChange\":-1}");
        t.server.WaitFor("{\"from\":\"Guest 1\",\"type\":\"SYNC\",\"data\":null}");
    }

    [Fact]
    public void CharacterChoiceShowsTheRoleAndSendsThePick()
    {
        using var t = new Table().Started();
        // A character timer for the own player carries the secret role and the candidate
        // characters to pick from.
        t.server.Send("Guest 1 GAME_EVENT PLAYER_TIMER {\"playerId\":1,\"timerType\":\"ACTION_EVENT_CHARACTER\",\"time\":20,\"role\":\"OUTLAW\",\"characters\":[{\"id\":3,\"name\":\"WILLY\",\"life\":4},{\"id\":5,\"name\":\"SEAN\",\"life\":3}]}");
        var shown = t.owner.Show("text roleText: You are the Outlaw", "name=SEAN", "Choose your character");
        // At reads SEAN's current position from the dump so the release lands on that character.
        t.owner.Send("mouseup " + At(shown, "Character\\(Clone\\) id=5"));
        // The pick travels as a CARD_SELECT with cardId 0, the character id 5 in order and target
        // NONE.
        t.server.WaitFor("\"type\":\"CARD_SELECT\",\"data\":{\"cardId\":0,\"order\":5,\"targetType\":\"NONE\"");
        t.server.Send("Guest 1 GAME_EVENT CARD_HIGHLIGHT {\"playerId\":1,\"cardId\":5}");
        // A highlight without a highlight flag glows green, here on the character with id 5.
        Assert.Matches("id=5 name=SEAN at \\d+ \\d+ glow #00FF00", t.owner.Show("glow #00FF00"));
    }

    [Fact]
    public void TimersSetTextColoursCountdownAndButtons()
    {
        using var t = InGame();
        // ACTIVE on the own player gives the drawing prompt: the info text turns green and the
        // base pile glows, with no skip button.
        t.server.Send("Guest 1 GAME_EVENT PLAYER_TIMER {\"playerId\":1,\"timerType\":\"ACTIVE\",\"time\":30}");
        var shown = t.owner.Show("text infoText #00FF00: Draw cards", "card baseCard id=0 name=- at 830 572 glow #00FF00");
        Assert.DoesNotContain("skipButton", shown);
        t.server.Send("Guest 1 GAME_EVENT PLAYER_TIMER {\"playerId\":1,\"timerType\":\"INACTIVE\",\"time\":0}");
        t.owner.Show("text infoText #00FF00: Checking the cards on the table");
        // A timer for another player turns the texts red; Show keeps polling until the countdown
        // has ticked from 9 to 8.
        t.server.Send("Guest 1 GAME_EVENT PLAYER_TIMER {\"playerId\":2,\"timerType\":\"ACTION\",\"time\":9}");
        shown = t.owner.Show("text infoText #FF0000: Guest 2 is playing", "text timerText #FF0000: 8");
        Assert.DoesNotContain("skipButton", shown);
        // A respond action builds its text from source and need, and it is the case here that
        // offers a skip button.
        t.server.Send("Guest 1 GAME_EVENT PLAYER_TIMER {\"playerId\":1,\"timerType\":\"ACTION_EVENT\",\"time\":9,\"action\":\"RESPOND\",\"source\":\"BANG\",\"need\":\"MISSED\"}");
        t.owner.Show("text infoText #00FF00: Bang!: play Missed!", "button skipButton");
    }

    [Fact]
    public void CardsMoveBetweenPilesHandsAndTables()
    {
        using var t = InGame();
        // Base pile to own hand: the new card 12 appears face up.
        t.server.Send("Guest 1 GAME_EVENT CARD_MOVE {\"syncId\":1,\"cardSource\":{\"targetType\":\"BASE\"},\"cardTarget\":{\"targetType\":\"HAND\",\"playerId\":1},\"cards\":[{\"id\":12,\"type\":\"BASIC_CARD\",\"name\":\"MISSED\"}]}");
        t.owner.Show("id=12 name=MISSED");
        t.server.Send("Guest 1 GAME_EVENT CARD_MOVE {\"syncId\":2,\"cardSource\":{\"targetType\":\"HAND\",\"playerId\":1},\"cardTarget\":{\"targetType\":\"DROP\"},\"cards\":[" + Card10 + "]}");
        // Once BANG moves to the drop, the drop pile shows it and the hand no longer holds a card
        // with id 10.
        Assert.DoesNotContain("Card(Clone) id=10", t.owner.Show("card dropCard id=10 name=BANG"));
        // Player 2's hand to their table: the named BARREL lands on their table, and cardCount 1
        // takes one back off their hand, leaving two of the three.
        t.server.Send("Guest 1 GAME_EVENT CARD_MOVE {\"syncId\":3,\"cardSource\":{\"targetType\":\"HAND\",\"playerId\":2},\"cardTarget\":{\"targetType\":\"TABLE\",\"playerId\":2},\"cardCount\":1,\"cards\":[{\"id\":21,\"type\":\"BLUE_CARD\",\"name\":\"BARREL\"}]}");
        var shown = t.owner.Show("id=21 name=BARREL at 754 804");
        Assert.Equal(2, Regex.Matches(shown, "id=0 name=- at \\d+ 960").Count);
        t.server.Send("Guest 1 GAME_EVENT CARD_MOVE {\"syncId\":4,\"cardSource\":{\"targetType\":\"HAND\",\"playerId\":2},\"cardTarget\":{\"targetType\":\"DROP\"},\"cardCount\":2,\"cards\":[{\"id\":22,\"type\":\"BASIC_CARD\",\"name\":\"PUNCH\"}]}");
        // The listed card flies first and the unlisted one after it, so the pile ends on a back.
        t.owner.WaitFor("Finished moving card 22");
        t.owner.WaitFor("Finished moving card null");
        // With both remaining backs gone from player 2's hand, no back is left on their row, while
        // the drop pile now shows a back with id 0.
        Assert.DoesNotMatch("id=0 name=- at \\d+ 960", t.owner.Show("card dropCard id=0"));
        // A list to pick from shows its cards until a WAIT timer for phase 1 replaces it with the
        // drawing prompt.
        t.server.Send("Guest 1 GAME_EVENT CARD_LIST_SELECT {\"cards\":[{\"id\":30,\"type\":\"BASIC_CARD\",\"name\":\"BEER\"}]}");
        t.owner.Show("id=30 name=BEER");
        t.server.Send("Guest 1 GAME_EVENT PLAYER_TIMER {\"playerId\":1,\"timerType\":\"WAIT\",\"action\":\"PHASE_1\"}");
        Assert.DoesNotContain("BEER", t.owner.Show("text infoText #00FF00: Draw cards"));
    }

    [Fact]
    public void ClicksOnOwnCardsSendTheirSelectionOnTheOwnTurn()
    {
        using var t = InGame();
        var shown = t.owner.Show("name=BANG");
        // This click comes before the own turn; the half-second wait lets it be handled before the
        // turn's timer arrives.
        t.owner.Send("mouseup " + At(shown, "Card\\(Clone\\) id=10"), "wait 0.5");
        t.server.Send("Guest 1 GAME_EVENT PLAYER_TIMER {\"playerId\":1,\"timerType\":\"ACTION\",\"time\":30}");
        t.owner.Show("Play your cards");
        t.owner.Send("mouseup " + At(shown, "Card\\(Clone\\) id=10"));
        // A hand card is sent with its own id, target HAND and the owner's player id 1.
        t.server.WaitFor("{\"from\":\"Guest 1\",\"type\":\"CARD_SELECT\",\"data\":{\"cardId\":10,\"order\":0,\"targetType\":\"HAND\",\"playerId\":1}}");
        t.owner.Send("mouseup " + At(shown, "baseCard"));
        // A pile belongs to no player, so its selection carries cardId 0 and playerId -1.
        t.server.WaitFor("{\"from\":\"Guest 1\",\"type\":\"CARD_SELECT\",\"data\":{\"cardId\":0,\"order\":0,\"targetType\":\"BASE\",\"playerId\":-1}}");
        t.server.Send("Guest 1 GAME_EVENT PLAYER_SELECT {\"cardId\":10}");
        // The server asking for a target turns the skip text into Cancel and marks the chosen card
        // yellow.
        t.owner.Show("text infoText #00FF00: Select a player", "text skipText: Cancel", "id=10 name=BANG at 665 93 glow #FFEB04");
        // Character 4 is ROSE, player 2's, so pressing and releasing on it sends playerId 2.
        t.owner.Send("mouse " + At(shown, "character id=4"), "wait 0.2", "mouseup " + At(shown, "character id=4"));
        Assert.Contains("{\"playerId\":2}", t.server.WaitFor("\"type\":\"PLAYER_SELECT\""));
        t.server.Send("Guest 1 GAME_EVENT RESULT_INFO {\"resultTag\":\"NOT_YOUR_TURN\"}");
        // A result tag is shown as text, and the skip text goes back to Skip.
        t.owner.Show("text resultInfoText: It is not your turn", "text skipText: Skip");
        t.owner.Send("click skipButton");
        t.server.WaitFor("\"targetType\":\"SKIP\"");
    }

    [Fact]
    public void LifeDeathConnectionAndHighlights()
    {
        using var t = InGame();
        t.server.Send("Guest 1 GAME_EVENT LIFE_CHANGE {\"syncId\":1,\"playerId\":2,\"lifeChange\":-1}");
        // A death moves the dead player's table cards to the drop, so CANTEEN shows on the drop
        // pile and the nickname gets DEAD.
        t.server.Send("Guest 1 GAME_EVENT PLAYER_DEATH {\"syncId\":2,\"targedId\":2,\"sourceId\":1,\"gameRole\":\"OUTLAW\",\"tableCards\":{\"cardSource\":{\"targetType\":\"TABLE\",\"playerId\":2},\"cardTarget\":{\"targetType\":\"DROP\"},\"cards\":[{\"id\":20,\"type\":\"GREEN_CARD\",\"name\":\"CANTEEN\"}]}}");
        t.owner.Show("text nicknameText: Guest 2 <B>DEAD</B>", "card dropCard id=20 name=CANTEEN");
        t.server.Send("Guest 1 GAME_EVENT CONNECTION_CHANGE {\"id\":2,\"connection\":false}");
        // The disconnect tag is appended after DEAD, not put in its place.
        t.owner.Show("text nicknameText: Guest 2 <B>DEAD</B> <B><color=red>DISCONNECTED</color></B>");
        // Player and card -1 light the drop pile's card green, while highlight true on the own
        // BARREL lights it red.
        t.server.Send("Guest 1 GAME_EVENT CARD_HIGHLIGHT {\"playerId\":-1,\"cardId\":-1}");
        t.server.Send("Guest 1 GAME_EVENT CARD_HIGHLIGHT {\"playerId\":1,\"cardId\":11,\"highlight\":true}");
        t.owner.Show("card dropCard id=20 name=CANTEEN at 960 572 glow #00FF00", "id=11 name=BARREL at 786 93 glow #FF0000");
    }

    [Fact]
    public void EndOfGameShowsTheWinnerAndPlayAgainTakesAllToTheLobby()
    {
        using var t = InGame();
        // The winning role picks the message; the owner gets both the leave and the play-again
        // buttons.
        t.server.Send("Guest 1 GAME_EVENT END_GAME {\"role\":\"OUTLAW\",\"players\":[{\"playerId\":1,\"role\":\"SHERIFF\"},{\"playerId\":2,\"role\":\"OUTLAW\"}]}");
        t.owner.Show("text infoText #FFEB04: The outlaws won", "button leaveButton", "button playAgainButton");
        t.owner.Send("click playAgainButton");
        // Play again takes both players back to the lobby, where the owner can start a second
        // game.
        t.owner.Show("--- show LobbyScene", "button startGameButton");
        t.guest.Show("--- show LobbyScene");
        t.owner.Send("click startGameButton");
        t.guest.Show("--- show GameScene");
        // Role NONE ends the game without a winner; the guest then gets only the leave button,
        // which goes to the menu.
        t.server.Send("Guest 2 GAME_EVENT END_GAME {\"role\":\"NONE\"}");
        Assert.DoesNotContain("playAgainButton", t.guest.Show("text roleText: The game could not go on", "button leaveButton"));
        t.guest.Send("click leaveButton");
        t.guest.Show("--- show MenuScene");
    }

    [Fact]
    public void HoverZoomsTheCardAndAResizeLaysOutAgain()
    {
        using var t = InGame();
        var shown = t.owner.Show("name=BANG");
        // Hovering over a hand card shows it enlarged as zoomSelectedCard; moving to another card
        // switches the zoom to that card.
        t.owner.Send("mouse " + At(shown, "Card\\(Clone\\) id=11"));
        t.owner.Show("card zoomSelectedCard id=11 name=BARREL");
        t.owner.Send("mouse " + At(shown, "Card\\(Clone\\) id=10"));
        Assert.Single(Regex.Matches(t.owner.Show("card zoomSelectedCard id=10 name=BANG at 665 93"), "Draw on a"));
        // A pointer away from every card removes the zoom.
        t.owner.Send("mouse 5 5");
        Assert.DoesNotContain("zoomSelectedCard", t.owner.Show("name=BANG"));
        // The card moves from 665 93 to 444 62, close to two thirds of each coordinate, the same
        // ratio as 1280x720 to 1920x1080.
        t.owner.Send("resize 1280 720");
        t.owner.Show("id=10 name=BANG at 444 62");
    }

    /// <summary>The Discord activity follows the screens.</summary>
    [Fact]
    public void PresenceFollowsTheScreens()
    {
        // A new Table already runs both players through menu and lobby, so the presence lines
        // printed on the way are checked afterwards with Printed rather than waited for.
        using var t = new Table();
        Assert.True(t.owner.Printed("presence: cleared"));
        Assert.True(t.owner.Printed("presence: state=In Menu details= instance=False"));
        // The guest has joined the owner's game, so its party counts 2 of 7.
        Assert.True(t.guest.Printed("presence: state=In Lobby details= instance=True party=2/7"));
        t.Started();
        t.server.Send("Guest 1 GAME_EVENT FULL_GAME_EVENT " + Full);
        t.owner.Show("name=BANG");
        // In game the party reads 0/0, and the image and text come from the own character WILLY.
        Assert.True(t.owner.Printed("presence: state=In Game details= instance=True party=0/0 image=willy text=WILLY THE KID start=1"));
    }
}
