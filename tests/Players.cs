using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>
/// A program of the solution run as a process: the server stand-in or the start, driven through
/// its console the way a player (or the server's operator) would.
/// </summary>
public sealed class Program : IDisposable
{
    static readonly string Root = FindRoot();
    readonly Process process;
    readonly List<string> lines = new List<string>();
    int cursor;

    Program(string project, string dll, IEnumerable<string> args, string dir = null)
    {
        var config = Path.GetFileName(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)));
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir ?? Root };
        info.ArgumentList.Add(Path.Combine(Root, project, "bin", config, "net10.0", dll));
        foreach (var a in args) info.ArgumentList.Add(a);
        process = Process.Start(info);
        process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.BeginOutputReadLine();
    }

    static string FindRoot()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "Client.slnx"))) return dir.FullName;
        throw new DirectoryNotFoundException("Client.slnx");
    }

    public static int FreePort()
    {
        using var udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        udp.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        using var tcp = new TcpListener(IPAddress.Loopback, ((IPEndPoint)udp.LocalEndPoint).Port + 1);
        tcp.Start();
        return ((IPEndPoint)udp.LocalEndPoint).Port;
    }

    /// <summary>The server stand-in on a free port; its stats service listens on the next one.</summary>
    public static Program Server(int port, params string[] args)
    {
        var server = new Program("stubs/Server", "Server.dll", new[] { port.ToString() }.Concat(args));
        server.WaitFor("listening on");
        return server;
    }

    public static Program Start(int port, params string[] args) => StartIn(null, port, args);

    /// <summary>
    /// The start run from dir, which then holds the client's data (Client/StreamingAssets and
    /// Client/Data); a fresh prefs file unless args name one.
    /// </summary>
    public static Program StartIn(string dir, int port, params string[] args) =>
        new Program("example", "example.dll", new[] { "--port", port.ToString() }
            .Concat(args.Contains("--prefs") ? args : args.Prepend(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json")).Prepend("--prefs")), dir);

    /// <summary>A copy of the client's data in a new folder, to run the start from.</summary>
    public static string CopyOfData()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        foreach (var file in new[] { "StreamingAssets", "Data" }.SelectMany(d => Directory.GetFiles(Path.Combine(Root, "Client", d), "*", SearchOption.AllDirectories)))
        {
            var copy = Path.Combine(dir, Path.GetRelativePath(Root, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return dir;
    }

    public void Send(params string[] commands)
    {
        foreach (var c in commands) process.StandardInput.WriteLine(c);
        process.StandardInput.Flush();
    }

    /// <summary>Waits for a line holding text, after the last line found; returns it.</summary>
    public string WaitFor(string text, int seconds = 15)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until)
        {
            lock (lines)
                for (; cursor < lines.Count; cursor++)
                    if (lines[cursor].Contains(text)) return lines[cursor++];
            Thread.Sleep(20);
        }
        lock (lines) throw new Xunit.Sdk.XunitException($"no '{text}' in:\n" + string.Join("\n", lines.TakeLast(60)));
    }

    /// <summary>Whether any line so far holds text.</summary>
    public bool Printed(string text)
    {
        lock (lines) return lines.Any(l => l.Contains(text));
    }

    /// <summary>Everything `show` reports, once it holds each of the given texts.</summary>
    public string Show(params string[] expected)
    {
        var until = DateTime.Now.AddSeconds(15);
        string shown;
        do
        {
            Send("show");
            WaitFor("--- show");
            int from = cursor - 1;
            WaitFor("--- end");
            lock (lines) shown = string.Join("\n", lines.Skip(from).Take(cursor - from - 1)) + "\n";
            if (expected.All(shown.Contains)) return shown;
            Thread.Sleep(100);
        } while (DateTime.Now < until);
        throw new Xunit.Sdk.XunitException($"expected [{string.Join(", ", expected)}] in:\n{shown}");
    }

    public void Dispose()
    {
        try { Send("quit"); process.WaitForExit(3000); } catch (IOException) { }
        if (!process.HasExited) process.Kill(true);
        process.Dispose();
    }
}

/// <summary>A server stand-in and two players, the first the owner of game 1.</summary>
public sealed class Table : IDisposable
{
    public readonly Program server, owner, guest;

    public Table(string pass = null, bool join = true)
    {
        int port = Program.FreePort();
        server = Program.Server(port);
        owner = Program.Start(port);
        owner.Show("--- show MenuScene");
        guest = Program.Start(port);
        guest.Show("--- show MenuScene");
        owner.Send("click createButton", "type gameName Table");
        if (pass != null) owner.Send("click togglePrivate", "type gamePass " + pass);
        owner.Send("click createGameButton");
        owner.Show("--- show LobbyScene", "text username: Guest 1");
        if (!join) return;
        guest.Show("text gameNameText: Table");
        guest.Send("click Table", "click joinButton");
        if (pass != null) guest.Send("type gamePass " + pass, "click joinGameButton");
        guest.Show("--- show LobbyScene");
        owner.Show("text username: Guest 2");
    }

    /// <summary>Both players in the game scene.</summary>
    public Table Started()
    {
        owner.Send("click startGameButton");
        owner.Show("--- show GameScene");
        guest.Show("--- show GameScene");
        return this;
    }

    public void Dispose()
    {
        guest.Dispose();
        owner.Dispose();
        server.Dispose();
    }
}
