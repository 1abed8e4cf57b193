// The start's command-line options.
using System;
using System.Collections.Generic;

public class Options
{
    /// <summary>
    /// parse overwrites this with the first argument, so the default only holds for an Options made
    /// directly, such as Scenes.options before parsing.
    /// </summary>
    public string scene = "chat";
    public List<string> words = new List<string>();
    public string data;
    public string server;
    public string platform;

    public bool has(string word)
    {
        return words.Contains(word);
    }

    /// <summary>First the scene, then its words (mode, feed), then --data DIR, --server URL, --platform NAME, --verbose.</summary>
    public static Options parse(string[] args)
    {
        Options o = new Options();
        o.scene = args[0];
        // Starts at 1 because args[0] is the scene; a flag consumes the next argument through ++i,
        // so "menu --platform ios pc" gives platform "ios" and words ["pc"].
        for (int i = 1; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": o.data = args[++i]; break;
                case "--server": o.server = args[++i]; break;
                case "--platform": o.platform = args[++i]; break;
                case "--verbose": UnityEngine.Debug.verbose = true; break;
                default: o.words.Add(args[i]); break;
            }
        }
        // The data directory replaces persistentDataPath only once every argument has been read.
        if (o.data != null)
        {
            UnityEngine.Application.persistentDataPath = o.data;
        }
        return o;
    }
}
