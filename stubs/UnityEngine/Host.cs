// Stand-in for the Unity engine (not Unity itself): what the start needs to be the host. It runs
// frames, gives a player's input to objects found by name, and prints the active UI as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public const float frameTime = 1f / 30f;

        public static void frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.frame(frameTime);
        }

        /// <summary>Runs frames for this span of game time.</summary>
        public static void wait(float seconds)
        {
            frames(Math.Max(1, (int)Math.Round(seconds / frameTime)));
        }

        static IEnumerable<GameObject> active()
        {
            return GameObject.s_all.Where(go => go.activeInHierarchy).OrderBy(sortKey, StringComparer.Ordinal);
        }

        /// <summary>
        /// The path, each name numbered among its same-named siblings, so that each object's
        /// children follow it.
        /// </summary>
        static string sortKey(GameObject go)
        {
            string k = string.Empty;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                int same = t.parent == null ? 0 : t.parent.m_children.TakeWhile(s => s != t).Count(s => s.gameObject.name == t.gameObject.name);
                k = t.gameObject.name + "\u0001" + same.ToString("D4") + "/" + k;
            }
            return k;
        }

        /// <summary>An object's path from its root, names joined by '/'.</summary>
        public static string path(GameObject go)
        {
            string p = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.gameObject.name + "/" + p;
            return p;
        }

        /// <summary>
        /// Active objects answering to a name: their own name, the end of their path, or the text
        /// of their label; the visible ones only, when some are. "NAME#K" takes the K-th of them
        /// (1 is the first).
        /// </summary>
        public static T find<T>(string name) where T : Component
        {
            return find(name, go => go.GetComponent<T>()) as T;
        }

        static Component find(string name, Func<GameObject, Component> pick)
        {
            int index = 1;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index)) name = name.Substring(0, hash);
            List<Component> found = active().Select(pick).Where(c => c != null && matches(c.gameObject, name)).ToList();
            if (found.Any(c => visible(c.gameObject))) found = found.Where(c => visible(c.gameObject)).ToList();
            return index >= 1 && index <= found.Count ? found[index - 1] : null;
        }

        static bool matches(GameObject go, string name)
        {
            if (go.name == name || path(go).EndsWith("/" + name, StringComparison.Ordinal)) return true;
            Text label = go.GetComponentInChildren<Text>();
            return label != null && label.text == name;
        }

        /// <summary>
        /// A click on what answers to the name, in screen order: a button, an event trigger, or an
        /// input field (which takes the focus). Only a raycast target is hit; the pointer enters,
        /// goes down, up and clicks on it, as a mouse does.
        /// </summary>
        public static bool click(string name)
        {
            Component target = find(name, go => (Component)go.GetComponent<Button>() ?? (Component)go.GetComponent<EventTrigger>() ?? go.GetComponent<InputField>());
            if (target == null || !raycastTarget(target.gameObject)) return false;
            InputField field = target as InputField;
            if (field != null)
            {
                field.Select();
                return true;
            }
            Button button = target as Button;
            if (button != null && !button.IsInteractable()) return false;
            EventTrigger trigger = target.GetComponent<EventTrigger>();
            PointerEventData pointer = new PointerEventData();
            if (trigger != null)
            {
                foreach (EventTriggerType id in new[] { EventTriggerType.PointerEnter, EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.PointerClick }) trigger.execute(id, pointer);
            }
            if (button != null) button.OnPointerClick(pointer);
            frames(1);
            return true;
        }

        /// <summary>
        /// Whether a raycast hits the object, as Unity's raycaster decides: its graphic is a raycast
        /// target and no canvas group over it blocks raycasts.
        /// </summary>
        static bool raycastTarget(GameObject go)
        {
            if (!go.GetComponent<Graphic>().raycastTarget) return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && !g.blocksRaycasts) return false;
                if (g != null && g.ignoreParentGroups) return true;
            }
            return true;
        }

        /// <summary>Types into the named field, or the focused one, then presses Enter.</summary>
        public static bool type(string name, string text)
        {
            InputField field = name == null ? focused() : find<InputField>(name);
            if (field == null || !field.IsInteractable()) return false;
            field.type(text);
            frames(1);
            return true;
        }

        static InputField focused()
        {
            EventSystem events = EventSystem.current;
            GameObject selected = events == null ? null : events.currentSelectedGameObject;
            InputField field = selected == null ? null : selected.GetComponent<InputField>();
            if (field != null && field.gameObject.activeInHierarchy) return field;
            return active().Select(go => go.GetComponent<InputField>()).FirstOrDefault(f => f != null);
        }

        /// <summary>Sets a dropdown, slider or toggle as a player would.</summary>
        public static bool set(string name, string value)
        {
            Dropdown dropdown = find<Dropdown>(name);
            if (dropdown != null)
            {
                int i = dropdown.options.FindIndex(o => o.text == value);
                if (i < 0 && !int.TryParse(value, out i)) return false;
                dropdown.value = i;
            }
            else if (find<Slider>(name) != null && float.TryParse(value, CultureInfo.InvariantCulture, out float f)) find<Slider>(name).value = f;
            else if (find<Toggle>(name) != null && bool.TryParse(value, out bool b)) find<Toggle>(name).isOn = b;
            else return false;
            frames(1);
            return true;
        }

        /// <summary>A quick swipe across the screen: pressed one frame, released the next.</summary>
        public static void swipe(string direction)
        {
            Vector2 start = new Vector2(500f, 800f);
            Vector2 move = direction == "up" ? Vector2.up : direction == "down" ? Vector2.down : direction == "left" ? Vector2.left : Vector2.right;
            Input.press(start);
            frames(1);
            Input.release(start + move * 300f);
            frames(1);
        }

        /// <summary>Drags the named scroll view's content by delta units (up is positive).</summary>
        public static bool scroll(string name, float delta)
        {
            ScrollRect rect = find<ScrollRect>(name);
            if (rect == null) return false;
            rect.scroll(delta);
            frames(1);
            return true;
        }

        static Rect worldRect(Transform t)
        {
            Rect r = ((RectTransform)t).rect;
            Vector3 p = t.position;
            return new Rect(p.x + r.x, p.y + r.y, r.width, r.height);
        }

        static bool visible(GameObject go)
        {
            Rect own = worldRect(go.transform);
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                if (t.GetComponent<RectMask2D>() == null) continue;
                Rect mask = worldRect(t);
                if (own.xMax <= mask.xMin || own.xMin >= mask.xMax || own.yMax <= mask.yMin || own.yMin >= mask.yMax) return false;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.alpha <= 0f) return false;
                if (g != null && g.ignoreParentGroups) return true;
            }
            return true;
        }

        /// <summary>The active UI: each object with something to show, by path.</summary>
        public static string screen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in active())
            {
                if (!visible(go)) continue;
                List<string> parts = new List<string>();
                InputField field = go.GetComponent<InputField>();
                Text text = go.GetComponent<Text>();
                if (field != null) parts.Add("[input \"" + field.text + "\"" + (field.IsInteractable() ? "" : " disabled") + "]");
                else if (text != null && !string.IsNullOrEmpty(text.text) && go.GetComponentInParent<InputField>() == null) parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
                Button button = go.GetComponent<Button>();
                if (button != null) parts.Add("[button" + (button.IsInteractable() ? "" : " disabled") + "]");
                if (button == null && go.GetComponent<EventTrigger>() != null) parts.Add("[link]");
                Dropdown dropdown = go.GetComponent<Dropdown>();
                if (dropdown != null) parts.Add("[dropdown " + (dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : dropdown.value.ToString()) + "]");
                Slider slider = go.GetComponent<Slider>();
                if (slider != null) parts.Add("[slider " + slider.value.ToString(CultureInfo.InvariantCulture) + "]");
                Toggle toggle = go.GetComponent<Toggle>();
                if (toggle != null) parts.Add("[toggle " + (toggle.isOn ? "on" : "off") + "]");
                Image image = go.GetComponent<Image>();
                if (image != null && image.enabled && image.sprite != null) parts.Add("[image " + image.sprite.name + "]");
                if (parts.Count > 0) sb.AppendLine(path(go) + ": " + string.Join(" ", parts));
            }
            return sb.ToString();
        }

        /// <summary>
        /// One typed command: type [FIELD:] TEXT ("type FIELD:" empties it), click NAME,
        /// set NAME VALUE, swipe DIR, scroll NAME DELTA, wait SECONDS, screen. Returns false for quit.
        /// </summary>
        public static bool command(string line)
        {
            line = line.Trim();
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            bool ok = true;
            switch (verb)
            {
                case "":
                case "#":
                    break;
                case "quit":
                    return false;
                case "screen":
                    Console.Write(screen());
                    break;
                case "wait":
                    wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "click":
                    ok = click(rest);
                    break;
                case "type":
                    int colon = (rest + " ").IndexOf(": ", StringComparison.Ordinal);
                    ok = colon > 0 && find<InputField>(rest.Substring(0, colon)) != null
                        ? type(rest.Substring(0, colon), rest.Substring(Math.Min(colon + 2, rest.Length)))
                        : type(null, rest);
                    break;
                case "set":
                    int split = rest.LastIndexOf(' ');
                    ok = split > 0 && set(rest.Substring(0, split), rest.Substring(split + 1));
                    break;
                case "swipe":
                    swipe(rest);
                    break;
                case "scroll":
                    int at = rest.LastIndexOf(' ');
                    ok = at > 0 && scroll(rest.Substring(0, at), float.Parse(rest.Substring(at + 1), CultureInfo.InvariantCulture));
                    break;
                default:
                    if (verb.StartsWith("#")) break;
                    Console.WriteLine("? unknown command: " + verb);
                    return true;
            }
            if (!ok) Console.WriteLine("? nothing to " + verb + ": " + rest);
            return true;
        }

        /// <summary>A new, empty world: every object gone, the loop's state and the sign-in service reset.</summary>
        public static void reset()
        {
            Engine.reset();
            Social.reset();
            EventSystem.current = null;
            Debug.errors.Clear();
        }
    }
}
