using UnityEngine;

// The start: builds the scene and hands it to the player loop.
public static class Program
{
    public static void Main()
    {
        // Build comes first, so every object exists before the loop starts.
        MainScene.Build();
        PlayerLoop.Run();
    }
}
