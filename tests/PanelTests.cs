/*
 * Checks the menu panels that read local data or the stats service: settings that change card
 * pack, language and screen and persist through a prefs file, the card browser's filters, and the
 * stats and history pages built from a data file given to the server process. WithWebUser gives
 * the stats tests a logged-in player 7, while plain starts stay anonymous and get the log-in
 * notice instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The menu's settings, card browser, stats and history panels.</summary>
public class PanelTests
{
    /// <summary>
    /// A stats file for player 7: favourite picked 5 times in all games, 4 in normal ones, and 23
    /// games of history, the first won as deputy.
    /// </summary>
    static string StatsData()
    {
        // One mode's stats object; favorite_won is always 2, so a favourite's win rate is 2 out of
        // its picks.
        string Mode(int games, int won, int deaths, string pick, int picks, string roles = "") =>
            $"{{\"all_games\":{games},\"won_games\":{won},\"death\":{deaths},\"favorite_pick\":\"{pick}\",\"favorite_pick_count\":{picks},\"favorite_won\":2{roles}}}";
        // Entry 0 has role 4 and entry 1 death 3; all the rest have role 2 and death -2, so the
        // first page shows a Deputy who stayed alive and then Outlaws, one of them killed.
        var history = Enumerable.Range(0, 23).Select(i => $"{{\"game\":{i},\"pick\":\"WILLY\",\"role\":{(i == 0 ? 4 : 2)},\"death\":{(i == 1 ? 3 : -2)},\"playercount\":\"4\","
            + $"\"wonrole\":1,\"gamelenght\":125000,\"roundscount\":7,\"time\":{1700000000 + i * 86400},\"death_id\":3,\"death_username\":\"Guest 3\"}}");
        var file = Path.GetTempFileName();
        // Only the normal mode carries a roles list: one role played 3 times and won twice.
        File.WriteAllText(file, $"{{\"7\":{{\"stats\":{{\"all\":{Mode(10, 3, 4, "WILLY", 5)},\"normal\":{Mode(6, 2, 3, "ROSE", 4, ",\"roles\":[{\"role\":1,\"role_count\":3,\"role_won\":2}]")},"
            + $"\"vvv\":{Mode(0, 0, 0, "", 0)},\"duel\":{Mode(4, 1, 1, "WILLY", 4)}}},\"history\":[{string.Join(",", history)}]}}}}");
        return file;
    }

    /// <summary>The server stand-in with StatsData, and player 7 on the menu, on the start's default stats address.</summary>
    static void WithWebUser(Action<Program, int> job)
    {
        int port = Program.FreePort();
        // --data hands the stats file to the server, which answers stats for player 7 from it.
        using var server = Program.Server(port, "--data", StatsData());
        // A user id and a game code make this player a logged-in web user.
        using var player = Program.Start(port, "-userid", "7", "-gamecode", "abc");
        player.Show("--- show MenuScene");
        job(player, port);
    }

    [Fact]
    public void SettingsApplyThePackTheLanguageAndTheScreenAndAreKept()
    {
        int port = Program.FreePort();
        // A copy of the data lets the test add its own language file without touching the
        // project's data.
        var dir = Program.CopyOfData();
        // A language named Test whose only UI entry translates GAMES as Partien.
        File.WriteAllText(Path.Combine(dir, "Client", "StreamingAssets", "localization", "test.dat"), "Test\n--UI\nGAMES\nPartien\n");
        // One named prefs file is passed to both starts, so the second start reads what the first
        // saved.
        var prefs = Path.Combine(dir, "prefs.json");
        using var server = Program.Server(port);
        using (var player = Program.StartIn(dir, port, "--prefs", prefs))
        {
            player.Show("--- show MenuScene screen 1920x1080");
            player.Send("click settingsButton");
            var shown = player.Show("dropdown graphicsDropdown 1: Default | bang");
            var languages = Regex.Match(shown, "dropdown languageDropdown \\d+: (.*)").Groups[1].Value.Split(" | ");
            // The language order is read from the dropdown, so the test picks languages by name
            // rather than by position.
            player.Send("choose languageDropdown " + Array.IndexOf(languages, "English"), "click applyButton");
            player.Show("text gamesLabel: Games");
            player.Send("click cardsButton", "click Missed!");
            // With the bang pack (graphics 1) card art is 64x96; with the Default pack it becomes
            // 1x1.
            player.Show("card card id=0 name=MISSED art 64x96");
            // Resolution index 1 is 1600x900, applied here together with fullscreen.
            player.Send("click settingsButton", "choose graphicsDropdown 0", "choose languageDropdown " + Array.IndexOf(languages, "Test"), "choose resolutionDropdown 1", "click fullscreenToggle", "click applyButton");
            player.Show("screen 1600x900 full", "text gamesLabel: Partien");
            player.Send("click cardsButton", "click Missed!");
            player.Show("card card id=0 name=MISSED art 1x1");
        }
        // A new start with the same prefs shows the Test language and the saved dropdown and
        // toggle choices.
        using var again = Program.StartIn(dir, port, "--prefs", prefs);
        again.Show("text gamesLabel: Partien");
        again.Send("click settingsButton");
        again.Show("dropdown graphicsDropdown 0:", "dropdown resolutionDropdown 1:", "toggle fullscreenToggle on");
    }

    [Fact]
    public void CardBrowserFiltersByExpansionAndTypeAndShowsTheClickedCard()
    {
        int port = Program.FreePort();
        using var server = Program.Server(port);
        using var player = Program.Start(port);
        player.Show("--- show MenuScene");
        player.Send("click cardsButton");
        // Without filters 13 labels are listed, Ghost town among them.
        Assert.Equal(13, Regex.Matches(player.Show("text label: Ghost town"), "text label: ").Count);
        // Expansion 1 with card type 2 leaves exactly three cards, in this order.
        player.Send("choose expansionDropdown 1", "choose cardTypeDropdown 2");
        var labels = Regex.Matches(player.Show("dropdown cardTypeDropdown 2"), "text label: (.*)").Select(m => m.Groups[1].Value);
        Assert.Equal(new[] { "Bang!", "Missed!", "Beer" }, labels);
        player.Send("click Missed!");
        player.Show("card card id=0 name=MISSED");
    }

    [Fact]
    public void StatsComeFromTheServiceAndWithoutAWebIdTheNotice() => WithWebUser((player, port) =>
    {
        player.Send("click statsButton");
        var shown = player.Show("text titleText: Duels");
        // 3 and 66% come from the normal mode's one role: 2 won of 3, rounded down from 66.7.
        Assert.Contains("text allGamesText: 3\ntext winRateText: 66%\n", shown);
        // Normal games: 2 of 6 won is 33% and 3 deaths of 6 is 50%; with 4 picks no favourite is
        // named, while 5 picks in all games name Willy the Kid.
        Assert.Contains("text titleText: Normal games\ntext characterText: No favourite character yet\ntext allGamesText: 6\ntext winRateText: 33%\ntext deathRateText: 50%\n", shown);
        // All games: 3 of 10 won is 30%, 4 of 10 deaths is 40%, and the favourite's 2 wins of 5
        // picks is 40%.
        Assert.Contains("text titleText: All games\ntext characterText: Willy the Kid\ntext allGamesText: 10\ntext winRateText: 30%\ntext deathRateText: 40%\ntext allGamesText: 5\ntext winRateText: 40%\n", shown);
        using var guest = Program.Start(port);
        guest.Show("--- show MenuScene");
        guest.Send("click statsButton");
        // A player without a user id gets the log-in notice and no stats blocks at all.
        Assert.DoesNotContain("titleText", guest.Show("text invalidUserInfo: Log in from the website to see your statistics"));
    });

    [Fact]
    public void HistoryPagesWithFirstPreviousNextAndLast() => WithWebUser((player, _) =>
    {
        player.Send("click historyButton");
        var shown = player.Show("text pageText: 1/3");
        // gamelenght 125000 shows as 2:05 and wonrole 1 as Sheriff, in green for the Deputy entry
        // and in red for the Outlaw ones.
        Assert.Contains("text date: 14.11.23\ntext players: 4\ntext yourRole: Deputy\ntext roleWon #00FF00: Sheriff\ntext rounds: 7\ntext gameLenght: 2:05\ntext character: Willy the Kid\ntext status #00FF00: Alive\n", shown);
        Assert.Contains("text yourRole: Outlaw\ntext roleWon #FF0000: Sheriff\ntext rounds: 7\ntext gameLenght: 2:05\ntext character: Willy the Kid\ntext status #FF0000: Killed by Guest 3\n", shown);
        Assert.Contains("button firstPageButton (disabled)\nbutton prevPageButton (disabled)\nbutton nextPageButton\nbutton lastPageButton\n", shown);
        player.Send("click lastPageButton");
        // 23 entries make three pages: 10, 10 and the 3 left over.
        shown = player.Show("text pageText: 3/3");
        Assert.Equal(3, Regex.Matches(shown, "text date: ").Count);
        Assert.Contains("button nextPageButton (disabled)\nbutton lastPageButton (disabled)\n", shown);
        player.Send("click prevPageButton");
        Assert.Contains("text date: 24.11.23\n", player.Show("text pageText: 2/3"));
        player.Send("click nextPageButton");
        player.Show("text pageText: 3/3");
        player.Send("click firstPageButton");
        player.Show("text pageText: 1/3");
    });
}
