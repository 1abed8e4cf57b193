// The start: builds the scene asked for, as the engine would load it, then runs frames and reads
// typed commands from standard input (see README.md). It holds no game logic.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: Example chat | flow offline|solo|debug [pc] | menu [options]");
            return 1;
        }
        Scenes.options = Options.parse(args);
        Scenes.register();
        SceneManager.LoadScene(Scenes.options.scene);
        Host.frames(2);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!Host.command(line))
            {
                break;
            }
        }
        return 0;
    }
}
