// Test helper: starts a scene as the start (example/) builds it, in a new empty world.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Play.NoErrors]

public static class Play
{
    /// <summary>Loads the scene with the start's words and options, in a fresh data folder.</summary>
    public static void scene(string name, params string[] words)
    {
        Host.reset();
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
        Scenes.options = Options.parse(new[] { name, "--data", data }.Concat(words).ToArray());
        Scenes.register();
        SceneManager.LoadScene(name);
        Host.frames(2);
    }

    /// <summary>
    /// After each test: the game logged no error or exception (the engine logs an exception
    /// thrown in a frame and goes on).
    /// </summary>
    public class NoErrorsAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void After(MethodInfo test) { Assert.Empty(Debug.errors); }
    }
}
