// The chat scene's objects, as the scene holds them.
using UnityEngine;

public static class ChatScene
{
    public static void build()
    {
        Build.canvas("Canvas", 1000f, 1600f);
    }
}
