// The scenes the start can build, registered by name as the engine's build settings list them.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    public static Options options = new Options();

    /// <summary>
    /// The project's one ValuesManagerSettings asset, which the menu's and the choice scene's
    /// ValuesManager both reference. Its fileToLoad, which the waiting room sends as the file
    /// version, starts as the current file, as each game sets it: a client back from a game still
    /// pairs with a new one.
    /// </summary>
    public static ValuesManagerSettings settings;

    public static void register()
    {
        settings = ScriptableObject.CreateInstance<ValuesManagerSettings>();
        settings.buttonPrefab = FlowScene.gameButton();
        settings.messagesPerChunk = 4;
        settings.fileToLoad = settings.currentFile;
        SceneManager.registerScene("chat", ChatScene.build);
        SceneManager.registerScene("flow", FlowScene.build);
        SceneManager.registerScene("menu", MenuScene.build);
        SceneManager.registerScene(MenuScene.onlineScene, () => FlowScene.build(GameManager.Mode.Online));
    }
}
