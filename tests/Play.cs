using UnityEngine;
using Xunit;

// The tests share the host's one scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) Host.Step();
    }

    /// <summary>Presses the open minigame's hit key every frame until it is gone.</summary>
    public static void WinMinigame()
    {
        for (int i = 0; i < 3000 && Object.FindObjectOfType<MinigameController>() != null; i++)
        {
            Input.PressKey(KeyCode.Space);
            Host.Step();
        }
    }

    public static GameObject Floor() => Level.Box("Floor", "Floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 1));

    /// <summary>A ceiling at y 5.5 and a camera whose centre aims at it.</summary>
    public static void CeilingInSight()
    {
        Level.Box("Ceiling", "Untagged", new Vector3(0, 6, 0), new Vector3(20, 1, 1));
        AimCamera(new Vector3(0, 6, -10));
    }

    public static void AimCamera(Vector3 position)
    {
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = position;
        Input.mousePosition = new Vector3(Host.Screen.x / 2, Host.Screen.y / 2, 0);
    }
}
