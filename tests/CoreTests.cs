// The game's own code running on the engine stand-in: lifecycle, coroutines and layout.
using UnityEngine;
using Xunit;

public class CoreTests
{
    /// <summary>
    /// xUnit builds a new instance of this class for every fact, so Host.reset runs before each
    /// test and no engine state carries over from one test to the next.
    /// </summary>
    public CoreTests()
    {
        Host.reset();
    }

    [Fact]
    public void ExecuteEventRunsAfterItsDelayAndRestartsWhenPlayedAgain()
    {
        GameObject go = new GameObject("event");
        // The object stays inactive while delay and playAtStart are set, so the values are already
        // in place when SetActive(true) starts the component.
        go.SetActive(false);
        ExecuteEvent e = go.AddComponent<ExecuteEvent>();
        e.delay = 1f;
        e.playAtStart = true;
        int runs = 0;
        e.toExecute.AddListener(() => runs++);
        go.SetActive(true);

        // Trace: the event starts at 0 s and play() restarts it at 0.6 s. At 1.2 s the first
        // start's 1 s delay would already have fired, so a count of 0 shows the restart dropped
        // it. At 1.8 s the restarted delay (1.2 s since play) has fired exactly once.
        Host.wait(0.6f);
        e.play();
        Host.wait(0.6f);
        Assert.Equal(0, runs);
        Host.wait(0.6f);
        Assert.Equal(1, runs);
    }

    [Fact]
    public void ExtendedTextMeasuresAPartOnceTheTextIsRebuilt()
    {
        GameObject canvas = new GameObject("canvas");
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1000f, 1000f);
        ExtendedText text = new GameObject("text").AddComponent<ExtendedText>();
        text.rectTransform.SetParent(canvas.transform);
        text.rectTransform.sizeDelta = new Vector2(600f, 100f);
        text.fontSize = 20;
        text.text = "<b>hello</b> world";
        // One frame lets the text be rebuilt before a part of it is measured.
        Host.frames(1);

        Rect bounds = text.getLocalBoundsOf("world", new Vector2(2, 2), true);

        Assert.Equal(58f, bounds.x);
        Assert.Equal(50f, bounds.width);
    }

    /// <summary>A script whose Awake reads managers before their own Awake has run.</summary>
    class ReadsManagersEarly : MonoBehaviour
    {
        /// <summary>
        /// This component is added before the managers, so on activation its Awake can run first;
        /// each instance getter must already return an object at that point.
        /// </summary>
        void Awake()
        {
            Assert.NotNull(ButtonsManager.instance);
            Assert.NotNull(CountersManager.instance);
            Assert.NotNull(RenviTecGameManager.instance);
            Assert.NotNull(RenviTecRegex.instance);
            Assert.NotNull(GameCenterManager.instance);
            Assert.NotNull(GooglePlayManager.instance);
        }
    }

    [Fact]
    public void AManagerReadBeforeItsAwakeKeepsItselfAndIsSetUp()
    {
        GameObject go = new GameObject("managers");
        go.SetActive(false);
        go.AddComponent<ReadsManagersEarly>();
        ButtonsManager buttons = go.AddComponent<ButtonsManager>();
        CountersManager counters = go.AddComponent<CountersManager>();
        RenviTecGameManager game = go.AddComponent<RenviTecGameManager>();
        RenviTecRegex regex = go.AddComponent<RenviTecRegex>();
        GameCenterManager gameCenter = go.AddComponent<GameCenterManager>();
        GooglePlayManager googlePlay = go.AddComponent<GooglePlayManager>();
        go.SetActive(true);

        // Each instance must be the component added here, not some other object, and the manager's
        // own set-up must still run (player is set).
        Assert.Same(buttons, ButtonsManager.instance);
        Assert.Same(counters, CountersManager.instance);
        Assert.Same(game, RenviTecGameManager.instance);
        Assert.Same(regex, RenviTecRegex.instance);
        Assert.Same(gameCenter, GameCenterManager.instance);
        Assert.Same(googlePlay, GooglePlayManager.instance);
        Assert.NotNull(game.player);
        counters.addCounter("c", "1");
        // "zz" matches the pattern on its own, so the check adds tag "t" to the game's player.
        regex.addPattern("(^| )zz($| )", new[] { "t" }, false);
        regex.check("zz", null);
        Assert.True(game.player.containsTag("t"));
    }
}
