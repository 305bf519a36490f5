/*
 * Drives the player controller, its hook renderer, the life-points label and a second player
 * component through a stepped scene, asserting velocities, events, sounds and animator flags frame
 * by frame. Each test starts from Host.Reset, builds its own floor, player and camera with the
 * Play helpers, and advances time with Run or Host.Step. Run(1) is one 0.02 s step, and every
 * expected number below is worked from that step. Axis values stay set across frames until
 * changed, which the pause and resume check relies on.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class PlayerTests
{
    /// <summary>
    /// Each test gets a fresh scene, since the host holds a single scene shared by all tests.
    /// </summary>
    public PlayerTests() => Host.Reset();

    [Fact]
    public void PlayerRunsJumpsPausesAndResets()
    {
        Floor();
        var player = Level.Player(new Vector3(0, 1, 0));
        player.runVelocityScale = 8;
        int jumps = 0, landings = 0;
        player.OnJump += () => jumps++;
        player.OnGround += () => landings++;
        var rb = player.GetComponent<Rigidbody>();
        var animator = player.GetComponentInChildren<Animator>();
        // Three frames let the player settle on the floor before any input is given.
        Run(3);

        // An axis of 0.05 must produce no motion, so small input values are ignored.
        Input.SetAxis("Horizontal", 0.05f);
        Run(1);
        Assert.Equal(0, rb.velocity.x);
        Input.SetAxis("Horizontal", -1);
        Run(1);
        // Full left input gives -5 even with runVelocityScale at 8, and the negative x scale shows
        // the model is flipped to face left.
        Assert.Equal(-5, rb.velocity.x);
        Assert.Equal(-1, player.transform.localScale.x);
        Assert.True(animator.GetBool("isWalking"));

        Input.PressKey(KeyCode.Space);
        Run(1);
        Assert.True(rb.velocity.y > 0);
        Assert.Equal(1, jumps);
        Assert.True(animator.GetBool("jump"));
        Assert.Contains(player.jumpSfx, player.GetComponent<AudioSource>().played);
        // After ten frames the jump impulse is spent, so the next frame's velocity drop is gravity
        // plus forceDownScale; for example, with forceDownScale 10 it is (9.81 + 10) × 0.02 ≈
        // 0.396 per frame.
        Run(10);
        float before = rb.velocity.y;
        Run(1);
        Assert.Equal((9.81f + player.forceDownScale) * 0.02f, before - rb.velocity.y, 3);
        before = rb.velocity.y;
        // Two half steps must lose the same speed as one full step, so the extra downward force
        // scales with the step length.
        Host.Step(0.01f);
        Host.Step(0.01f);
        Assert.Equal((9.81f + player.forceDownScale) * 0.02f, before - rb.velocity.y, 3);
        Run(60);
        // Exactly one landing is counted across the whole test, including the initial settle and
        // the 60 grounded frames, so OnGround fires on touching down and not on every grounded
        // frame.
        Assert.Equal(1, landings);

        // While paused, the player keeps its x even though the left axis is still held. After
        // Resume, five frames at 5 units per second cover about 0.5, which is past the 0.3
        // threshold.
        player.Pause();
        float x = player.transform.position.x;
        Run(5);
        Assert.Equal(x, player.transform.position.x, 3);
        player.Resume();
        Run(5);
        Assert.True(player.transform.position.x < x - 0.3f);
        // Reset puts the player back at its spawn position.
        player.Reset();
        Assert.Equal(new Vector3(0, 1, 0), player.transform.position);
    }

    [Fact]
    public void JumpIsRefusedInTheAir()
    {
        Floor();
        // Spawned at y 5 over a floor whose top is at y 0, the player is still falling when Space
        // is pressed, so no jump may fire.
        var player = Level.Player(new Vector3(0, 5, 0));
        int jumps = 0;
        player.OnJump += () => jumps++;
        Run(2);
        Input.PressKey(KeyCode.Space);
        Run(1);
        Assert.Equal(0, jumps);
        Assert.True(player.GetComponent<Rigidbody>().velocity.y < 0);
    }

    [Fact]
    public void WallStopsRunningIntoItButNotAwayFromIt()
    {
        Floor();
        var player = Level.Player(new Vector3(0, 1, 0));
        // The wall's left face sits at x 0.52, so running right from x 0 is stopped at once, while
        // running left still gives full speed.
        Level.Box("Wall", "Wall", new Vector3(1.02f, 1, 0), new Vector3(1, 4, 1));
        var rb = player.GetComponent<Rigidbody>();
        Run(3);

        Input.SetAxis("Horizontal", 1);
        Run(1);
        Assert.Equal(0, rb.velocity.x);
        Input.SetAxis("Horizontal", -1);
        Run(1);
        Assert.Equal(-5, rb.velocity.x);
    }

    [Fact]
    public void HookPullsThePlayerToTheCeilingTurnsItAndLetsGoOnJump()
    {
        Floor();
        CeilingInSight();
        var player = Level.Player(new Vector3(0, 1, 0));
        var line = new GameObject("HookLine").transform;
        line.SetParent(player.transform);
        // The renderer takes the line through a field set with Host.Set, and the line's z scale is
        // the drawn hook length.
        Host.Set(player.gameObject.AddComponent<PlayerHookRenderer>(), "hookLine", line);
        var rb = player.GetComponent<Rigidbody>();
        Run(2);

        Input.PressMouse(0);
        Run(1);
        Assert.True(line.gameObject.activeSelf);
        // The expected length is the distance from the player to the ceiling's underside at y 5.5
        // plus hookAttachDistance; from y 1 that distance is about 4.5.
        Assert.Equal(Vector3.Distance(player.transform.position, new Vector3(0, 5.5f, 0)) + player.hookAttachDistance, line.localScale.z, 1);
        Assert.Contains(player.hookSfx, player.GetComponent<AudioSource>().played);
        Run(60);
        Assert.True(rb.isKinematic);
        // After pulling, the player hangs between 0.7 and hookAttachDistance below the ceiling,
        // rotated 180° about z so it is upside down against it.
        Assert.InRange(5.5f - player.transform.position.y, 0.7f, player.hookAttachDistance);
        Assert.Equal(180, player.transform.rotation.eulerAngles.z, 1);

        // Jumping releases the hook: the body stops being kinematic at once, and within 30 frames
        // the line is hidden and the player has fallen below y 3.
        Input.PressKey(KeyCode.Space);
        Run(1);
        Assert.False(rb.isKinematic);
        Run(30);
        Assert.False(line.gameObject.activeSelf);
        Assert.True(player.transform.position.y < 3);
    }

    [Fact]
    public void HookMissesAnExcludedOrFarSurfaceAndLetsGoAfterItsMaxDuration()
    {
        Floor();
        CeilingInSight();
        var player = Level.Player(new Vector3(0, 1, 0));
        // Excluding the Untagged tag makes the ceiling, which is Untagged, unhookable, so the
        // player never turns kinematic.
        player.hookTargetsTagsToExclude = new[] { "Untagged" };
        Input.PressMouse(0);
        Run(10);
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);

        Host.Reset();
        // This camera aims left along y 1 toward a wall face at x -16. The hook travels out to
        // exactly hookMaxDistance without attaching, then retracts within 20 frames.
        AimCamera(new Vector3(-10, 1, -10));
        Floor();
        player = Level.Player(new Vector3(0, 1, 0));
        Level.Box("Wall", "Wall", new Vector3(-16.5f, 1, 0), new Vector3(1, 10, 1));
        Input.PressMouse(0);
        Run(10);
        Assert.True(player.HookFired);
        Assert.Equal(player.hookMaxDistance, Vector3.Distance(player.HookLineOrigin, player.HookLineDestination), 3);
        Run(20);
        Assert.False(player.HookFired);

        Host.Reset();
        Floor();
        CeilingInSight();
        player = Level.Player(new Vector3(0, 1, 0));
        Input.PressMouse(0);
        Run(40);
        Assert.True(player.GetComponent<Rigidbody>().isKinematic);
        // This is the attach time limit in frames; for example, a hookAttachMaxDuration of 2 gives
        // 100 steps of 0.02 s, after which the hook lets go on its own.
        Run((int)(player.hookAttachMaxDuration / 0.02f));
        Assert.False(player.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void DamageTakesLifePointsUntilDeathReloadsTheMenu()
    {
        bool menuLoaded = false;
        // Loading scene 0 only sets menuLoaded, so the test can see that death returned to the
        // menu.
        Host.Scenes[0] = () => menuLoaded = true;
        Floor();
        var player = Level.Player(new Vector3(0, 1, 0));
        // An invincibility of 0.1 s lasts five 0.02 s frames.
        player.invincibleDuration = 0.1f;
        new GameObject("GameManager").AddComponent<GameManager>();
        var text = new GameObject("LifePoints").AddComponent<Text>();
        text.gameObject.AddComponent<PlayerLifePointsUI>();
        Run(2);

        // The second hit in the same frame falls inside the invincibility window, so only one life
        // point is lost and the label shows 2. After five frames the window has ended and the next
        // hit counts.
        player.Damage();
        player.Damage();
        Run(1);
        Assert.Equal("2", text.text);
        Run(5);
        player.Damage();
        Run(6);
        Assert.Equal("1", text.text);

        Input.SetAxis("Horizontal", 1);
        Run(1);
        // The killing hit zeroes velocity immediately despite the held right input. One frame
        // later scene 0 loads, and the destroyed player compares equal to null.
        player.Damage();
        Assert.Equal(Vector3.zero, player.GetComponent<Rigidbody>().velocity);
        Run(1);
        Assert.True(menuLoaded);
        Assert.True(player == null);
    }

    [Fact]
    public void PlayerVariantChecksTheGroundRunsJumpsAndHooks()
    {
        Floor();
        CeilingInSight();
        // A bare box tagged Player and made 2 tall carries the second player component, with every
        // tuning field set by hand.
        var player = Level.Box("Player", "Player", new Vector3(0, 3, 0), Vector3.one);
        player.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        var rb = player.AddComponent<Rigidbody>();
        var variant = player.AddComponent<PlayerBehaviour1>();
        variant.runVelocityScale = 8;
        variant.jumpImpulseScale = 7;
        variant.hookForceScale = 10;
        variant.hookAttachDistance = 1;
        variant.hookAttachMaxDuration = 2;
        variant.hookMaxDistance = 15;
        variant.hookCooldownDuration = 0.5f;
        variant.rotationSpeed = 720;
        variant.forceDownScale = 10;
        Run(1);
        // CheckGround is called explicitly. At y 3 after one frame the player is airborne; after
        // 60 frames of falling it stands on the floor.
        variant.CheckGround();
        Assert.False(variant.Grounded);
        Run(60);
        variant.CheckGround();
        Assert.True(variant.Grounded);

        // Input has no effect until isActive is set. After that, running and jumping can start in
        // the same frame, with the same run speed of 5 as the main player.
        variant.isActive = true;
        Input.SetAxis("Horizontal", 1);
        Input.PressKey(KeyCode.Space);
        Run(1);
        Assert.Equal(5, rb.velocity.x);
        Assert.True(rb.velocity.y > 0);
        Input.SetAxis("Horizontal", 0);
        Run(10);
        float before = rb.velocity.y;
        Host.Step(0.01f);
        Host.Step(0.01f);
        Assert.Equal((9.81f + variant.forceDownScale) * 0.02f, before - rb.velocity.y, 3);
        Run(50);

        // The hook pulls this variant to within its hookAttachDistance of 1 below the ceiling, as
        // it does the main player.
        Input.PressMouse(0);
        Run(60);
        Assert.True(rb.isKinematic);
        Assert.InRange(5.5f - player.transform.position.y, 0.7f, variant.hookAttachDistance);
    }
}
