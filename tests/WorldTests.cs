/*
 * Checks the scene-level scripts one at a time: menu buttons loading scenes, a powered moving
 * platform, powered lights, the sound manager's tracks, camera follow, a spinner, the win hook on
 * the end terminal and the collider optimizer. Each test builds only the objects it needs after
 * Host.Reset and steps time in 0.02 s frames, so every expected number follows from that frame
 * length. Fields that are not set directly are filled through Host.Set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

public class WorldTests
{
    public WorldTests() => Host.Reset();

    [Fact]
    public void MenuButtonsLoadTheGameAndTheMenu()
    {
        int loaded = -1;
        // Each scene loader records its index and creates a fresh mainmanu, so the test can find
        // the new one after a load. The old menu reads as null because loading destroys the
        // previous scene's objects.
        Host.Scenes[0] = () => { loaded = 0; new GameObject("Menu").AddComponent<mainmanu>(); };
        Host.Scenes[1] = () => { loaded = 1; new GameObject("Back").AddComponent<mainmanu>(); };
        SceneManager.LoadScene(0);
        Run(1);
        var menu = Object.FindObjectOfType<mainmanu>();
        menu.Game();
        Run(1);
        Assert.Equal(1, loaded);
        Assert.True(menu == null);
        Object.FindObjectOfType<mainmanu>().Menu();
        Run(1);
        Assert.Equal(0, loaded);
    }

    [Fact]
    public void MovingPlatformGoesBackAndForthBetweenItsPathPointsWhilePowered()
    {
        var platform = new GameObject("Platform").AddComponent<MovingPlatform>();
        platform.transform.position = new Vector3(1, 1, 0);
        Host.Set(platform, "speed", 2f);
        // The path points are offsets from the start x of 1, so the ends are at 3 and -1, which
        // are 4 apart. At speed 2 over 300 frames (6 s) the platform covers 12: 1→3 in 1 s, 3→-1
        // in 2 s, -1→3 in 2 s, then back to 1, turning three times.
        Host.Set(platform, "pathPoint1", new Vector2(2, 0));
        Host.Set(platform, "pathPoint2", new Vector2(-2, 0));
        platform.Power = true;
        var xs = new float[300];
        for (int i = 0; i < xs.Length; i++)
        {
            Host.Step();
            xs[i] = platform.transform.position.x;
        }
        Assert.Equal(3, xs.Max(), 3);
        Assert.Equal(-1, xs.Min(), 3);
        // x is xs[i + 2], so the product is negative only when the step into xs[i + 1] and the
        // step out of it have opposite signs, which counts each reversal.
        int turns = xs.Skip(2).Where((x, i) => (xs[i + 1] - xs[i]) * (x - xs[i + 1]) < 0).Count();
        Assert.Equal(3, turns);
        Assert.All(xs, x => Assert.Equal(1, platform.transform.position.y, 3));

        // Without power, the platform holds its position.
        platform.Power = false;
        float stopped = platform.transform.position.x;
        Run(10);
        Assert.Equal(stopped, platform.transform.position.x);
    }

    [Fact]
    public void LightsAndMaterialFollowPower()
    {
        var lamp = new GameObject("Lamp").AddComponent<LightBehaviour>();
        var bulb = new GameObject("Bulb");
        bulb.transform.SetParent(lamp.transform);
        // The renderer sits on a child of the lamp, and its material swaps between the on and off
        // materials together with the lights' enabled state.
        var renderer = bulb.AddComponent<Renderer>();
        lamp.lights = new[] { bulb.AddComponent<Light>() };
        lamp.onMaterial = new Material { name = "On" };
        lamp.offMaterial = new Material { name = "Off" };
        lamp.Power = true;
        Run(1);
        Assert.True(lamp.lights[0].enabled);
        Assert.Same(lamp.onMaterial, renderer.material);
        lamp.Power = false;
        Run(1);
        Assert.False(lamp.lights[0].enabled);
        Assert.Same(lamp.offMaterial, renderer.material);
    }

    [Fact]
    public void SoundManagerPlaysTheMainTrackAndUnmutesAlarmAndTrackOnDemand()
    {
        Level.Build();
        Run(1);
        var sound = Object.FindObjectOfType<SoundManager>();
        // GetComponentsInChildren skips inactive objects by default, so the hidden muted source
        // under the turret track is not counted. A track with no active sources would also read as
        // unmuted.
        bool Unmuted(Transform track) => track.GetComponentsInChildren<AudioSource>().All(s => !s.mute);
        var hidden = new GameObject("Hidden");
        hidden.transform.SetParent(sound.turretTrack);
        hidden.AddComponent<AudioSource>().mute = true;
        hidden.SetActive(false);
        // Right after the level is built, the main track is active and the alarm track is still
        // muted.
        Assert.True(sound.mainTrack.gameObject.activeSelf);
        Assert.False(Unmuted(sound.alarmTrack));

        // StartTurret unmutes the alarm and turret tracks, while the laser and platform tracks
        // stay muted until their own Start calls.
        sound.StartTurret();
        Assert.True(Unmuted(sound.alarmTrack) && Unmuted(sound.turretTrack));
        Assert.False(Unmuted(sound.laserTrack) || Unmuted(sound.platformTrack));
        sound.StartLaser();
        sound.StartPlatform();
        Assert.True(Unmuted(sound.laserTrack) && Unmuted(sound.platformTrack));
    }

    [Fact]
    public void CameraEasesTowardThePlayerPlusOffset()
    {
        var player = new GameObject("Player");
        player.transform.position = new Vector3(10, 0, 0);
        var follow = new GameObject("Camera").AddComponent<CameraController>();
        follow.Player = player;
        follow.Offset = new Vector3(0, 0, -10);
        follow.FollowSpeed = 5;
        Run(1);
        // Each frame the camera moves FollowSpeed × 0.02 = 0.1 of the way to the player plus
        // offset. From the origin toward (10, 0, -10), the first frame lands at (1, 0, -1), and
        // after that the gap shrinks by 0.9 per frame.
        Assert.Equal(new Vector3(1, 0, -1), follow.transform.position);
        Run(200);
        Assert.Equal(new Vector3(10, 0, -10), follow.transform.position);
    }

    [Fact]
    public void SpinnerTurnsAboutYBySpeedEachFrame()
    {
        var spinner = new GameObject("Spinner").AddComponent<rotatescript>();
        spinner.speed = 10;
        Run(3);
        // Ten degrees per frame for three frames gives 30 about y.
        Assert.Equal(new Vector3(0, 30, 0), spinner.transform.rotation.eulerAngles);
    }

    [Fact]
    public void EndTerminalActivationShowsTheWinUI()
    {
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.winUI = new GameObject("WinUI");
        gameManager.winUI.SetActive(false);
        var endTerminal = Level.Terminal("EndTerminal", Vector3.zero);
        endTerminal.OnActivate.AddListener(gameManager.Win);
        // Power runs the OnActivate listener at once, so the win UI is shown without stepping a
        // frame.
        endTerminal.Power();
        Assert.True(gameManager.winUI.activeSelf);
    }

    /// <summary>
    /// Builds a unit-wide box at depth 0 whose name and tag are both the given tag, with an
    /// optional height.
    /// </summary>
    static BoxCollider Piece(string tag, float x, float y, float height = 1) =>
        Level.Box(tag, tag, new Vector3(x, y, 0), new Vector3(1, height, 1)).GetComponent<BoxCollider>();

    /// <summary>
    /// Only the optimizer's merged colliders carry the PlatformCollider tag.
    /// </summary>
    static BoxCollider[] Merged() =>
        GameObject.FindGameObjectsWithTag("PlatformCollider").Select(g => g.GetComponent<BoxCollider>()).ToArray();

    [Fact]
    public void OptimizerMergesTouchingFloorsAndWallsAndRevertsIt()
    {
        // The floors span -0.5 to 0.5, 0.5 to 1.5 and 1.55 to 2.55. The 0.05 gap still merges,
        // giving one collider from -0.5 to 2.55, which is 3.05 wide and centred at 1.025. The
        // walls stack vertically into one 2-tall collider centred at y 1.5.
        var floors = new[] { Piece("Floor", 0, 0), Piece("Floor", 1, 0), Piece("Floor", 2.05f, 0) };
        var walls = new[] { Piece("Wall", 5, 1), Piece("Wall", 5, 2) };
        var optimizer = new GameObject("Optimizer").AddComponent<PlatformCollidersOptimizator>();
        optimizer.OptimizeScene();

        var merged = Merged().OrderBy(c => c.transform.position.x).ToArray();
        Assert.Equal(2, merged.Length);
        Assert.Equal(new Vector3(1.025f, 0, 0), merged[0].transform.position);
        Assert.Equal(new Vector3(3.05f, 1, 1), merged[0].size);
        Assert.Equal(new Vector3(5, 1.5f, 0), merged[1].transform.position);
        Assert.Equal(new Vector3(1, 2, 1), merged[1].size);
        // The originals are disabled rather than destroyed, so reverting can delete the merged
        // colliders and re-enable the originals.
        Assert.All(floors.Concat(walls), c => Assert.False(c.enabled));

        optimizer.RevertOptimization();
        Assert.Empty(Merged());
        Assert.All(floors.Concat(walls), c => Assert.True(c.enabled));
    }

    [Fact]
    public void OptimizerLeavesGappedOrThickerPiecesAloneAndDoesNotStackOnRerun()
    {
        var row = new[] { Piece("Floor", 0, 0), Piece("Floor", 1, 0) };
        // This piece starts at x 2.2, 0.7 after the row ends at 1.5, which is too far to join. The
        // 2-tall piece touches the row but differs in height, and the raised piece is out of line,
        // so only the two-piece row merges into one collider 2 wide.
        var apart = Piece("Floor", 2.7f, 0);
        var thicker = Piece("Floor", -1, 0, 2);
        var higher = Piece("Floor", 1, 0.5f);
        var optimizer = new GameObject("Optimizer").AddComponent<PlatformCollidersOptimizator>();
        optimizer.OptimizeScene();
        // Running the optimizer twice must still leave a single merged collider.
        optimizer.OptimizeScene();

        var merged = Assert.Single(Merged());
        Assert.Equal(new Vector3(2, 1, 1), merged.size);
        Assert.All(row, c => Assert.False(c.enabled));
        Assert.All(new[] { apart, thicker, higher }, c => Assert.True(c.enabled));
    }
}
