/*
 * Checks the menu and lobby flows with a server process and one or two clients: browsing and
 * joining games, creating one with a password, lobby settings and leaving, chat channels and game
 * log lines. Most tests build on Table, which creates game 1 as Guest 1 and lets Guest 2 join it
 * unless join is false.
 */
using Xunit;

/// <summary>Browse, create, join, the lobby, chat and the game log.</summary>
public class MenuTests
{
    [Fact]
    public void BrowsesGamesAndHidesOneThatVanishes()
    {
        // With join false the guest stays on the menu, so it sees the private game in the list,
        // marked locked.
        using var t = new Table("abcd", join: false);
        var shown = t.guest.Show("text serverCountText: 1", "text gameNameText: Table");
        Assert.Contains("text gameStateText: In lobby\ntext playerCountText: 1/7\ntext lockGameObject: locked", shown);
        t.guest.Send("click Table");
        shown = t.guest.Show("text gameName: Table");
        Assert.Contains("button joinButton\n", shown);
        Assert.Contains("text username: Guest 1", shown);
        // When the only player leaves, the game vanishes from the guest's list and its join button
        // goes with it.
        t.owner.Send("click leaveButton");
        shown = t.guest.Show("text serverCountText: 0");
        Assert.DoesNotContain("joinButton", shown);
    }

    [Fact]
    public void CreatesAGameOnlyWithALongEnoughPassword()
    {
        int port = Program.FreePort();
        using var server = Program.Server(port);
        using var owner = Program.Start(port);
        owner.Show("--- show MenuScene");
        // Three characters are one too few; the dialog must be closed with okButton before the
        // next try.
        owner.Send("click createButton", "click togglePrivate", "type gamePass abc", "click createGameButton");
        owner.Show("text title: The password needs at least 4 characters");
        owner.Send("click okButton", "type gameName Mine", "type gamePass abcd", "click createGameButton");
        var shown = owner.Show("--- show LobbyScene", "text username: Guest 1");
        // Alone in the lobby the owner cannot start yet, but does get the settings buttons.
        Assert.Contains("button startGameButton (disabled)", shown);
        Assert.Contains("button P2TimerAdd", shown);
        // The server's list command prints each game, here game 1 with one player of seven and
        // Guest 1 as owner.
        server.Send("list");
        server.WaitFor("game 1 Mine LOBBY 1/7 owner Guest 1");
    }

    [Fact]
    public void JoinsAPrivateGameThroughThePassword()
    {
        using var t = new Table("abcd", join: false);
        t.guest.Show("text gameNameText: Table");
        t.guest.Send("click Table", "click joinButton", "type gamePass ab", "click joinGameButton");
        // A two-character password shows "Wrong password" untinted and a longer wrong one shows it
        // in red, so the test tells the two failures apart only by colour.
        t.guest.Show("text title: Wrong password");
        t.guest.Send("click joinButton", "type gamePass wrong1", "click joinGameButton");
        t.guest.Show("text title #FF0000: Wrong password");
        t.guest.Send("click joinButton", "type gamePass abcd", "click joinGameButton");
        var shown = t.guest.Show("--- show LobbyScene", "text username: Guest 2");
        // A guest who joined gets neither the start button nor the settings buttons.
        Assert.DoesNotContain("startGameButton", shown);
        Assert.DoesNotContain("P2TimerAdd", shown);
    }

    [Fact]
    public void LobbySettingsReachTheOtherPlayerAndStartTakesAllToTheGame()
    {
        using var t = new Table();
        Assert.Contains("button startGameButton\n", t.owner.Show("text username: Guest 2"));
        // Each press moves a setting one step: the phase-2 timer goes from 180 to 185 and Calm
        // from 0 to 1, and the guest sees both.
        t.owner.Send("click P2TimerAdd", "click CalmAdd");
        t.guest.Show("input P2TimerValue: 185", "input CalmValue: 1");
        // Removing timers zeroes both timers but keeps Calm at 1; reset then brings back 180 and
        // 0.
        t.owner.Send("click removeTimerButton");
        t.guest.Show("input P2TimerValue: 0", "input ActionTimerValue: 0", "input CalmValue: 1");
        t.owner.Send("click resetButton");
        t.guest.Show("input P2TimerValue: 180", "input CalmValue: 0");
        t.Started();
    }

    [Fact]
    public void LeavingTheLobbyUpdatesTheList()
    {
        using var t = new Table();
        t.guest.Send("click leaveButton");
        t.guest.Show("--- show MenuScene");
        // Once the guest leaves, the owner's lobby drops Guest 2 and disables the start button
        // again.
        Assert.DoesNotContain("Guest 2", t.owner.Show("button startGameButton (disabled)"));
    }

    [Fact]
    public void ChatGoesToItsChannelEscapedAndNotWhenEmpty()
    {
        using var t = new Table();
        t.guest.Send("type chatInput hi <b>", "key Return");
        // The sender's name is bold and the message's '<' is wrapped in noparse so it cannot open
        // a tag; the server still logs the message unescaped.
        t.owner.Show("text chatText: <b><Guest 2></b> hi <noparse><</noparse>b>");
        t.server.WaitFor("chat LOCAL Guest 2: hi <b>");
        // The first send is made with an empty input, before switching to the global channel.
        t.guest.Send("click sendButton", "click globalToggle", "type chatInput all", "click sendButton");
        t.server.WaitFor("chat GLOBAL Guest 2: all");
        t.guest.Show("text chatText: <b><Guest 2></b> all");
        // Each client keeps one view per channel; the owner switches to see the global line and
        // then the local one.
        t.owner.Send("click globalToggle");
        t.owner.Show("text chatText: <b><Guest 2></b> all");
        t.owner.Send("click localToggle");
        t.owner.Show("text chatText: <b><Guest 2></b> hi");
    }

    [Fact]
    public void LogLinesFillTheirTemplates()
    {
        using var t = new Table().Started();
        // A log event to the whole game: three cards of different types and suits fill the
        // DISCARDED template, joined by a comma and a final "and".
        t.server.Send("game 1 CHAT_EVENT LOG {\"message\":\"DISCARDED\",\"names\":[\"Guest 1\"],\"cardList\":[{\"name\":\"BANG\",\"type\":\"BASIC_CARD\",\"symbol\":\"HEARTS\",\"number\":\"NUNMBER_A\"},{\"name\":\"MISSED\",\"type\":\"BLUE_CARD\",\"symbol\":\"PIKES\",\"number\":\"NUNMBER_10\"},{\"name\":\"BEER\",\"type\":\"GREEN_CARD\",\"symbol\":\"TILES\",\"number\":\"NUNMBER_2\"}]}");
        // Each card's colour follows its type, and the suit becomes a red or black rank with a
        // sprite: hearts index 0, pikes 3, tiles 1.
        t.owner.Show("text logText: <color=#BBFFBB><b>Guest 1</b></color> discarded "
            + "<nobr><color=#EECCAA><b>Bang!</color> <color=\"red\">A<sprite index=0></color></b></nobr>, "
            + "<nobr><color=#BBBBFF><b>Missed!</color> <color=\"black\">10<sprite index=3></color></b></nobr> and "
            + "<nobr><color=#BBFFBB><b>Beer</color> <color=\"red\">2<sprite index=1></color></b></nobr>");
        // A custom string from the list is shown lower-cased after the name.
        t.server.Send("game 1 CHAT_EVENT LOG {\"message\":\"SAID\",\"names\":[\"Guest 2\"],\"customStringList\":[\"HELLO\"]}");
        t.owner.Show("<color=#FFBBBB><b>Guest 2</b></color>: hello");
        t.server.Send("game 1 CHAT_EVENT LOG {\"message\":\"DREW\",\"names\":[\"Guest 2\"],\"count\":2}");
        t.guest.Show("<color=#BBFFBB><b>Guest 2</b></color> drew 2 cards");
    }
}
