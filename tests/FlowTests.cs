// The choice scene as example/ builds it, played through the host's commands: jobs F1-F5, then
// rules of the turns they rest on (SearchEngine, Simulation, Delayer, checkpoints).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlowTests
{
    /// <summary>
    /// Line texts of the scene that several tests click or look for.
    /// </summary>
    const string Welcome = "Entrez vite, vous êtes trempé !";
    const string Trust = "Je vous fais confiance, Téo.";

    /// <summary>Starts the scene with these words and lets its first turn come.</summary>
    static string play(params string[] words)
    {
        Play.scene("flow", words);
        // One second of game time lets the scene's first turn come before the screen is read.
        Host.wait(1f);
        return Host.screen();
    }

    static string label(GameButton b)
    {
        return b.GetComponentInChildren<Text>().text;
    }

    /// <summary>The labels of the choices offered, in their order.</summary>
    static string[] choices()
    {
        // Only interactable buttons count as offered choices, in the order ButtonsManager keeps
        // them.
        return ButtonsManager.instance.buttons.Where(b => b.isInteractable()).Select(label).ToArray();
    }

    /// <summary>Clicks the choice starting so, as a player does.</summary>
    static void click(string start)
    {
        // First throws if no interactable choice starts with start, and Host.click must report a
        // hit, so a missing choice fails the test at this line.
        Assert.True(Host.click(label(ButtonsManager.instance.buttons.First(b => b.isInteractable() && label(b).StartsWith(start)))));
    }

    /// <summary>Clicks the choice, then plays on (captions, taps) until choices come again or the game ends.</summary>
    static string choose(string start)
    {
        click(start);
        // At most 60 rounds of 0.5 s, so up to 30 s of game time. Each round taps the caption and
        // the continue button to move cutscenes and input waits on, and the loop stops as soon as
        // choices appear or the game ends.
        for (int i = 0; i < 60 && choices().Length == 0 && !GameManager.instance.end; i++)
        {
            Host.wait(0.5f);
            Host.click("caption");
            Host.click("continue");
        }
        return Host.screen();
    }

    static float counter(string name)
    {
        float value;
        CountersManager.instance.getCounterValue(name, out value);
        return value;
    }

    [Fact]
    public void F1_StartLoadsTheCurrentFileAndOffersItsStartLines()
    {
        string s = play("offline");
        Assert.Equal("Test", ValuesManager.instance.settings.fileToLoad);
        // The lines file for "Test" holds 32 lines.
        Assert.Equal(32, SearchEngine.instance.punchlines.Length);
        Assert.Equal(new[] { "Qui frappe à cette heure-ci ?", Welcome, "(Ne pas ouvrir.)" }, choices());
        // Nothing has played into the feed before the first choice.
        Assert.DoesNotContain("content/chunk", s);
    }

    [Fact]
    public void F2_AChoicePlaysIntoTheFeedThenItsChildrenComeTimedOrOnInput()
    {
        play("solo");
        click(Welcome);
        // Half a second lets the chosen line play into the feed as the first message of the first
        // chunk.
        Host.wait(0.5f);
        Assert.Contains("chunk_0/message_0/text: \"" + Welcome + "\"", Host.screen());
        // Children by priority: the High line first; its addressee's portrait on its button.
        Assert.StartsWith("Merci ! Je m'appelle Téo.", choices()[0]);
        Assert.Equal(3, choices().Length);
        Assert.Contains("GameButton(Clone)/portrait: [image portrait_nora]", Host.screen());

        choose("Merci");
        click(Trust);
        // The lone neutral line 9 plays by itself; its fade holds the Delayer, then line 10 is timed.
        Host.wait(1f);
        string s = Host.screen();
        Assert.Contains("\"Ils grimpent l'escalier en colimaçon jusqu'à la lampe. (Confiance : 3/5)\"", s);
        Assert.Contains("Canvas/fader: [image plane]", s);
        Assert.DoesNotContain("La grande lampe", s);
        Host.wait(3f);
        s = Host.screen();
        Assert.Contains("chunk_1/message_0/text: \"La grande lampe est là, immobile.", s);
        Assert.Contains("Canvas/continue/label", s);
        Assert.Contains("feed_content/waiting: \"...\"", s);

        // The cutscene: captions advance on click, then it fades and goes; the Delayer still waits.
        Assert.Contains("kin_lightning(Clone)/textbox/caption/text: \"Un éclair déchire le ciel au-dessus du phare.\"", s);
        // Each click moves the cutscene to its next caption, and 2 s gives that caption time to
        // appear.
        foreach (string caption in new[] { "Dans la lumière blanche", "Puis tout redevient noir.", "Le tonnerre gronde longtemps." })
        {
            Host.command("click caption");
            Host.wait(2f);
            Assert.Contains("caption/text: \"" + caption, Host.screen());
        }
        Host.command("click caption");
        // After the last caption, 4 s lets the cutscene fade and be removed; the continue button
        // stays because the Delayer still waits for input.
        Host.wait(4f);
        s = Host.screen();
        Assert.DoesNotContain("kin_lightning", s);
        Assert.Contains("Canvas/continue/label", s);
        Assert.Empty(choices());

        // An upward swipe is taken as the Delayer's input, so the continue button goes and the two
        // next choices come.
        Host.command("swipe up");
        Host.wait(0.5f);
        Assert.DoesNotContain("Canvas/continue", Host.screen());
        Assert.Equal(2, choices().Length);
        Assert.StartsWith("Je lève la lanterne.", choices()[0]);
    }

    [Fact]
    public void F3_OfflineOpponentChoosesByItselfWhileDebugOffersEverySide()
    {
        // In offline mode the opponent plays one of the three replies by itself as
        // chunk_0/message_1, and the turn comes back to the first player with only its own
        // children offered.
        play("offline");
        click(Welcome);
        Host.wait(2f);
        string s = Host.screen();
        string[] replies = { "Merci ! Je m'appelle Téo.", "Mon bateau s'est échoué", "Pardon de vous déranger" };
        Assert.Contains(replies, r => s.Contains("chunk_0/message_1/text: \"" + r));
        Assert.NotEmpty(choices());
        Assert.All(choices(), c => Assert.True(c.StartsWith(Trust) || c.StartsWith("Le mécanisme est bloqué.")));
        Assert.True(GameManager.instance.isFirstPlayerTurn());

        // In debug mode the turn passes to the second player, yet it is still this client's turn,
        // so all three replies are offered and none is played for it.
        play("debug");
        click(Welcome);
        Host.wait(0.5f);
        Assert.False(GameManager.instance.isFirstPlayerTurn());
        Assert.True(GameManager.instance.isThisPlayerTurn());
        Assert.Equal(3, choices().Length);
        Assert.DoesNotContain("message_1", Host.screen());
    }

    [Fact]
    public void F4_ChunksOutOfViewHideAndComeBackWhilePcShowsTheLastNeutralMessage()
    {
        play("solo");
        // This path goes down to "Laissez", returns to the checkpoint with "Recommençons" and
        // climbs again, so enough chunks pile up to push chunk_0 out of view.
        foreach (string c in new[] { Welcome, "Merci", Trust, "Je lève", "Laissez", "Recommençons", "Je lève" })
        {
            choose(c);
        }
        click("Laissez");
        Host.wait(3f);
        string s = Host.screen();
        Assert.Contains("chunk_4/message_1/text: \"Au large, un bateau ne voit plus la côte.\"", s);
        Assert.DoesNotContain("chunk_0", s);
        // A chunk scrolled out of view is not just missing from the screen dump: isVisible reports
        // it hidden.
        Assert.False(Host.find<Chunk>("chunk_0").isVisible());
        // A hidden chunk switched off and on again keeps its saved messages.
        GameObject chunk = Host.find<Chunk>("chunk_0").gameObject;
        chunk.SetActive(false);
        chunk.SetActive(true);

        // Scrolling the feed far up brings the first chunk back with the messages it held before
        // it was hidden.
        Host.command("scroll feed -5000");
        s = Host.screen();
        Assert.Contains("chunk_0/message_0/text: \"" + Welcome + "\"", s);
        Assert.Contains("chunk_0/message_3/text: \"Ils grimpent", s);
        // Not at the bottom of the feed, a tap is not taken for the Delayer's input.
        Host.command("click continue");
        Assert.Empty(choices());
        Host.command("scroll feed 5000");
        Assert.DoesNotContain("chunk_0", Host.screen());
        Host.command("click continue");
        Assert.Contains(choices(), c => c.StartsWith("Recommençons depuis l'escalier."));

        // With the "pc" word, the shown content holds only the last neutral message, not the
        // earlier lines.
        play("solo", "pc");
        choose(Welcome);
        choose("Merci");
        s = choose(Trust);
        Assert.Contains("content/message/text: \"La grande lampe est là, immobile.", s);
        Assert.DoesNotContain("Ils grimpent", s);
        Assert.DoesNotContain(Welcome + "\"", s);
    }

    [Fact]
    public void F5_EffectsPlayTheirPartUpToTheEnd()
    {
        play("solo");
        List<string> achievements = new List<string>();
        // Each completed achievement name is recorded in order.
        SuccessManager.instance.completeSuccessEvent += achievements.Add;
        // Sounds played by earlier steps are cleared, so only those from this path are compared.
        AudioSource.played.Clear();
        string s = choose(Welcome);
        Assert.Contains("Canvas/background: [image bg_lighthouse_night]", s);
        Assert.Contains("Canvas/character: [image char_teo]", s);
        Assert.Equal(new[] { "snd_thunder" }, AudioSource.played);
        choose("Merci");
        choose(Trust);
        s = choose("Je lève");
        Assert.Contains("Canvas/background: [image bg_lamp_room]", s);
        Assert.Contains("message_2: [image pic_inscription]", s);
        // The word is not shown yet at this point; it appears in red in the choices after "Ce sont
        // les signes".
        Assert.DoesNotContain("LUMIÈRE", s);
        Assert.Equal(4f, counter("trust"));
        s = choose("Laissez");
        Assert.Contains("\"Au large, un bateau ne voit plus la côte.\"", s);
        // Back to the checkpoint after line 8: its trust, and its children again.
        choose("Recommençons");
        Assert.Equal(3f, counter("trust"));
        Assert.StartsWith("Je lève", choices()[0]);
        choose("Je lève");
        s = choose("Ce sont les signes");
        Assert.Contains("Canvas/character: [image char_nora]", s);
        Assert.All(choices(), c => Assert.Contains("<color=red>LUMIÈRE</color>", c));
        s = choose("Le mot veut dire");
        Assert.Contains("Canvas/background: [image bg_lamp_lit]", s);
        Assert.Equal(4, choices().Length);
        Assert.Contains("snd_lamp", AudioSource.played);
        Assert.Equal(new[] { "ach_lamp_lit" }, achievements);

        // This line loads the file "Suite", whose two start lines are then offered.
        s = choose("Le jour se lève.");
        Assert.Equal("Suite", ValuesManager.instance.settings.fileToLoad);
        Assert.Equal(new[] { "Regardez, Téo : votre bateau a tenu bon.", "Le phare a brillé toute la nuit. Grâce à vous." }, choices());
        choose("Regardez");
        s = choose("Je reviendrai");
        Assert.True(GameManager.instance.end);
        Assert.Contains("[image pic_boat]", s);
        Assert.Contains("Canvas/end: \"Fin\"", s);
        Assert.Contains("feed_content/reset/label: \"Recommencer\"", s);
        Assert.Equal(new[] { "ach_lamp_lit", "ach_dawn" }, achievements);

        // Scrolled back up, the chunks from before the GoTo come back as they were shown.
        Host.command("scroll feed -20000");
        s = Host.screen();
        Assert.Contains("chunk_0/message_0/text: \"" + Welcome + "\"", s);
        Assert.Contains("message_2: [image pic_inscription]", s);
        Assert.Contains("\"Au large, un bateau ne voit plus la côte.\"", s);
    }

    // ---- Rules the jobs rest on, on lines made as the lines file gives them ----

    static Punchline[] lines(params string[] inners)
    {
        Punchline[] res = new Punchline[inners.Length];
        for (int i = 0; i < inners.Length; i++)
        {
            XmlDocument doc = new XmlDocument();
            // Line i gets the text "l" + i in both languages and empty tags, counters and
            // children, followed by inner; the tests below expect an element given in inner, such
            // as a second children, to be the one that is read.
            doc.LoadXml("<punchline><text><French>l" + i + "</French><English>l" + i + "</English></text><tags/><counters/><children/>" + inners[i] + "</punchline>");
            res[i] = new Punchline(doc.DocumentElement);
        }
        // Child ids index into this array, so child 3 means res[3].
        SearchEngine.instance.punchlines = res;
        return res;
    }

    static string kids(params int[] ids)
    {
        // kids(1, 2) gives "<children><child>1</child><child>2</child></children>".
        return "<children>" + string.Concat(ids.Select(i => "<child>" + i + "</child>")) + "</children>";
    }

    static string effect(string name, params string[] parameters)
    {
        // effect("ActivateTags", "t", "Both") gives one effect named ActivateTags with parameters
        // "t" and "Both".
        return "<effects><effect><name>" + name + "</name><parameters>" + string.Concat(parameters.Select(p => "<parameter>" + p + "</parameter>")) + "</parameters></effect></effects>";
    }

    static string[] texts(Punchline[] found)
    {
        return found.Select(p => p.text).ToArray();
    }

    [Fact]
    public void NextTurnKeepsUnusedChildrenWhoseTagsAndCountersHoldNeutralOnlyAloneHighFirst()
    {
        play("solo");
        // Children of l0: l1 is neutral but not alone, l2 needs tag "key", l3 needs counter c >=
        // 5, l4 is High, l5 is plain, l6 is already used. With c = 1 and no tag, only l4 and l5
        // pass.
        Punchline[] l = lines(kids(1, 2, 3, 4, 5, 6), "<neutral>true</neutral>", "<tags><tag>key</tag></tags>",
            "<counters><counter><name>c</name><symbol>&gt;=</symbol><value>5</value></counter></counters>", "<priorityLevel>High</priorityLevel>", "", "", kids(1));
        CountersManager.instance.updateCounter("c", "1");
        l[6].wasUsed = true;
        // Five identical results show that nextTurn neither marks its results used nor varies
        // between calls.
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(new[] { "l4", "l5" }, texts(SearchEngine.instance.nextTurn(l[0])));
        }
        // With the tag added and c set to 5, l2 and l3 also pass, and the High line l4 comes
        // first.
        GameManager.instance.currentPlayer.addTag("key");
        CountersManager.instance.updateCounter("c", "5", '=');
        Punchline[] next = SearchEngine.instance.nextTurn(l[0]);
        Assert.Equal("l4", next[0].text);
        Assert.Equal(new[] { "l2", "l3", "l4", "l5" }, texts(next).OrderBy(t => t));
        // l7's only child is the neutral l1, so a neutral child is kept when it is alone.
        Assert.Equal(new[] { "l1" }, texts(SearchEngine.instance.nextTurn(l[7])));
    }

    [Fact]
    public void SimulationFollowsNeutralChainsAndRestoresStateWhileDontSwitchPlayersHoldsTheTurn()
    {
        play("solo");
        // l0 leads through the neutral l1, whose effect would set tag "t", to l2 linked to
        // Player02. l5 leads to l3 linked to Player01; l4 carries DontSwitchPlayers.
        Punchline[] l = lines(kids(1), kids(2) + "<neutral>true</neutral>" + effect("ActivateTags", "t", "Both"), "<linkedPlayer>Player02</linkedPlayer>",
            "<linkedPlayer>Player01</linkedPlayer>", kids(2) + effect("DontSwitchPlayers"), kids(3));
        Assert.True(Simulation.instance.isSwitchPlayerRequired(l[0]));
        // The simulation ran l1's effect, yet the tag is not on the player afterwards, so the
        // state before simulating is restored.
        Assert.False(GameManager.instance.currentPlayer.containsTag("t"));
        Assert.False(Simulation.instance.isSwitchPlayerRequired(l[5]));
        Assert.True(Simulation.instance.isSwitchPlayerRequired(l[3]));
        Assert.True(GameManager.instance.onlyNeutralsLeft);

        // l4's DontSwitchPlayers keeps the turn with the first player, while l0 passes it on.
        GameManager.instance.selectedPunchline = l[4];
        GameManager.instance.switchTurn();
        Assert.True(GameManager.instance.isFirstPlayerTurn());
        GameManager.instance.selectedPunchline = l[0];
        GameManager.instance.switchTurn();
        Assert.False(GameManager.instance.isFirstPlayerTurn());
        // An unknown checkpoint loads nothing.
        PlayerData.instance.checkpointToLoad = "nowhere";
        PlayerData.instance.endOfTurn();
        Assert.Same(l[0], GameManager.instance.selectedPunchline);
    }

    [Fact]
    public void ALineWithNoTextOrChildrenPlaysAndABackgroundSwapPacesOnlyItsOwnLine()
    {
        play("solo");
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<punchline><neutral>true</neutral>" + effect("ReturnTo", "1") + "</punchline>");
        Punchline bare = new Punchline(doc.DocumentElement);
        // A line with no children of its own and a ReturnTo effect gets the target, 1, as its only
        // child; reading it with no text must still work.
        Assert.Equal(new[] { 1 }, bare.children);
        bare.read(null);

        Punchline[] l = lines("<neutral>true</neutral>" + effect("SwapBackground", "bg_lamp_room"), "<neutral>true</neutral>");
        float delay;
        l[0].read(null);
        // A background swap makes its own line wait by time, while the next plain neutral line
        // waits for input again.
        Assert.Equal(Delayer.Mode.Time, l[0].getDelayerMode(out delay));
        l[1].read(null);
        Assert.Equal(Delayer.Mode.Input, l[1].getDelayerMode(out delay));
    }

    [Fact]
    public void CountersTakeAnEmptyOrPointDecimalValueAndPolarAnglesCoverTheNegativeAxis()
    {
        play("solo");
        CultureInfo culture = CultureInfo.CurrentCulture;
        // French culture writes decimals with a comma, so this checks that "0.5" and "1.0" are
        // still read with a point; the finally block restores the culture for other tests.
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        try
        {
            CountersManager.instance.addCounter("half", "0.5");
            // A counter added without a value starts at 0.
            CountersManager.instance.addCounter("none");
            Assert.Equal(0.5f, counter("half"));
            Assert.Equal(0f, counter("none"));
            lines("<neutral>true</neutral>" + effect("ActivateRandomTags", "t", "", "1.0", "Both", "0"))[0].read(null);
            Assert.True(RenviTecGameManager.instance.player.containsTag("t"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        CountersManager.instance.addCounter("x", "-2");
        CountersManager.instance.addCounter("y", "0");
        CountersManager.instance.addCounter("r");
        CountersManager.instance.addCounter("a");
        // x = -2 and y = 0 give radius 2 and angle 180 degrees, a point on the negative axis.
        Punchline.Math("CartesianToPolar", "x\ny", "r\na");
        Assert.Equal(2f, counter("r"));
        Assert.Equal(180f, counter("a"));
    }

    /// <summary>
    /// Public with a public method so the Delayer can call run by its name.
    /// </summary>
    public class Calls
    {
        public readonly List<string> done = new List<string>();
        public void run(string name) { done.Add(name); }
    }

    [Fact]
    public void DelayerRunsTimedEntriesInTurnWaitsForInputAndHoldsWhilePaused()
    {
        play("solo");
        Calls calls = new Calls();
        Delayer d = Delayer.instance;
        // a runs by time at once, b waits for input, c waits 1 s after that, and d gets a string
        // in place of a delay and is not run by any wait below.
        d.addMethodToWaitList<Calls>(calls, "run", new object[] { "a" }, Delayer.Mode.Time, 0f);
        d.addMethodToWaitList<Calls>(calls, "run", new object[] { "b" }, Delayer.Mode.Input);
        d.addMethodToWaitList<Calls>(calls, "run", new object[] { "c" }, Delayer.Mode.Time, 1f);
        d.addMethodToWaitList<Calls>(calls, "run", new object[] { "d" }, Delayer.Mode.Time, "never");
        Host.wait(3f);
        Assert.Equal(new[] { "a" }, calls.done);
        Assert.Contains("Canvas/continue/label", Host.screen());
        // While paused, a tap on continue does not release b.
        d.pause(true);
        Host.command("click continue");
        Assert.Equal(new[] { "a" }, calls.done);
        // After restart and one frame, b runs; c's 1 s starts then, so it has not run at 0.5 s and
        // has at 1.5 s.
        d.restart();
        Host.frames(1);
        Assert.Equal(new[] { "a", "b" }, calls.done);
        Host.wait(0.5f);
        Assert.Equal(new[] { "a", "b" }, calls.done);
        Host.wait(1f);
        Assert.Equal(new[] { "a", "b", "c" }, calls.done);

        // An entry added to the emptied queue waits too: for input, then for its time.
        d.addMethodToWaitList<Calls>(calls, "run", new object[] { "e" }, Delayer.Mode.Input);
        Host.wait(1f);
        Assert.Equal(new[] { "a", "b", "c" }, calls.done);
        Host.command("click continue");
        Assert.Equal(new[] { "a", "b", "c", "e" }, calls.done);
        // f is timed from when it is added: not run at 0.5 s, run at 1.1 s.
        d.addMethodToWaitList<Calls>(calls, "run", new object[] { "f" }, Delayer.Mode.Time, 1f);
        Host.wait(0.5f);
        Assert.Equal(new[] { "a", "b", "c", "e" }, calls.done);
        Host.wait(0.6f);
        Assert.Equal(new[] { "a", "b", "c", "e", "f" }, calls.done);
    }

    [Fact]
    public void AGameManagerMadeOnDemandStartsNoGame()
    {
        Host.reset();
        // Reading GameManager.instance with no scene makes a manager, but three frames later no
        // lines are loaded and no choice buttons exist.
        Assert.True(GameManager.instance.isFirstPlayer());
        Host.frames(3);
        Assert.Null(SearchEngine.instance.punchlines);
        Assert.Null(Object.FindObjectOfType<GameButton>());
    }
}
