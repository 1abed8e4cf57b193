// The game's own code running on the engine stand-in: lifecycle, coroutines and layout.
using UnityEngine;
using Xunit;

public class CoreTests
{
    public CoreTests()
    {
        Host.reset();
    }

    [Fact]
    public void ExecuteEventRunsAfterItsDelayAndRestartsWhenPlayedAgain()
    {
        GameObject go = new GameObject("event");
        go.SetActive(false);
        ExecuteEvent e = go.AddComponent<ExecuteEvent>();
        e.delay = 1f;
        e.playAtStart = true;
        int runs = 0;
        e.toExecute.AddListener(() => runs++);
        go.SetActive(true);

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
        Host.frames(1);

        Rect bounds = text.getLocalBoundsOf("world", new Vector2(2, 2), true);

        Assert.Equal(58f, bounds.x);
        Assert.Equal(50f, bounds.width);
    }
}
