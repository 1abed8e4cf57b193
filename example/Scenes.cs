// The scenes the start can build, registered by name as the engine's build settings list them.
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    public static Options options = new Options();

    public static void register()
    {
        SceneManager.registerScene("chat", ChatScene.build);
        SceneManager.registerScene("flow", FlowScene.build);
        SceneManager.registerScene("menu", MenuScene.build);
        SceneManager.registerScene(MenuScene.onlineScene, MenuScene.onlinePlaceholder);
    }
}
