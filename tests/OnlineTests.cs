// The online jobs (N1-N5) from the menu and the server stand-in's rules, against the built
// stubs/GameServer started on 127.0.0.1 at a free port for each test.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : IDisposable
{
    /// <summary>
    /// One server process per test, killed in Dispose.
    /// </summary>
    readonly Process _server;
    readonly string _url;
    readonly HttpClient _http = new HttpClient();

    public OnlineTests()
    {
        _url = "http://127.0.0.1:" + freePort() + "/";
        // DOTNET_HOST_PATH points to the running dotnet host when set; otherwise "dotnet" is taken
        // from the PATH.
        ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        // The server assembly is expected beside the test assembly and gets the port as its only
        // argument.
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
        start.ArgumentList.Add(new Uri(_url).Port.ToString());
        _server = Process.Start(start);
        ManualResetEventSlim listening = new ManualResetEventSlim();
        // The constructor blocks until the server prints a line containing "listening", for up to
        // 30 s; reading lines requires the redirected output set above.
        _server.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("listening")) listening.Set(); };
        _server.BeginOutputReadLine();
        Assert.True(listening.Wait(TimeSpan.FromSeconds(30)), "the server did not start");
    }

    public void Dispose()
    {
        // Waiting for exit before the host reset ends the process before the next test starts its
        // own server.
        _server.Kill();
        _server.WaitForExit();
        Host.reset();
    }

    static int freePort()
    {
        // Port 0 lets the system pick a free loopback port, which is read back and released.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>A request to the server as another client makes it: GET, or POST with fields name, value, ...</summary>
    string call(string route, params string[] fields)
    {
        // Routes sit under "v-1-0-0/". Fields come in name, value pairs: call("send/3",
        // "playerID", "2", "punchline", "1") posts playerID=2&punchline=1.
        string url = _url + "v-1-0-0/" + route;
        if (fields.Length == 0)
            return _http.GetStringAsync(url).Result;
        List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
        for (int i = 0; i < fields.Length; i += 2)
            form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
        return _http.PostAsync(url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    static void click(string name)
    {
        Assert.True(Host.click(name), "no " + name);
        // Each click waits one second so the client's request and its reply are done before the
        // next step.
        Host.wait(1f);
    }

    static string message { get { return Host.find<Text>("Message").text; } }

    static string saved(string file) { return File.ReadAllText(Path.Combine(Application.persistentDataPath, file)); }

    /// <summary>The menu client connects and waits; a partner entered first; the client finds it.</summary>
    string pair()
    {
        Play.scene("menu", "--server", _url);
        click("Connect");
        string partner = call("addnewplayer", "pseudo", "other");
        // The partner enters with the same file version as the client, or an empty one when none
        // is set.
        call("enterwaitingroom/" + partner, "file_version", ValuesManager.instance.settings.fileToLoad ?? "");
        click("EnterWaitingRoom");
        click("FindPartner");
        return partner;
    }

    [Fact]
    public void OnlineConnectRegistersThenFindsTheSavedPlayerAndReportsNoServer()
    {
        Play.scene("menu", "--server", _url);
        click("Connect");
        Assert.Equal("Connected", message);
        // A fresh player is saved with room -1; the same file later holds room|1|False|seed, as
        // the pairing test shows.
        Assert.Equal("-1|1|False|0", saved("networkData.dat"));
        Assert.Equal(_url, saved("server.dat"));

        string data = Application.persistentDataPath;
        Play.scene("menu", "--server", _url);
        // The new scene gets a new data folder, so the earlier one is put back for the restarted
        // client to find its saved player.
        Application.persistentDataPath = data;
        click("Connect");
        Assert.Equal("Connected", message);
        Assert.Equal(1, AsynchronousNetworkManager.instance.playerID);
        // The next registration gets id 2, so the restarted client did not register again.
        Assert.Equal("2", call("addnewplayer", "pseudo", "other"));

        // A free port has nothing listening on it, so the connection fails and only the Connect
        // button is left.
        Play.scene("menu", "--server", "http://127.0.0.1:" + freePort() + "/");
        click("Connect");
        Assert.Equal("Connection failed", message);
        Assert.NotNull(Host.find<Button>("Connect"));
        Assert.Null(Host.find<Button>("EnterWaitingRoom"));
    }

    [Fact]
    public void OnlineWaitingRoomExitsThenPairsAndSwitchesToTheOnlineScene()
    {
        Play.scene("menu", "--server", _url);
        click("Connect");
        click("EnterWaitingRoom");
        click("ExitWaitingRoom");
        Assert.Equal("Left the waiting room", message);
        string partner = call("addnewplayer", "pseudo", "other");
        call("enterwaitingroom/" + partner, "file_version", ValuesManager.instance.settings.fileToLoad ?? "");
        // After the client has left, the partner finds no one.
        Assert.Equal("false", call("findpartner/" + partner));

        click("EnterWaitingRoom");
        click("FindPartner");

        AsynchronousNetworkManager network = AsynchronousNetworkManager.instance;
        Assert.Equal(MenuScene.onlineScene, SceneManager.activeSceneName);
        // Once paired, the partner sees the same room and seed as the client, which becomes the
        // second player and waits as receiver.
        Assert.Equal("true|" + network.roomID + "|true|" + network.seed, call("findpartner/" + partner));
        Assert.False(network.isFirstPlayer);
        Assert.Equal(NetworkState.Receiver, network.state);
        Assert.Equal(network.roomID + "|1|False|" + network.seed, saved("networkData.dat"));
    }

    const string Welcome = "Entrez vite, vous êtes trempé !";
    const string Thanks = "Merci ! Je m'appelle Téo. Vous savez que votre lampe ne tourne plus ?";

    [Fact]
    public void N3_TurnsGoBothWaysAndAClosedRoomInterrupts()
    {
        string partner = pair();
        string room = AsynchronousNetworkManager.instance.roomID.ToString();
        Assert.Contains("other_turn: \"Au tour de l'autre joueur...\"", Host.screen());
        call("send/" + room, "playerID", partner, "punchline", "1");
        // Six seconds let the client poll the room and play the partner's line.
        Host.wait(6f);
        Assert.Contains("chunk_0/message_0/text: \"" + Welcome + "\"", Host.screen());
        click(Thanks);
        Assert.Contains("other_turn", Host.screen());
        Assert.Equal("5|false", call("receive/" + room, "playerID", partner));
        Assert.Equal(NetworkState.Receiver, AsynchronousNetworkManager.instance.state);

        // Closing the room ends the client's game and removes the other player's turn banner.
        call("close/" + room);
        Host.wait(6f);
        Assert.True(GameManager.instance.end);
        string s = Host.screen();
        Assert.Contains("reset/label: \"Recommencer\"", s);
        Assert.DoesNotContain("other_turn", s);
    }

    /// <summary>Sends these moves (player, line) to the paired room, then restarts the client on its data and connects.</summary>
    void resumeAfter(params string[][] moves)
    {
        string room = AsynchronousNetworkManager.instance.roomID.ToString();
        foreach (string[] move in moves)
            call("send/" + room, "playerID", move[0], "punchline", move[1]);
        string data = Application.persistentDataPath;
        Play.scene("menu", "--server", _url);
        Application.persistentDataPath = data;
        click("Connect");
    }

    /// <summary>
    /// The room holds both players' lines (this client, id 1, is player 2), neutral lines played between
    /// them; the restarted client replays them, sends none again, then receives the next one.
    /// </summary>
    [Fact]
    public void N4_ARestartedClientReplaysItsRoomWithoutSendingThenPlaysOn()
    {
        string partner = pair();
        string room = AsynchronousNetworkManager.instance.roomID.ToString();
        resumeAfter(new[] { partner, "1" }, new[] { "1", "5" }, new[] { partner, "8" }, new[] { "1", "12" });
        Assert.False(ValuesManager.instance.retrieving);
        string s = Host.screen();
        Assert.Contains("chunk_0/message_1/text: \"" + Thanks + "\"", s);
        Assert.Contains("chunk_1/message_1/text: \"Je lève la lanterne.", s);
        Assert.Contains("other_turn", s);
        Assert.Equal("5,12|false", call("receive/" + room, "playerID", partner));

        call("send/" + room, "playerID", partner, "punchline", "14");
        Host.wait(6f);
        Assert.Contains("chunk_1/message_3/text: \"Laissez ça.", Host.screen());
    }

    [Fact]
    public void ALineLiveAfterAReplayGoesAfterTheReplayedOnesInTheirChunk()
    {
        string partner = pair();
        resumeAfter(new[] { partner, "1" }, new[] { "1", "4" }, new[] { partner, "7" });
        Host.wait(1f);
        string s = Host.screen();
        Assert.Contains("chunk_0/message_0/text: \"" + Welcome + "\"", s);
        Assert.Contains("chunk_0/message_1/text: \"Pardon de vous déranger", s);
        Assert.Contains("chunk_0/message_2/text: \"Le mécanisme est bloqué.", s);
        Assert.Contains("chunk_0/message_3/text: \"Ils grimpent", s);
    }

    [Fact]
    public void AResumedClientLoadsTheCheckpointsOfItsReplayedLines()
    {
        string partner = pair();
        resumeAfter(new[] { partner, "1" }, new[] { "1", "5" }, new[] { partner, "8" }, new[] { "1", "12" }, new[] { partner, "14" });
        float trust;
        CountersManager.instance.getCounterValue("trust", out trust);
        // Replaying the lines loads their checkpoints, giving trust 4.
        Assert.Equal(4f, trust);
        call("send/" + AsynchronousNetworkManager.instance.roomID, "playerID", partner, "punchline", "18");
        click("continue");
        Host.wait(6f);
        // Back to the checkpoint of line 8, with its trust.
        CountersManager.instance.getCounterValue("trust", out trust);
        Assert.Equal(3f, trust);
    }

    [Fact]
    public void N5_QuitAsksThenClosesTheRoomAndRemovesThePlayer()
    {
        string partner = pair();
        int room = AsynchronousNetworkManager.instance.roomID;
        click("quit");
        Assert.Contains("popup/panel/text: \"Voulez-vous vraiment quitter la partie ?\"", Host.screen());
        // Answering no keeps the client in the online scene and leaves the room open.
        click("no");
        Assert.Equal(MenuScene.onlineScene, SceneManager.activeSceneName);
        Assert.Equal("none|false", call("receive/" + room, "playerID", partner));

        click("quit");
        // Answering yes closes the room, removes the player on the server and saves room -1 again.
        click("yes");
        Assert.Equal("menu", SceneManager.activeSceneName);
        Assert.Equal("none|true", call("receive/" + room, "playerID", partner));
        Assert.Equal("false", call("findExistingPlayer/1"));
        Assert.StartsWith("-1|1|", saved("networkData.dat"));
    }
}
