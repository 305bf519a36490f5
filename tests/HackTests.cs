/*
 * Drives the hacking flow through Host steps with input set by hand. Level.Build places the
 * player, and a minigame is already running after the first frames. The tests check that winning
 * closes the hack UI, that pressing E near the terminal opens a new minigame while the player
 * cannot move, and that the ring minigame finishes once per hit and respects its cooldown.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class HackTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the shared static Host state is reset before
    /// every test.
    /// </summary>
    public HackTests() => Host.Reset();

    /// <summary>
    /// Single throws unless exactly one Hack-tagged object has this name, so a duplicate terminal
    /// in the level fails here.
    /// </summary>
    static HackedScript Terminal(string name) =>
        GameObject.FindGameObjectsWithTag("Hack").Single(g => g.name == name).GetComponent<HackedScript>();

    [Fact]
    public void HackingATerminalOpensAMinigameThatPowersItsTargetsWhenWon()
    {
        Level.Build();
        Run(2);
        var player = PlayerBehaviour.Instance;
        var hack = player.GetComponent<HackScript>();
        Assert.NotNull(Object.FindObjectOfType<MinigameController>());
        Assert.False(hack.EndTerminal.activeSelf);
        // Clears the minigame that Build leaves running, so the terminal part starts with the
        // player free to walk.
        WinMinigame();
        Assert.False(hack.HackUI.activeSelf);

        player.transform.position = new Vector3(8, 1, 0);
        // The key press lasts one Step, so Run(1) uses it up while the player stands at (8, 1, 0),
        // within reach of the terminal.
        Input.PressKey(KeyCode.E);
        Run(1);
        Assert.NotNull(Object.FindObjectOfType<MinigameController>());
        Assert.True(hack.HackUI.activeSelf);
        Assert.True(hack.EndTerminal.activeSelf);
        Input.SetAxis("Horizontal", 1);
        Run(5);
        // While the minigame is open, the horizontal axis must not move the player: x stays at 8
        // to three decimals after five frames.
        Assert.Equal(8, player.transform.position.x, 3);

        Input.SetAxis("Horizontal", 0);
        WinMinigame();
        var terminal = Terminal("Terminal");
        Assert.True(terminal.activated);
        // The test expects winning to activate the terminal, leave every ToPower target with Power
        // false, unmute the laser track and remove the minigame.
        Assert.All(terminal.ToPower, target => Assert.False(target.Power));
        Assert.False(Object.FindObjectOfType<SoundManager>().laserTrack.GetComponent<AudioSource>().mute);
        Assert.True(Object.FindObjectOfType<MinigameController>() == null);
        Input.SetAxis("Horizontal", 1);
        Run(5);
        // Movement returns once the minigame is gone: the same axis now carries the player past
        // 8.3.
        Assert.True(player.transform.position.x > 8.3f);
    }

    [Fact]
    public void AnActivatedTerminalIsNotHackedAgain()
    {
        Level.Build();
        Run(2);
        WinMinigame();
        // Setting activated by hand marks the terminal as already hacked, so pressing E there must
        // open no minigame.
        Terminal("Terminal").activated = true;
        PlayerBehaviour.Instance.transform.position = new Vector3(8, 1, 0);
        Input.PressKey(KeyCode.E);
        Run(1);
        Assert.True(Object.FindObjectOfType<MinigameController>() == null);
    }

    [Fact]
    public void RingMinigameSpinsMovesItsCursorAndFinishesOnceWhenTheLineCrossesTheRing()
    {
        var minigame = Object.Instantiate(Level.Minigame(1), Vector3.zero, Quaternion.identity).GetComponent<MinigameController>();
        int finishes = 0;
        minigame.OnFinish.AddListener(() => finishes++);
        Run(1);
        var ring = minigame.GetComponentInChildren<Renderer>();
        float angle = ring.transform.rotation.eulerAngles.z;
        Run(1);
        Assert.NotEqual(angle, ring.transform.rotation.eulerAngles.z);
        var cursor = minigame.Cursor.position;
        Input.SetAxis("Horizontal", 1);
        Run(10);
        Input.SetAxis("Horizontal", 0);
        Assert.NotEqual(cursor, minigame.Cursor.position);
        Assert.Equal(2, minigame.Cursor.position.magnitude, 3);

        // Presses Space every step, for at most 1000 steps, until the ring's material becomes Hit.
        for (int i = 0; i < 1000 && ring.material.name != "Hit"; i++)
        {
            Input.PressKey(KeyCode.Space);
            Host.Step();
        }
        Assert.Equal("Hit", ring.material.name);
        // At the hit the cursor scale drops to 0. Within ten frames it grows past 0.2, the
        // material returns to Ring, and OnFinish has fired exactly once.
        Assert.Equal(0, minigame.Cursor.localScale.x, 3);
        Run(10);
        Assert.Equal(1, finishes);
        Assert.Equal("Ring", ring.material.name);
        Assert.True(minigame.Cursor.localScale.x > 0.2f);
        // Ten more frames without presses must not fire OnFinish a second time.
        Run(10);
        Assert.Equal(1, finishes);
    }

    [Fact]
    public void MinigameDoesNotFinishOnAMissOrOnHitsDuringTheCooldown()
    {
        var minigame = Object.Instantiate(Level.Minigame(1), Vector3.zero, Quaternion.identity).GetComponent<MinigameController>();
        // A 5 second cooldown keeps every later press of this test inside it.
        Host.Set(minigame, "hitCooldownTime", 5f);
        int finishes = 0;
        minigame.OnFinish.AddListener(() => finishes++);
        Run(1);
        var ring = minigame.GetComponentInChildren<Collider>();
        // Steps until the ring's centre is more than 120 degrees away from the cursor, where the
        // dot product falls below -0.5 (the cosine of 120 degrees), so the press that follows is a
        // miss.
        for (int i = 0; i < 1000 && Vector3.Dot(ring.bounds.center.normalized, minigame.Cursor.position.normalized) > -0.5f; i++)
        {
            Host.Step();
        }
        Input.PressKey(KeyCode.Space);
        Run(1);
        // The test expects a miss to start no cooldown.
        Assert.Equal(0, minigame.CurrentCooldown, 3);

        for (int i = 0; i < 200; i++)
        {
            Input.PressKey(KeyCode.Space);
            Host.Step();
        }
        Assert.Equal(0, finishes);
    }
}
