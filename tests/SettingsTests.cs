// The menu's settings, language, achievements and small actions (jobs P1 to P3), used as a player
// does from the menu scene.
using System;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : IDisposable
{
    readonly TextWriter _console = Console.Out;
    readonly StringWriter _out = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with an empty buffer;
    /// Console is process-wide, and the assembly setting in Play.cs that disables parallel tests
    /// keeps two tests from swapping it at once.
    /// </summary>
    public SettingsTests() { Console.SetOut(_out); }

    public void Dispose()
    {
        // Restores the writer kept at construction, so output after this test no longer lands in
        // this instance's buffer.
        Console.SetOut(_console);
        Host.reset();
    }

    /// <summary>
    /// Fails with a message such as "no Delay" when Host.set returns false, so a missing control is
    /// reported by name instead of as a later value mismatch.
    /// </summary>
    static void set(string name, string value) { Assert.True(Host.set(name, value), "no " + name); }

    static void click(string name) { Assert.True(Host.click(name), "no " + name); }

    /// <summary>
    /// Counts the lines whose trimmed text equals the given string exactly; trimming also removes a
    /// trailing '\r' left by Split('\n'). Spaces inside the string still count, so "[Social]   x
    /// 100%" and "[Social] progress x 100%" are told apart.
    /// </summary>
    int count(string printed) { return _out.ToString().Split('\n').Count(l => l.Trim() == printed); }

    [Fact]
    public void SettingsReachValuesManagerAndAreShownWhenTheMenuOpensAgain()
    {
        Play.scene("menu");
        set("Delay", "1.5");
        set("Debug", "true");
        set("Player", "Player02");
        // Reloads the menu in the same world without Play.scene, so the values set above must
        // survive the reload and be read back into the controls.
        SceneManager.LoadScene("menu");
        Host.frames(2);

        Assert.Equal(1.5f, ValuesManager.instance.settings.delayBetweenActions);
        Assert.True(ValuesManager.instance.debugMode);
        Assert.False(ValuesManager.instance.isPlayer01());
        Assert.Equal(1.5f, Host.find<Slider>("Delay").value);
        Assert.True(Host.find<Toggle>("Debug").isOn);
        // Index 1 of the dropdown is the Player02 entry chosen above.
        Assert.Equal(1, Host.find<Dropdown>("Player").value);
    }

    [Fact]
    public void PlayStartsTheOfflineGameOnTheChosenSideWithThePlatformsAchievements()
    {
        Play.scene("menu", "--platform", "ios");
        set("Player", "Player02");
        click("Play");
        Host.wait(3f);
        // A neutral line after player 1's waits for a tap.
        Host.click("continue");
        Host.wait(2f);

        string s = Host.screen();
        // Passes if any one of the three openings starts the first message of chunk_0.
        Assert.Contains(new[] { "Qui frappe", "Entrez vite", "(Ne pas ouvrir.)" }, l => s.Contains("chunk_0/message_0/text: \"" + l));
        GameButton[] offered = ButtonsManager.instance.buttons.Where(b => b.isInteractable()).ToArray();
        Assert.NotEmpty(offered);
        // Every interactable button must belong to Player02, the side picked before Play.
        Assert.All(offered, b => Assert.Equal(PlayerToAffect.Player02, b.currentPunchline.playerToAffect));
        Punchline.CompleteAchievement("ach_lamp_lit");
        Assert.Equal(1, count("[Social] progress lighthouse.lamp_lit 100%"));
    }

    static XmlDocument xml(string path)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(Resources.Load<TextAsset>(path).text);
        return doc;
    }

    /// <summary>
    /// Parses the first punchline of the test data in the current language; it is read before and
    /// after each language switch.
    /// </summary>
    static string firstLine() { return new Punchline(xml("Lines/Test/Test_game-data").SelectSingleNode("//punchline")).text; }

    [Fact]
    public void LanguageButtonPicksLineTextsCodedWordsAndUiTexts()
    {
        Play.scene("menu");
        click("English");
        // Words are loaded before SetTrad picks choice 0 for "lumen".
        CodedWordsManager.instance.loadWords();
        CodedWordsManager.instance.SetTrad("lumen", 0);

        Assert.Equal("Who's knocking at this hour?", firstLine());
        Assert.Equal("light", CodedWordsManager.instance.getWordToDisplay("lumen"));
        Assert.Equal("Yes", LanguageManager.instance.loadTraduction("ui", 0));
        click("French");
        Assert.Equal("Qui frappe à cette heure-ci ?", firstLine());
    }

    [Fact]
    public void EveryShippedTextExistsInEachLanguage()
    {
        string[] langs = Enum.GetNames(typeof(Language));
        foreach (string file in Directory.GetFiles(Path.Combine(Resources.root, "Lines"), "*.xml", SearchOption.AllDirectories)
            .Append(Path.Combine(Resources.root, "Data/Translations/ui.xml")))
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            foreach (XmlNode text in doc.SelectNodes("//text|//entry"))
            {
                // Element names of the child nodes that hold non-blank text. A node with no filled
                // child is skipped; otherwise the names must match the Language enum names in the
                // same order and number. With two languages, an entry that fills only the first
                // one fails.
                string[] filled = text.ChildNodes.Cast<XmlNode>().Where(n => n.InnerText.Trim() != "").Select(n => n.Name).ToArray();
                if (filled.Length > 0)
                    Assert.Equal(langs, filled);
            }
            // The first parameters of each AddNeutralMessage, one per language, must all hold
            // text.
            foreach (XmlNode p in doc.SelectNodes("//effect[name='AddNeutralMessage']/parameters"))
                Assert.All(p.ChildNodes.Cast<XmlNode>().Take(langs.Length), n => Assert.NotEmpty(n.InnerText.Trim()));
        }
        // Builds one signature per language from each word's name plus its number of choices (a
        // word with 3 choices gives "name3"). Distinct leaving a single signature means every
        // language lists the same words, in the same order, with the same choice counts.
        string[] words = langs.Select(l => string.Join(",", xml("Data/CodedWords/coded_words_" + l).SelectNodes("//word")
            .Cast<XmlNode>().Select(w => w["name"].InnerText + w["choices"].ChildNodes.Count))).Distinct().ToArray();
        Assert.Single(words);
    }

    [Theory]
    [InlineData("ios", "lighthouse.lamp_lit")]
    [InlineData("android", "placeholder_lamp_lit")]
    public void CompletedAchievementIsReportedOnceAndListed(string platform, string id)
    {
        Play.scene("menu", "--platform", platform);
        click("Achievements");
        Punchline.CompleteAchievement("ach_lamp_lit");
        // The second completion must not be reported again, since the count below expects one
        // progress line.
        Punchline.CompleteAchievement("ach_lamp_lit");
        click("Achievements");

        Assert.Equal(1, count("[Social] progress " + id + " 100%"));
        // Opening the list a second time prints the completed entry once.
        Assert.Equal(1, count("[Social]   " + id + " 100%"));
    }

    [Fact]
    public void AchievementAlreadyCompleteOnTheServiceIsNotReportedAgain()
    {
        Play.scene("menu", "--platform", "android");
        // Reporting straight to the service first leaves that call as the only progress line.
        Social.ReportProgress("placeholder_dawn", 100f, ok => { });
        click("Achievements");
        Punchline.CompleteAchievement("ach_dawn");

        Assert.Equal(1, count("[Social] progress placeholder_dawn 100%"));
    }

    [Fact]
    public void AndroidConnectedChoiceIsKeptAndSignsInAtTheNextStartOnlyWhenOn()
    {
        Play.scene("menu", "--platform", "android");
        Punchline.CompleteAchievement("ach_lamp_lit");
        Assert.False(Social.localUser.authenticated);
        set("Connected", "true");
        // The same data folder is passed to the next starts, so they read the saved choice.
        string data = Application.persistentDataPath;

        Play.scene("menu", "--platform", "android", "--data", data);
        Assert.True(Social.localUser.authenticated);
        // The toggle reads off even though the start signed in.
        Assert.False(Host.find<Toggle>("Connected").isOn);
        set("Connected", "true");
        set("Connected", "false");

        Play.scene("menu", "--platform", "android", "--data", data);
        Assert.False(Social.localUser.authenticated);
        // Spans all three starts: the completion made before signing in printed no progress line.
        Assert.Equal(0, _out.ToString().Split('\n').Count(l => l.StartsWith("[Social] progress")));
    }

    [Fact]
    public void LinkOpensAndTheHintComesAfterItsDelayFittedToItsText()
    {
        Play.scene("menu");
        click("Website");
        Text hint = Host.find<Text>("Hint/text");
        Host.wait(2.5f);
        Assert.Equal("", hint.text);
        // The hint is empty at 2.5 s and filled by 3.1 s, so its delay falls between the two.
        Host.wait(0.6f);

        Assert.Equal("https://example.org/lighthouse", Application.openedURLs.Last());
        Assert.Equal(1, count("[Screen] 794x993 windowed"));
        Assert.NotEmpty(hint.text);
        // The hint's frame is 20 units wider than the text's preferred width.
        Assert.Equal(hint.preferredWidth + 20f, ((RectTransform)hint.transform.parent).rect.width);
    }
}
