// The choice scene's objects, as the scene holds them: `flow offline|solo|debug [pc]`, and the online
// scene the menu switches to. Background and character images, the feed (mobile chunks, or the pc
// message with `pc`) with the choice buttons, its reset button and feedbacks, the delayer input, the
// fader, the popup, the managers and the prefabs they instantiate; online, the network receiver and
// the quit button. Roots are built inactive and woken at the end, as a loaded scene wakes once every
// serialized field is set.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class FlowScene
{
    public static void build()
    {
        build(Scenes.options.has("solo") ? GameManager.Mode.Solo : GameManager.Mode.Offline);
    }

    public static void build(GameManager.Mode mode)
    {
        Options o = Scenes.options;

        // Kept from the menu: the values, with the menu's debug choice unless the start asks for debug.
        GameObject values = new GameObject("ValuesManager");
        values.SetActive(false);
        values.AddComponent<ValuesManager>().settings = Scenes.settings;
        values.SetActive(true);
        if (o.has("debug"))
        {
            ValuesManager.instance.debugMode = true;
        }

        GameObject canvas = Build.canvas("Canvas", 1000f, 1600f);
        canvas.SetActive(false);
        Transform c = canvas.transform;
        SpriteSwapper background = swapper("background", c, "Backgrounds");
        Build.stretch(background.gameObject);
        SpriteSwapper character = swapper("character", c, "Characters");
        Build.rect(character.gameObject, Vector2.one * 0.5f, Vector2.one * 0.5f, Vector2.one * 0.5f, new Vector2(400f, 600f), Vector2.zero);

        // The feed: the ScrollRect's content holds the messages' "content", the buttons below them,
        // then the reset button and feedbacks placed under the messages when shown.
        GameObject feed = Build.obj("feed", c, typeof(ScrollRect));
        Build.stretch(feed);
        GameObject scrolled = Build.obj("feed_content", feed.transform);
        Build.topStretch(scrolled, 0f);
        Build.topStretch(Build.obj("content", scrolled.transform), 0f);
        GameObject buttons = Build.obj("buttons", scrolled.transform, typeof(ButtonsManager));
        Build.topStretch(buttons, 0f);
        GameObject reset = Build.button("reset", scrolled.transform, "Recommencer", 400f, 80f).gameObject;
        Build.rect(reset, new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(400f, 80f), Vector2.zero);
        reset.SetActive(false);
        GameObject waiting = Build.text("waiting", scrolled.transform, "...", 28).gameObject;
        Build.topStretch(waiting, 60f).gameObject.SetActive(false);
        GameObject otherTurn = Build.text("other_turn", scrolled.transform, "Au tour de l'autre joueur...", 24).gameObject;
        Build.topStretch(otherTurn, 60f).gameObject.SetActive(false);
        ScrollRect scroll = feed.GetComponent<ScrollRect>();
        scroll.content = (RectTransform)scrolled.transform;
        scroll.viewport = (RectTransform)feed.transform;

        TextUpdater updater;
        if (o.has("pc"))
        {
            Build.messageTemplate("Prefabs/InGame/PC/message_template");
            TextUpdater_PC pc = scrolled.AddComponent<TextUpdater_PC>();
            pc.onNewMessage = new UnityEventAction();
            pc.onNewMessage.addPersistentListener(pc, "updateMessage");
            updater = pc;
        }
        else
        {
            updater = scrolled.AddComponent<TextUpdater_Mobile>();
        }
        updater.buttons = (RectTransform)buttons.transform;
        updater.resetButton = (RectTransform)reset.transform;
        updater.waitingFeedback = (RectTransform)waiting.transform;
        updater.otherPlayerTurnFeedback = (RectTransform)otherTurn.transform;
        // A resized feed scrolls to its bottom.
        updater.onResizeRect.addPersistentListener(scroll, "set_verticalNormalizedPosition", 0f);

        GameObject endLabel = Build.text("end", c, "Fin", 40).gameObject;
        Build.rect(endLabel, Vector2.one * 0.5f, Vector2.one * 0.5f, Vector2.one * 0.5f, new Vector2(400f, 60f), Vector2.zero);
        endLabel.SetActive(false);

        // The delayer input: a full-screen button (or an upward swipe) shown while the Delayer waits.
        Button input = Build.button("continue", c, "Touchez pour continuer", 1000f, 1600f);
        Build.stretch(input.gameObject);
        DelayerInputAction action = input.gameObject.AddComponent<DelayerInputAction>();
        input.gameObject.AddComponent<DelayerInputFeedback>();
        input.onClick.addPersistentListener(action, "execute");

        GameObject fader = Build.obj("fader", c, typeof(Image));
        Build.stretch(fader);
        fader.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/plane");
        fader.AddComponent<PlaneFader>();

        InGamePopup popup = Build.obj("popup", c, typeof(InGamePopup)).GetComponent<InGamePopup>();
        Build.stretch(popup.gameObject);
        popup.panel = Build.obj("panel", popup.transform, typeof(Image));
        Build.rect(popup.panel, Vector2.one * 0.5f, Vector2.one * 0.5f, Vector2.one * 0.5f, new Vector2(800f, 400f), Vector2.zero);
        popup.text = Build.text("text", popup.panel.transform, string.Empty, 28);
        popup.yesButton = Build.button("yes", popup.panel.transform, string.Empty);
        popup.noButton = Build.button("no", popup.panel.transform, string.Empty);

        // Offline, "Recommencer" starts the scene again. Online, it leaves the ended game as quitting
        // does (the room closed, the player removed), back to the menu; quitting asks first.
        Button resetButton = reset.GetComponent<Button>();
        if (mode == GameManager.Mode.Online)
        {
            Button quit = Build.button("quit", c, "Quitter", 200f, 60f);
            ((RectTransform)quit.transform).anchoredPosition = new Vector2(800f, 0f);
            QuitOnlineAction quitting = quit.gameObject.AddComponent<QuitOnlineAction>();
            ServerDisconnectionAction disconnection = quit.gameObject.AddComponent<ServerDisconnectionAction>();
            quit.onClick.addPersistentListener(quitting, "execute");
            quitting.onExecute.addPersistentListener(disconnection, "execute");
            disconnection.onSuccess.addPersistentListener(ApplicationManager.instance, "switchScene", "menu");
            resetButton.onClick.addPersistentListener(disconnection, "execute");
        }
        else
        {
            resetButton.onClick.addPersistentListener(ApplicationManager.instance, "switchScene", "flow");
        }

        GameObject managers = new GameObject("managers");
        managers.SetActive(false);
        Transform m = managers.transform;
        GameManager game = Build.obj("GameManager", m, typeof(GameManager)).GetComponent<GameManager>();
        Build.set(game, "_mode", mode);
        if (mode == GameManager.Mode.Online)
        {
            Build.obj("NetworkReceiver", m, typeof(NetworkReceiver));
        }
        Delayer delayer = Build.obj("Delayer", m, typeof(Delayer)).GetComponent<Delayer>();
        foreach (System.Type t in new[] { typeof(SearchEngine), typeof(Simulation), typeof(CountersManager), typeof(TagsDelayer), typeof(CodedWordsManager), typeof(PlayerData), typeof(MessageCreator), typeof(RegexManager), typeof(SoundsManager), typeof(PortraitsContainer), typeof(EventSystem) })
        {
            Build.obj(t.Name, m, t);
        }
        ObjectsPooler pooler = Build.obj("ObjectsPooler", m, typeof(ObjectsPooler)).GetComponent<ObjectsPooler>();
        Build.set(pooler, "_pools", new[] { Build.pool(chunk(), 4), Build.pool(Build.messageTemplate("Prefabs/InGame/message_template"), 20), Build.pool(kinematic("kin_lightning"), 1) });

        // A kinematic is the pooled prefab of its name, and the Delayer waits while it plays.
        EventsManager events = Build.obj("EventsManager", m, typeof(EventsManager)).GetComponent<EventsManager>();
        events.onChangeBackground = new UnityEventString();
        events.onChangeBackground.addPersistentListener(background, "swap");
        events.onChangeCharacter = new UnityEventString();
        events.onChangeCharacter.addPersistentListener(character, "swap");
        events.onLaunchKinematic = new UnityEventString();
        events.onLaunchKinematic.addPersistentListener(delayer, "pause", true);
        events.onLaunchKinematic.addPersistentListener(pooler, "instantiate");
        events.onEnd.addPersistentListener(endLabel, "SetActive", true);

        managers.SetActive(true);
        canvas.SetActive(true);
    }

    static SpriteSwapper swapper(string name, Transform parent, string folder)
    {
        SpriteSwapper s = Build.obj(name, parent, typeof(Image), typeof(SpriteSwapper)).GetComponent<SpriteSwapper>();
        s.folder = folder;
        return s;
    }

    /// <summary>A choice button: its label, and the portrait of whom the line is addressed to.</summary>
    public static GameObject gameButton()
    {
        GameObject prefab = Resources.newPrefab("Prefabs/InGame/GameButton");
        Build.rect(prefab, new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(900f, 100f), Vector2.zero);
        Build.text("label", prefab.transform, string.Empty, 24);
        GameObject portrait = Build.obj("portrait", prefab.transform, typeof(Image));
        Build.rect(portrait, Vector2.zero, Vector2.up, new Vector2(1f, 0.5f), new Vector2(80f, 0f), Vector2.zero);
        prefab.AddComponent<Image>();
        prefab.AddComponent<Button>();
        prefab.AddComponent<GameButton>();
        return prefab;
    }

    static GameObject chunk()
    {
        GameObject prefab = Resources.newPrefab("Prefabs/InGame/chunk");
        Build.rect(prefab, new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(1000f, 0f), Vector2.zero);
        prefab.AddComponent<Chunk>();
        return prefab;
    }

    /// <summary>
    /// A cutscene: its lines are those tagged with its name and their first children; its
    /// animation pauses at the end of part 1 (1.5 s) until a line tagged 2 is shown, and ends at 3 s.
    /// </summary>
    static GameObject kinematic(string name)
    {
        GameObject prefab = Resources.newPrefab("Kinematics/" + name);
        Build.rect(prefab, Vector2.zero, Vector2.zero, Vector2.zero, new Vector2(1000f, 1600f), Vector2.zero);
        GameObject box = Build.obj("textbox", prefab.transform, typeof(CanvasGroup));
        Build.stretch(box);
        box.GetComponent<CanvasGroup>().alpha = 0f;
        box.AddComponent<ReceiverCanvasAlpha>().speed = 4f;
        Button caption = Build.button("caption", box.transform, null, 900f, 120f);
        Build.rect(caption.gameObject, new Vector2(0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(900f, 120f), new Vector2(0f, 100f));
        Build.text("text", caption.transform, string.Empty, 28);
        Animator animator = prefab.AddComponent<Animator>();
        animator.length = 3f;
        AnimationEvent pause = new AnimationEvent();
        pause.time = 1.5f;
        pause.functionName = "pause";
        animator.events.Add(pause);
        prefab.AddComponent<Kinematic>().textBoxContainer = box;
        return prefab;
    }
}
