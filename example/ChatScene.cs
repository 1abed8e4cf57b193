// The chat scene's objects, as the scene holds them: the contacts list with its search field, the
// messages container, the input field, the notebook, the notifications, the timeline, the player's
// name fields, the managers and the prefabs they instantiate. Roots are built inactive and woken at
// the end, as a loaded scene wakes once every serialized field is set.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class ChatScene
{
    static readonly List<GameObject> roots = new List<GameObject>();

    public static void build()
    {
        roots.Clear();
        root("EventSystem", typeof(EventSystem));
        root("fx_source", typeof(AudioSource));
        PlayerName playerName = root("PlayerName", typeof(PlayerName)).GetComponent<PlayerName>();
        foreach (Type t in new[] { typeof(MessageCreator), typeof(RenviTecTextUpdater), typeof(RegexManager), typeof(RenviTecRegex), typeof(RenviTecSettings), typeof(RenviTecEnding) })
        {
            root(t.Name, t);
        }

        GameObject canvas = Build.canvas("Canvas", 1000f, 1600f);
        canvas.SetActive(false);
        roots.Add(canvas);
        Transform c = canvas.transform;

        // Timeline: one step an hour, from 8:00 to the board meeting at 18:00.
        GameObject timeline = Build.obj("timeline", c);
        at(timeline, 0f, 0f, 1000f, 60f);
        Build.text("date", timeline.transform, string.Empty, 24);
        Timeline time = timeline.AddComponent<Timeline>();
        Build.set(time, "m_start", date(2024, 3, 14, 8));
        Build.set(time, "m_end", date(2024, 3, 14, 18));
        Build.set(time, "m_add", date(0, 0, 0, 1));

        // Contacts: the search field above the list, which sits under a ScrollRect.
        InputField search = Build.input("search", c, 300f, 60f);
        at(search.gameObject, 0f, 60f, 300f, 60f);
        GameObject contacts = Build.obj("contacts", c, typeof(RectMask2D));
        at(contacts, 0f, 120f, 300f, 880f);
        ScrollRect contactsScroll = contacts.AddComponent<ScrollRect>();
        GameObject list = Build.obj("list", contacts.transform);
        ContactsManager manager = list.AddComponent<ContactsManager>();
        contactsScroll.content = Build.topStretch(list, 0f);
        contactsScroll.viewport = (RectTransform)contacts.transform;
        search.onValueChanged.addPersistentListener(manager, "search");

        GameObject messages = Build.obj("messages", c, typeof(RectMask2D));
        manager.messagesContainer = at(messages, 300f, 60f, 700f, 840f);
        manager.template = contactTemplate();
        manager.messagesTemplate = messagesTemplate();

        InputField input = Build.input("input", c, 550f, 100f);
        at(input.gameObject, 300f, 900f, 550f, 100f);
        Button send = Build.button("send", c, "Envoyer", 150f, 100f);
        at(send.gameObject, 850f, 900f, 150f, 100f);
        input.gameObject.AddComponent<PlayerInput>().send = send;

        // Notebook: themes on the left, the selected theme's words list on the right.
        GameObject notebook = Build.obj("notebook", c);
        at(notebook, 0f, 1000f, 500f, 600f);
        GameObject themes = Build.obj("scroll_rect", notebook.transform, typeof(RectMask2D));
        at(themes, 0f, 0f, 200f, 600f);
        GameObject themesContent = Build.obj("content", themes.transform);
        themes.AddComponent<ScrollRect>().content = Build.topStretch(themesContent, 0f);
        Build.topStretch(Build.obj("select", themesContent.transform), 50f);
        at(Build.obj("lists", notebook.transform, typeof(RectMask2D)), 200f, 0f, 300f, 600f);
        Notebook book = notebook.AddComponent<Notebook>();
        Build.set(book, "m_template", wordsListTemplate());
        Build.set(book, "m_theme", themeTemplate());

        GameObject notifications = Build.obj("notifications", c, typeof(RectMask2D));
        at(notifications, 500f, 1000f, 500f, 600f);
        GameObject notificationsContent = Build.obj("content", notifications.transform, typeof(ReceiverRectMoveTo));
        notifications.AddComponent<ScrollRect>().content = Build.topStretch(notificationsContent, 0f);
        notifications.AddComponent<NotificationsManager>();

        // The player's name: the validation button closes the panel once both fields are filled.
        GameObject profile = Build.obj("profile", c);
        at(profile, 250f, 500f, 500f, 300f);
        at(Build.text("title", profile.transform, "Présentez-vous").gameObject, 0f, 0f, 500f, 50f);
        InputField first = nameField(profile.transform, "first", "Prénom", 60f);
        InputField last = nameField(profile.transform, "last", "Nom", 130f);
        first.onEndEdit.addPersistentListener(playerName, "set_firstName");
        last.onEndEdit.addPersistentListener(playerName, "set_lastName");
        Button validate = Build.button("validate", profile.transform, "Valider");
        at(validate.gameObject, 150f, 210f, 200f, 60f);
        validate.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
        validate.gameObject.AddComponent<ReceiverCanvasAlpha>();
        ValidationButton validation = validate.gameObject.AddComponent<ValidationButton>();
        validation.m_first = first.textComponent;
        validation.m_last = last.textComponent;
        validate.onClick.addPersistentListener(profile, "SetActive", false);

        GameObject pooler = root("ObjectsPooler", typeof(ObjectsPooler));
        Build.set(pooler.GetComponent<ObjectsPooler>(), "_pools", new[] { Build.pool(notificationTemplate(), 10), Build.pool(wordTemplate(), 10), Build.pool(Build.messageTemplate("Prefabs/RenviTec/message_template"), 2) });

        foreach (GameObject go in roots)
        {
            go.SetActive(true);
        }
    }

    static GameObject root(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        roots.Add(go);
        return go;
    }

    /// <summary>x right and y down from the parent's top-left corner.</summary>
    static RectTransform at(GameObject go, float x, float y, float width, float height)
    {
        RectTransform r = Build.topLeft(go, width, height);
        r.anchoredPosition = new Vector2(x, -y);
        return r;
    }

    static DateTimeCustom date(int year, int month, int day, int hour)
    {
        DateTimeCustom d = new DateTimeCustom();
        d.year = year;
        d.month = month;
        d.day = day;
        d.hour = hour;
        d.minute = 0;
        return d;
    }

    static InputField nameField(Transform parent, string name, string label, float y)
    {
        at(Build.text(name + "_label", parent, label).gameObject, 0f, y, 140f, 60f);
        InputField field = Build.input(name, parent, 340f, 60f);
        at(field.gameObject, 150f, y, 340f, 60f);
        return field;
    }

    /// <summary>One entry of the contacts list: Contact reads its children in Awake.</summary>
    static GameObject contactTemplate()
    {
        GameObject go = Resources.newPrefab("Prefabs/RenviTec/contact");
        Build.topStretch(go, 90f);
        at(Build.obj("icon", go.transform, typeof(Image)), 10f, 10f, 70f, 70f);
        at(Build.text("name", go.transform, string.Empty).gameObject, 90f, 10f, 160f, 30f);
        at(Build.text("desc", go.transform, string.Empty, 14).gameObject, 90f, 45f, 200f, 40f);
        GameObject unread = Build.obj("unread", go.transform, typeof(Image));
        at(unread, 250f, 10f, 40f, 30f);
        Build.text("count", unread.transform, "0", 16);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        Contact contact = go.AddComponent<Contact>();
        go.AddComponent<ContactLines>();
        EventTrigger trigger = go.AddComponent<EventTrigger>();
        pointer(trigger, EventTriggerType.PointerEnter, contact, "setTextWhite");
        pointer(trigger, EventTriggerType.PointerUp, contact, "setTextColor");
        pointer(trigger, EventTriggerType.PointerExit, contact, "setTextColor");
        return go;
    }

    /// <summary>One contact's thread: its header, the scrolled messages, the typing feedback.</summary>
    static GameObject messagesTemplate()
    {
        GameObject go = Resources.newPrefab("Prefabs/RenviTec/messages_area");
        RectTransform info = Build.topStretch(Build.obj("info", go.transform), 80f);
        at(Build.obj("icon", info, typeof(Image)), 10f, 5f, 70f, 70f);
        at(Build.text("name", info, string.Empty, 24).gameObject, 90f, 5f, 500f, 35f);
        at(Build.text("desc", info, string.Empty, 16).gameObject, 90f, 45f, 500f, 30f);
        GameObject view = Build.obj("view", go.transform, typeof(RectMask2D));
        Build.rect(view, Vector2.zero, Vector2.one, new Vector2(0.5f, 0.5f), new Vector2(0f, -120f), new Vector2(0f, -20f));
        GameObject content = Build.obj("content", view.transform, typeof(ReceiverRectMoveTo));
        ScrollRect scroll = view.AddComponent<ScrollRect>();
        scroll.content = Build.topStretch(content, 0f);
        scroll.viewport = (RectTransform)view.transform;
        scroll.verticalScrollbar = Build.obj("scrollbar", go.transform, typeof(Scrollbar)).GetComponent<Scrollbar>();
        GameObject typing = Build.obj("typing", go.transform, typeof(CanvasGroup));
        Build.rect(typing, Vector2.zero, Vector2.right, new Vector2(0.5f, 0f), new Vector2(0f, 40f), Vector2.zero);
        Build.text("label", typing.transform, "en train d'écrire…", 16);
        Button hide = Build.button("hide_input", go.transform, null);
        hide.gameObject.SetActive(false);
        MessagesArea area = go.AddComponent<MessagesArea>();
        Build.set(area, "m_info", info);
        Build.set(area, "m_waitingFeedback", typing.GetComponent<CanvasGroup>());
        Build.set(area, "m_hideContactInput", hide);
        Build.set(area, "m_content", scroll.content);
        return go;
    }

    static GameObject notificationTemplate()
    {
        GameObject go = Resources.newPrefab("Prefabs/RenviTec/notification");
        Build.topStretch(go, 110f);
        at(Build.obj("icon", go.transform, typeof(Image)), 10f, 10f, 60f, 60f);
        at(Build.text("title", go.transform, string.Empty, 18).gameObject, 80f, 5f, 300f, 25f);
        at(Build.text("date", go.transform, string.Empty, 12).gameObject, 380f, 5f, 110f, 25f);
        at(Build.text("text", go.transform, string.Empty, 14).gameObject, 80f, 35f, 410f, 70f);
        go.AddComponent<Image>();
        go.AddComponent<Button>().interactable = false;
        go.AddComponent<Notification>();
        return go;
    }

    /// <summary>
    /// A notebook word: a click puts it in the input field; its "new" marker fades the first time
    /// the pointer is on it, which lowers its theme's unread count.
    /// </summary>
    static GameObject wordTemplate()
    {
        GameObject go = Resources.newPrefab("Prefabs/RenviTec/word");
        at(go, 0f, 0f, 280f, 36f);
        Build.text("label", go.transform, string.Empty, 18);
        GameObject marker = Build.obj("new", go.transform, typeof(Image), typeof(ReceiverColorTo));
        at(marker, 262f, 12f, 12f, 12f);
        marker.GetComponent<ReceiverColorTo>().target = Color.clear;
        go.AddComponent<Image>().color = Color.clear;
        Button button = go.AddComponent<Button>();
        StrongWord word = go.AddComponent<StrongWord>();
        colors(word);
        button.onClick.addPersistentListener(word, "click");
        EventTrigger trigger = go.AddComponent<EventTrigger>();
        pointer(trigger, EventTriggerType.PointerEnter, word, "setHighlighted");
        pointer(trigger, EventTriggerType.PointerDown, word, "setPressed");
        pointer(trigger, EventTriggerType.PointerUp, word, "setNormal");
        pointer(trigger, EventTriggerType.PointerExit, word, "setNormal");
        return go;
    }

    /// <summary>A notebook theme, hidden (alpha 0) until shown; a click selects it.</summary>
    static GameObject themeTemplate()
    {
        GameObject go = Resources.newPrefab("Prefabs/RenviTec/theme");
        Build.topStretch(go, 50f);
        at(Build.text("label", go.transform, string.Empty).gameObject, 10f, 10f, 140f, 30f);
        GameObject unread = Build.obj("unread", go.transform, typeof(CanvasGroup), typeof(Image));
        at(unread, 155f, 10f, 35f, 30f);
        Build.text("count", unread.transform, "0", 16);
        go.AddComponent<NonDrawingGraphic>();
        go.AddComponent<CanvasGroup>().alpha = 0f;
        go.AddComponent<ReceiverCanvasAlpha>();
        Button button = go.AddComponent<Button>();
        Theme theme = go.AddComponent<Theme>();
        colors(theme);
        button.onClick.addPersistentListener(theme, "setSelected");
        return go;
    }

    /// <summary>A theme's words list: its root is moved under the notebook's "lists".</summary>
    static GameObject wordsListTemplate()
    {
        GameObject go = Resources.newPrefab("Prefabs/RenviTec/words_list");
        at(go, 0f, 0f, 300f, 600f);
        GameObject words = Build.obj("words", go.transform);
        Build.stretch(words);
        GameObject content = Build.obj("content", words.transform);
        Build.topStretch(content, 0f);
        content.AddComponent<CanvasGroup>().alpha = 0f;
        content.AddComponent<ReceiverCanvasAlpha>();
        words.AddComponent<WordsList>();
        return go;
    }

    /// <summary>The Inspector's wiring of an event trigger: this pointer event calls the method.</summary>
    static void pointer(EventTrigger trigger, EventTriggerType id, Component target, string method)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = id;
        entry.callback.addPersistentListener(target, method);
        trigger.triggers.Add(entry);
    }

    static void colors(StrongWord word)
    {
        word.normal = new Color(0.2f, 0.2f, 0.2f);
        word.highlighted = new Color(0.78f, 0.29f, 0.49f);
        word.pressed = new Color(0.5f, 0.15f, 0.3f);
    }
}
