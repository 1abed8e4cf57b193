// The menu scene's settings, as the scene holds them: the delay, debug and player controls, the
// language buttons, the platform's achievements manager (--platform ios|android), a link, the
// window's size and a hint shown after a delay; their events wired as the Inspector would.
using UnityEngine;
using UnityEngine.UI;

public static partial class MenuScene
{
    static partial void settings(GameObject canvas)
    {
        Build.obj("[LANGUAGE_MANAGER]", null, typeof(LanguageManager));
        Build.obj("[SUCCESS_MANAGER]", null, typeof(SuccessManager));
        Build.obj("[RESOLUTION]", null, typeof(SetResolution));

        // The settings: SetupSettingsUI shows the current values at Start, SetValuesManager writes changes.
        GameObject panel = Build.obj("Settings", canvas.transform);
        Build.topLeft(panel, 400f, 800f).anchoredPosition = new Vector2(500f, -100f);
        SetValuesManager setter = panel.AddComponent<SetValuesManager>();
        Slider delay = control<Slider>(panel, "Delay", 0);
        delay.maxValue = 2f;
        delay.onValueChanged.addPersistentListener(setter, "setDelay");
        Toggle debug = control<Toggle>(panel, "Debug", 1);
        debug.onValueChanged.addPersistentListener(setter, "setDebugMode");
        Dropdown player = control<Dropdown>(panel, "Player", 2);
        player.AddOptions(new System.Collections.Generic.List<string> { "Player01", "Player02" });
        player.onValueChanged.addPersistentListener(setter, "setPlayer");
        SetupSettingsUI shown = panel.AddComponent<SetupSettingsUI>();
        shown.delaySlider = delay;
        shown.debugModeToggle = debug;
        shown.playersDropdown = player;

        // One button per language; the chosen one is shown beside them.
        Text chosen = Build.text("Language", panel.transform, LanguageManager.instance.lang.ToString());
        place(chosen.gameObject, 3);
        int row = 4;
        foreach (Language lang in System.Enum.GetValues(typeof(Language)))
        {
            Button b = button(panel, lang.ToString(), lang.ToString(), row++);
            LangSelectionAction action = b.gameObject.AddComponent<LangSelectionAction>();
            action.lang = lang;
            b.onClick.addPersistentListener(action, "execute");
            b.onClick.addPersistentListener(chosen, "set_text", lang.ToString());
        }

        // The platform's achievements manager, as the scene would hold one or the other.
        SocialCenterManager social = null;
        if (Scenes.options.platform == "ios")
        {
            Application.platform = RuntimePlatform.IPhonePlayer;
            Build.obj("[GAME_CENTER]", null, typeof(GameCenterManager));
            social = GameCenterManager.instance;
        }
        else if (Scenes.options.platform == "android")
        {
            Application.platform = RuntimePlatform.Android;
            Build.obj("[GOOGLE_PLAY]", null, typeof(GooglePlayManager));
            social = GooglePlayManager.instance;
            Toggle connected = control<Toggle>(panel, "Connected", row++);
            connected.onValueChanged.addPersistentListener(social, "isConnected");
        }
        if (social != null)
        {
            button(panel, "Achievements", "Achievements", row++).onClick.addPersistentListener(social, "showAchievements");
        }

        Button link = button(panel, "Website", "Website", row++);
        OpenURLAction open = link.gameObject.AddComponent<OpenURLAction>();
        open.link = "https://example.org/lighthouse";
        link.onClick.addPersistentListener(open, "execute");

        // A hint whose text comes after a delay, its frame then fitted to the text.
        GameObject hint = Build.obj("Hint", canvas.transform, typeof(Image));
        Build.topLeft(hint, 100f, 40f).anchoredPosition = new Vector2(0f, -700f);
        Text hintText = Build.text("text", hint.transform, string.Empty);
        ResizeRectTransform fit = hint.AddComponent<ResizeRectTransform>();
        ExecuteEvent later = hint.AddComponent<ExecuteEvent>();
        later.playAtStart = true;
        later.delay = 3f;
        later.toExecute.addPersistentListener(hintText, "set_text", "Choose your settings and language, then connect.");
        later.toExecute.addPersistentListener(fit, "resize");
    }

    /// <summary>A named control on its row of the panel.</summary>
    static T control<T>(GameObject panel, string name, int row) where T : Component
    {
        GameObject go = Build.obj(name, panel.transform);
        place(go, row);
        return go.AddComponent<T>();
    }

    static void place(GameObject go, int row)
    {
        Build.topLeft(go, 400f, 60f).anchoredPosition = new Vector2(0f, -100f * row);
    }
}
