/*
 * Runs the player against a test server on a free port. A guest, and then a user given on the
 * command line, log in and reach the menu. With no server, the connect screen reports the failure,
 * connects once clicked, and comes back when the server quits.
 */
using Xunit;

/// <summary>Connect and log in; the server down or closing.</summary>
public class ConnectTests
{
    [Fact]
    public void LogsInAsGuestAndOpensTheMenu()
    {
        int port = Program.FreePort();
        using var server = Program.Server(port);
        using var player = Program.Start(port);
        player.Show("--- show MenuScene", "text serverCountText: 0");
        server.WaitFor("login Guest 1");
        using var user = Program.Start(port, "-userid", "42", "-gamecode", "abc");
        user.Show("--- show MenuScene");
        server.WaitFor("login User 42");
    }

    [Fact]
    public void ShowsTheReasonAndConnectsAgain()
    {
        int port = Program.FreePort();
        using var player = Program.Start(port);
        // The player starts before any server listens on the port, so its first connection fails.
        player.Show("text connectingText: Connection failed", "button connectButton\n");
        using var server = Program.Server(port);
        player.Send("click connectButton");
        player.Show("--- show MenuScene");
        server.Send("quit");
        player.Show("--- show ConnectScene", "text connectingText: Connection closed", "button connectButton\n");
    }
}
