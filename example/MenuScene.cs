// The menu scene's objects, as the scene holds them: the managers, the server choice and the
// buttons of the online actions, their events wired as the Inspector would.
using UnityEngine;
using UnityEngine.UI;

public static partial class MenuScene
{
    public const string onlineScene = "scene-test_online";

    /// <summary>The settings' controls on the menu's canvas (example/MenuSettings.cs).</summary>
    static partial void settings(GameObject canvas);

    public static void build()
    {
        string server = Scenes.options.server ?? "http://127.0.0.1:8080/";
        server = server.EndsWith("/") ? server : server + "/";

        // The managers, each on its own root object; one kept from an earlier scene removes the new
        // one. The Inspector's fields are set before Awake.
        GameObject manager = Build.obj("[VALUES_MANAGER]", null);
        manager.SetActive(false);
        ValuesManager values = manager.AddComponent<ValuesManager>();
        Build.set(values, "settings", Scenes.settings);
        values.serverURL = server;
        manager.SetActive(true);
        Build.obj("[NETWORK_MANAGER]", null, typeof(AsynchronousNetworkManager));
        Build.obj("[NETWORK_DATA_MANAGER]", null, typeof(NetworkDataManager));
        Build.obj("[APPLICATION_MANAGER]", null, typeof(ApplicationManager));

        GameObject canvas = Build.canvas("Canvas", 1000f, 1600f);
        Build.text("Title", canvas.transform, "Menu", 40);
        Text message = Build.text("Message", canvas.transform, string.Empty);

        // The server choice: its three entries all on this machine.
        GameObject choice = Build.obj("Server", canvas.transform);
        Build.topLeft(choice, 300f, 60f);
        ChangeServerAction change = choice.AddComponent<ChangeServerAction>();
        Build.set(change, "serverURL", server);
        Build.set(change, "boxURL", server);
        Build.set(change, "localURL", server);
        Dropdown dropdown = choice.AddComponent<Dropdown>();
        dropdown.AddOptions(new System.Collections.Generic.List<string> { "server", "box", "local" });
        dropdown.onValueChanged.addPersistentListener(change, "onValueChanged");

        // Connect: the saved room is resumed, else the saved player is found or a new one registered.
        Button connect = button(canvas, "Connect", "Connect", 1);
        LoadNetworkDataAction load = connect.gameObject.AddComponent<LoadNetworkDataAction>();
        ServerConnectionAction connection = connect.gameObject.AddComponent<ServerConnectionAction>();
        Button enter = button(canvas, "EnterWaitingRoom", "Enter the waiting room", 2);
        EnterWaitingRoomAction entering = enter.gameObject.AddComponent<EnterWaitingRoomAction>();
        Button find = button(canvas, "FindPartner", "Find a partner", 3);
        FindPartner partner = find.gameObject.AddComponent<FindPartner>();
        Button exit = button(canvas, "ExitWaitingRoom", "Exit the waiting room", 4);
        ExitWaitingRoomAction exiting = exit.gameObject.AddComponent<ExitWaitingRoomAction>();
        Button disconnect = button(canvas, "Disconnect", "Disconnect", 5);
        ServerDisconnectionAction disconnection = disconnect.gameObject.AddComponent<ServerDisconnectionAction>();
        // Play: the offline game, with the settings chosen here.
        Button play = button(canvas, "Play", "Play", 6);
        play.onClick.addPersistentListener(ApplicationManager.instance, "switchScene", "flow");

        connect.onClick.addPersistentListener(load, "execute");
        load.onSuccess.addPersistentListener(message, "set_text", "Resuming the saved room");
        load.onFailure.addPersistentListener(connection, "execute");
        shows(connection.onSuccess, message, "Connected", new[] { enter, disconnect }, new[] { connect });
        connection.onFailure.addPersistentListener(message, "set_text", "Connection failed");

        enter.onClick.addPersistentListener(entering, "execute");
        shows(entering.onSuccess, message, "In the waiting room", new[] { find, exit }, new[] { enter });
        entering.onFailure.addPersistentListener(message, "set_text", "Could not enter the waiting room");

        find.onClick.addPersistentListener(partner, "start");
        find.onClick.addPersistentListener(message, "set_text", "Looking for a partner...");
        partner.onSuccess.addPersistentListener(message, "set_text", "Partner found");
        partner.onSuccess.addPersistentListener(ApplicationManager.instance, "switchScene", onlineScene);

        exit.onClick.addPersistentListener(partner, "stop");
        exit.onClick.addPersistentListener(exiting, "execute");
        shows(exiting.onSuccess, message, "Left the waiting room", new[] { enter }, new[] { find, exit });
        exiting.onFailure.addPersistentListener(message, "set_text", "Could not leave the waiting room");

        disconnect.onClick.addPersistentListener(disconnection, "execute");
        shows(disconnection.onSuccess, message, "Disconnected", new[] { connect }, new[] { enter, find, exit, disconnect });
        disconnection.onFailure.addPersistentListener(message, "set_text", "Disconnection failed");

        foreach (Button b in new[] { enter, find, exit, disconnect })
        {
            b.gameObject.SetActive(false);
        }
        settings(canvas);
    }

    static Button button(GameObject canvas, string name, string label, int row)
    {
        Button b = Build.button(name, canvas.transform, label, 400f);
        ((RectTransform)b.transform).anchoredPosition = new Vector2(0f, -100f * row);
        return b;
    }

    /// <summary>An event showing a message, then the next buttons in place of the others.</summary>
    static void shows(UnityEngine.Events.UnityEvent e, Text message, string text, Button[] shown, Button[] hidden)
    {
        e.addPersistentListener(message, "set_text", text);
        foreach (Button b in shown)
        {
            e.addPersistentListener(b.gameObject, "SetActive", true);
        }
        foreach (Button b in hidden)
        {
            e.addPersistentListener(b.gameObject, "SetActive", false);
        }
    }
}
