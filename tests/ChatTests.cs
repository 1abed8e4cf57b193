// The chat scene as example/ builds it, played through the host's commands: jobs C1-C10, then
// rules of the lines they rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChatTests
{
    /// <summary>Starts the chat, lets the Start lines arrive, then runs the typed commands.</summary>
    static string play(params string[] commands)
    {
        // Every test starts the scene again through this helper, and the 5-second wait lets the
        // first lines show before any command runs.
        Play.scene("chat");
        Host.wait(5f);
        foreach (string c in commands)
        {
            Host.command(c);
        }
        return Host.screen();
    }

    static float counter(string name)
    {
        float value;
        // getCounterValue tells through its bool whether the counter exists, so a missing counter
        // fails the test instead of returning whatever value holds.
        Assert.True(CountersManager.instance.getCounterValue(name, out value));
        return value;
    }

    [Fact]
    public void C1_VisibleContactsSortedFirstSelectedEachStartLineArrives()
    {
        string s = play();
        // A larger anchoredPosition.y sits higher on screen, so the strict descending check means
        // these three contacts show top to bottom in this order.
        float[] y = new[] { "Adèle Vasseur", "Bastien Roux", "Igor Chlenski" }.Select(n => Host.find<Contact>(n).rectTransform.anchoredPosition.y).ToArray();
        Assert.True(y[0] > y[1] && y[1] > y[2]);
        Assert.DoesNotContain("list/Nadia Ferhat", s);
        Assert.Contains("list/Adèle Vasseur: [button disabled]", s);
        // The doubled backslash makes the expected text hold a backslash followed by n, which
        // matches the screen dump's escaped line breaks inside quoted text.
        Assert.Contains("\"Salut Thomas ! Tu es au courant ? Le <color=#C74B7C>prototype</color> a disparu du labo cette nuit. Igor est furieux.<size=12>\\n\\n14/03/2024 08:00:00</size>\"", s);
        Assert.DoesNotContain("Salut, Bastien", s);
        Assert.Contains("list/Bastien Roux/unread/count: \"1\"", s);
        Assert.Contains("\"Vous avez reçu un message de la part de Igor Chlenski\"", s);
    }

    [Fact]
    public void C2_SentTextAnsweredByTheTaggedLineElseGenerically()
    {
        // ContactLines.failures is static and keeps counting across tests, so the test compares
        // against the value read before playing, not against zero.
        int failures = ContactLines.failures;
        string s = play("type bonjour", "type encore", "wait 4");
        Assert.Contains("\"bonjour<size=12>\\n\\n14/03/2024 08:00:00</size>\"", s);
        Assert.Contains("Thomas ! Tu veux que je te raconte pour le prototype ? Entre nous, je n'ai confiance qu'en toi.<size=12>\\n\\n14/03/2024 09:00:00", s);
        Assert.DoesNotContain("encore", s);
        Assert.Equal(failures, ContactLines.failures);

        // Of the commands so far, only "blabla" may go unanswered by a tagged line; the assertion
        // below expects exactly one more failure than before.
        Host.command("type blabla");
        Host.wait(4f);
        Host.command("type");
        s = Host.screen();
        Assert.Equal(failures + 1, ContactLines.failures);
        // The generic reply may be either of two texts, so the test accepts both.
        Assert.True(s.Contains("\"Je ne vois pas. Tu parles du prototype ?<size=12>") || s.Contains("\"Hmm… demande plutôt à Bastien.<size=12>"));
        // The date began at 08:00 and the tagged answer above came at 09:00; after the generic
        // exchange it shows 10:00.
        Assert.Contains("timeline/date: \"14/03/2024 10:00:00\"", s);
    }

    [Fact]
    public void C3_ClickedContactShowsItsThreadPoppingInAndClearsUnread()
    {
        string s = play("click Bastien Roux");
        Assert.Contains("list/Adèle Vasseur: [button]", s);
        Assert.Contains("list/Bastien Roux: [button disabled]", s);
        Assert.DoesNotContain("a disparu du labo", s);
        Assert.DoesNotContain("Salut, Bastien", s);
        // Opening the thread removes Bastien's unread badge entirely, not just its count.
        Assert.DoesNotContain("Bastien Roux/unread", s);
        // The thread's lines only appear after this wait, which is why the first screen has none
        // of them.
        Host.wait(2f);
        Assert.Contains("\"Salut, Bastien, du service informatique.", Host.screen());
    }

    [Fact]
    public void C4_SearchKeepsContactsWithAWordStartingWithTheText()
    {
        string s = play("type search: serv");
        Assert.Contains("list/Bastien Roux:", s);
        Assert.DoesNotContain("list/Adèle Vasseur:", s);
        Assert.DoesNotContain("list/Igor Chlenski:", s);
        // "lenski" lies inside "Chlenski" but does not start a word, so Igor stays filtered out;
        // "chl" starts that word, with a different case, and brings him back.
        Host.command("type search: lenski");
        Assert.DoesNotContain("list/Igor Chlenski:", Host.screen());
        Host.command("type search: chl");
        Assert.Contains("list/Igor Chlenski:", Host.screen());
        // An empty search shows every contact again.
        Host.command("type search:");
        s = Host.screen();
        Assert.Contains("list/Adèle Vasseur:", s);
        Assert.Contains("list/Bastien Roux:", s);
    }

    [Fact]
    public void C5_LineEffectsMessageRevealCountAndDelayTags()
    {
        string s = play("type prototype", "wait 8", "click Bastien Roux", "wait 2");
        Assert.Contains("\"Thomas, Adèle m'a dit que tu enquêtes. Écris-moi «badge» si tu veux les journaux.<size=12>", s);

        Host.command("type badge");
        Host.wait(12f);
        s = Host.screen();
        Assert.Contains("list/Nadia Ferhat: [button]", s);
        Assert.Contains("\"Vous avez un nouveau contact : Nadia Ferhat\"", s);
        Assert.Equal(2f, counter("indices"));
        Assert.Equal(5f, counter("t_dist"));
        // The last argument compares to two decimal places.
        Assert.Equal(53.13, counter("t_angle"), 2);
        Assert.True(RenviTecGameManager.instance.player.containsTag("t_signal"));
        // The reveal leaves t_signal on the player but not the "badge" tag itself.
        Assert.False(RenviTecGameManager.instance.player.containsTag("badge"));

        Host.command("click Nadia Ferhat");
        Host.wait(2f);
        s = Host.screen();
        Assert.Contains("\"Contact ajouté : 14/03/2024 10:00:00\"", s);
        Assert.Contains("\"Bonsoir… Nadia, gardienne de nuit.", s);
    }

    [Fact]
    public void C6_MarkupStylesTextAndItsLinkOpensTheUrl()
    {
        // openedURLs is static and gathers URLs across tests; clearing it lets Single below
        // require exactly one URL opened here.
        Application.openedURLs.Clear();
        string s = play("click Bastien Roux", "type badge", "wait 12", "click trigger");
        Assert.Contains("(copie sur l'<color=#6AD4FFFF>intranet</color>) : le labo a été ouvert à 23h12 avec le badge de Nadia, la <color=#C74B7C>gardienne</color> de nuit.", s);
        Assert.Contains("text/trigger: [link]", s);
        Assert.Equal("https://example.com/renvitec/journaux", Application.openedURLs.Single());

        // Calling play again restarts the scene inside the same test before Igor's thread is
        // checked.
        s = play("click Igor Chlenski", "wait 2", "type bonjour", "wait 5");
        Assert.Contains(" Où en êtes-vous ? J'ai noté 0 indice(s) pour l'instant.", s);
    }

    [Fact]
    public void C7_StrongWordsFillTheNotebookAndAClickFillsTheField()
    {
        string s = play("type prototype", "wait 8");
        // After "prototype", Général counts 2 unread words and Indices 1, and the Lieux theme is
        // not shown at all.
        Assert.Contains("content/Général/unread/count: \"2\"", s);
        Assert.Contains("content/Indices/unread/count: \"1\"", s);
        Assert.DoesNotContain("content/Lieux", s);
        Assert.Contains("content/prototype/label: \"prototype\"", s);

        Host.command("click Indices");
        Host.wait(2f);
        s = Host.screen();
        Assert.Contains("content/badge/label: \"badge\"", s);
        // Only the selected theme's words are listed, so prototype, a Général word, is gone once
        // Indices is chosen.
        Assert.DoesNotContain("content/prototype/label", s);

        Host.command("click badge");
        // Clicking a word copies it into the input field; Envoyer then sends it like typed text.
        Assert.Contains("Canvas/input: [input \"badge\"]", Host.screen());
        Host.command("click Envoyer");
        Host.wait(1f);
        Assert.Contains("\"badge<size=12>", Host.screen());
        Assert.True(RenviTecGameManager.instance.player.containsTag("adva_badge"));
    }

    [Fact]
    public void C7_ClickedWordsLowerTheirThemesCountsOnceEachToNone()
    {
        // Général starts at 2: clicking prototype twice lowers it only to 1, since each word
        // counts once.
        string s = play("type prototype", "wait 8", "click content/prototype", "click content/prototype");
        Assert.Contains("content/Général/unread/count: \"1\"", s);
        // Badge is then clicked once under Général and once under Indices, which leaves neither
        // theme with an unread badge.
        Host.command("click content/badge");
        Host.command("click Indices");
        Host.wait(2f);
        Host.command("click content/badge");
        s = Host.screen();
        Assert.DoesNotContain("content/Général/unread", s);
        Assert.DoesNotContain("content/Indices/unread", s);
    }

    [Fact]
    public void C7_AHiddenThemeCannotBeSelected()
    {
        play();
        // Host.click reports false when nothing clickable matches, and the content still lists
        // Général's words afterwards.
        Assert.False(Host.click("Lieux"));
        Host.wait(2f);
        Assert.Contains("content/prototype/label: \"prototype\"", Host.screen());
    }

    [Fact]
    public void C8_NotificationsStackScrollAndALinkOpens()
    {
        Application.openedURLs.Clear();
        string s = play("click Bastien Roux", "type badge", "wait 12", "click Nadia Ferhat", "type cette nuit", "wait 10");
        Assert.Contains("Mais j'ai vu quelqu'un en <color=#C74B7C>sweat</color> gris sortir du <color=#C74B7C>labo</color> et descendre au <color=red>", s);
        // The text after the red color tag must not be visible yet.
        Assert.DoesNotContain("CACHETTE", s);
        Assert.Contains("\"Nadia vous a envoyé le <color=#6AD4FFFF>plan</color>.\"", s);
        Assert.DoesNotContain("de la part de Bastien Roux", s);
        Assert.True(Host.find<ScrollRect>("notifications").enabled);
        // The notification's link must be clickable and must open exactly one URL.
        Assert.True(Host.click("Plan du bâtiment"));
        Assert.Equal("https://example.com/renvitec/plan", Application.openedURLs.Single());
    }

    [Fact]
    public void C9_TimelineStepsAndTheEndingPlaysAtItsEnd()
    {
        Assert.Contains("timeline/date: \"14/03/2024 08:00:00\"", play());
        // Ten unanswered rounds of 4 seconds each move the date from 08:00 to 18:00, one hour per
        // round; the extra 8 seconds let the ending line arrive.
        for (int i = 0; i < 10; i++)
        {
            Host.command("type blabla");
            Host.wait(4f);
        }
        Host.wait(8f);
        string s = Host.screen();
        Assert.Contains("timeline/date: \"14/03/2024 18:00:00\"", s);
        Assert.Contains("\"Le conseil commence, Thomas Sandmeier. Le prototype est toujours introuvable… et Bastien vient de démissionner. Étrange coïncidence, non ? Vous n'avez relevé aucun indice.<size=12>", s);
        Assert.Contains("list/Igor Chlenski: [button disabled]", s);
        Assert.DoesNotContain("list/Adèle Vasseur", s);

        // A step while the date still blinks in its flash color leaves it in its own color.
        Build.set(Timeline.instance, "m_animationColor", Color.black);
        Text date = Timeline.instance.GetComponentInChildren<Text>();
        // The color is read before any step, so it is the date's own color; the two add calls 0.1
        // s apart make the second step start while the first flash is still running.
        Color color = date.color;
        Timeline.instance.add();
        Host.wait(0.1f);
        Timeline.instance.add();
        Host.wait(3f);
        Assert.Equal(color, date.color);
    }

    [Fact]
    public void C10_ValidationNeedsBothNamesAndTheNameIsUsed()
    {
        play("type first: Camille");
        // With only the first name typed, Valider cannot be clicked; the last name makes it
        // clickable.
        Assert.False(Host.click("Valider"));
        Host.command("type last: Durand");
        Assert.True(Host.click("Valider"));
        // After validation, nothing named profile is left on screen.
        Assert.DoesNotContain("profile", Host.screen());
        Host.command("type input: bonjour");
        Host.wait(4f);
        // The reply greets the player by the first name typed above.
        Assert.Contains(" Camille ! Tu veux que je te raconte", Host.screen());
    }

    [Fact]
    public void CounterConditionChoosesBetweenSameTagLinesAndFoundLineBansAndClears()
    {
        string s = play("click Igor Chlenski", "wait 2", "type sous-sol", "wait 6", "type le sous-sol", "wait 6");
        // Splitting on the phrase and subtracting one counts its occurrences: both "sous-sol"
        // variants got the low-count line while indices was 0.
        Assert.Equal(2, s.Split("Indices rapportés : 0. C'est trop peu").Length - 1);

        // With indices raised to 3 and t_x created, the same text picks the other line of that
        // tag, and t_x is gone once that line has been used.
        CountersManager.instance.updateCounter("indices", "3", '=');
        CountersManager.instance.addCounter("t_x", "1");
        Host.command("type sous-sol");
        Host.wait(6f);
        Assert.Contains("… le sous-sol, évidemment ! J'y envoie la sécurité.", Host.screen());
        float value;
        Assert.False(CountersManager.instance.getCounterValue("t_x", out value));
        // After that line is found, checking a matching text no longer gives the player the piste
        // tag.
        RenviTecRegex.instance.check("une piste ?", Contact.current);
        Assert.False(RenviTecGameManager.instance.player.containsTag("piste"));
    }

    [Fact]
    public void UsedLineIsNotPickedAgain()
    {
        int failures = ContactLines.failures;
        string s = play("type prototype", "wait 8", "type prototype", "wait 4");
        // Each screen line is checked, and the line appears once; the second "prototype" counts as
        // one failure instead of repeating it.
        Assert.Single(s.Split('\n'), l => l.Contains("Kappa était sur mon établi"));
        Assert.Equal(failures + 1, ContactLines.failures);
    }

    [Fact]
    public void HiddenContactLoadsWhenRevealedOnceOnly()
    {
        play();
        Contact nadia = ContactsManager.instance.getContact("Nadia Ferhat");
        // A hidden contact's punchlines stay null until it is revealed.
        Assert.Null(nadia.lines.punchlines);
        Punchline.AddContact("Nadia Ferhat");
        // The second reveal of the same contact adds no second notification, and the loaded lines
        // start at the one tagged Start.
        Punchline.AddContact("Nadia Ferhat");
        Host.wait(4f);
        Assert.Single(Host.screen().Split('\n'), l => l.Contains("Vous avez un nouveau contact"));
        Assert.True(nadia.lines.current.isTagged("Start"));
    }
}
