using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's part. It registers the two scenes in mainmanu's build order,
/// presses the menu's Game button, and plays the level with scripted input up to the win UI.
/// </summary>
public static class Program
{
    static PlayerBehaviour player;

    public static void Main()
    {
        Host.Scenes[0] = () => new GameObject("Menu").AddComponent<mainmanu>();
        Host.Scenes[1] = Level.Build;

        SceneManager.LoadScene(0);
        Host.Step();
        var menu = UnityEngine.Object.FindObjectOfType<mainmanu>();
        Console.WriteLine($"scene 0 loaded: {menu.name}");

        menu.Game();
        Host.Step();
        Host.Step();
        player = PlayerBehaviour.Instance;
        Console.WriteLine($"Game pressed, scene 1 loaded: player at {player.transform.position}");

        WinMinigame();
        Hack("Terminal");
        var terminal = GameObject.FindGameObjectsWithTag("Hack").Select(g => g.GetComponent<HackedScript>()).First(h => h.name == "Terminal");
        Console.WriteLine($"end terminal shown: {GameObject.FindGameObjectsWithTag("Hack").Any(g => g.name == "EndTerminal")}");
        Console.WriteLine($"terminal activated: {terminal.activated}; laser Power {UnityEngine.Object.FindObjectOfType<Laser>().Power}, light Power {UnityEngine.Object.FindObjectOfType<LightBehaviour>().Power}");
        var sound = UnityEngine.Object.FindObjectOfType<SoundManager>();
        foreach (var track in new[] { sound.mainTrack, sound.alarmTrack, sound.laserTrack, sound.turretTrack })
        {
            Console.WriteLine($"  {track.name}: {(track.gameObject.activeSelf && !track.GetComponent<AudioSource>().mute ? "playing" : "silent")}");
        }
        Hack("EndTerminal");
        Console.WriteLine($"life points text: {UnityEngine.Object.FindObjectOfType<Text>().text}");
        Console.WriteLine($"win UI shown: {UnityEngine.Object.FindObjectOfType<GameManager>().winUI.activeSelf}");
    }

    /// <summary>Presses the minigame's hit key every frame until it finishes and goes.</summary>
    static void WinMinigame()
    {
        var minigame = UnityEngine.Object.FindObjectOfType<MinigameController>();
        Console.WriteLine($"minigame opened: {minigame.name}; HackUI shown: {player.GetComponent<HackScript>().HackUI.activeSelf}");
        int frames = 0;
        for (; minigame != null && frames < 3000; frames++)
        {
            Input.PressKey(KeyCode.Space);
            Host.Step();
        }
        Console.WriteLine(minigame == null ? $"minigame finished after {frames} frames" : "minigame not finished");
    }

    /// <summary>Walks the player in front of the terminal, presses the Hack key and wins the minigame.</summary>
    static void Hack(string terminalName)
    {
        var terminal = GameObject.FindGameObjectsWithTag("Hack").First(g => g.name == terminalName).transform;
        Input.SetAxis("Horizontal", Math.Sign(terminal.position.x - player.transform.position.x));
        for (int i = 0; i < 1000 && Mathf.Abs(terminal.position.x - player.transform.position.x) > 0.2f; i++)
        {
            Host.Step();
        }
        Input.SetAxis("Horizontal", 0);
        Host.Step();
        Console.WriteLine($"player at {player.transform.position}, in front of {terminalName}; Hack key pressed");
        Input.PressKey(KeyCode.E);
        Host.Step();
        WinMinigame();
    }
}
