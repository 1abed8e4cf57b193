// The game's own code running on the engine stand-in: lifecycle, singletons, coroutines,
// instantiation, layout, resources and saving.
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CoreTests
{
    public CoreTests()
    {
        Host.reset();
    }

    [Fact]
    public void SingletonKeptAcrossScenesAndDuplicateDestroyed()
    {
        SceneManager.registerScene("a", () => new GameObject("values").AddComponent<ValuesManager>().serverURL = "first");
        SceneManager.registerScene("b", () => new GameObject("values").AddComponent<ValuesManager>().serverURL = "second");
        SceneManager.LoadScene("a");
        Host.frames(1);
        SceneManager.LoadScene("b");
        Host.frames(1);

        Assert.Equal("first", ValuesManager.instance.serverURL);
        Assert.Single(Object.FindObjectsOfType<ValuesManager>());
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
    public void PoolerGrowsAPoolThatRunsOutAndClonesAwake()
    {
        GameObject prefab = Resources.newPrefab("Prefabs/chunk");
        prefab.AddComponent<MessagesAnimation>().gameObject.AddComponent<ReceiverRectMoveTo>();
        GameObject host = new GameObject("pooler");
        host.SetActive(false);
        ObjectsPooler pooler = host.AddComponent<ObjectsPooler>();
        Pool pool = new Pool();
        pool.prefab = prefab;
        pool.instancesNumber = 1;
        typeof(ObjectsPooler).GetField("_pools", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(pooler, new[] { pool });
        host.SetActive(true);

        GameObject first = pooler.instantiate("chunk");
        GameObject second = pooler.instantiate("chunk");

        Assert.NotSame(first, second);
        Assert.Equal("chunk(Clone)", second.name);
        second.SendMessage("launchAnimation");
        Assert.True(second.GetComponent<ReceiverRectMoveTo>().isPlaying);
    }

    [Fact]
    public void TranslationsFollowTheLanguage()
    {
        string french = LanguageManager.instance.loadTraduction("ui", 2);
        LanguageManager.instance.lang = Language.English;

        Assert.StartsWith("Voulez-vous", french);
        Assert.NotEqual(french, LanguageManager.instance.loadTraduction("ui", 2));
    }

    [Fact]
    public void BinaryDataRoundTripsAndMissingFileIsReported()
    {
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        SocialData data = new SocialData();
        data.isConnected = true;
        DataManager.SaveBinaryData(path, data);

        SocialData loaded;
        Assert.True(DataManager.LoadBinaryData(path, out loaded));
        Assert.True(loaded.isConnected);
        Assert.False(DataManager.LoadBinaryData(path + ".missing", out loaded));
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
