/*
 * Checks the turret, bullet and laser behaviours in small scenes built by hand from a floor,
 * Level.Player and Level.Box. Time advances in frames through Run or in quarter-second Host.Step
 * calls. The tests count bullets by their Bullet tag, read the player's lifePoints and watch the
 * beam's activeSelf. The blocked-fire test calls Host.Reset between its three cases, so each case
 * gets a fresh scene.
 */
using UnityEngine;
using Xunit;
using static Play;

public class HazardTests
{
    public HazardTests() => Host.Reset();

    /// <summary>A powered turret at (0, 3) with the player on the floor at (5, 1).</summary>
    static Turret TurretAndPlayer()
    {
        Floor();
        Level.Player(new Vector3(5, 1, 0));
        // The player at (5, 1) is about 5.39 from the turret at (0, 3), because the square root of
        // 25 + 4 is about 5.39. That is inside maxRange 10, and the out-of-range case lowers
        // maxRange to 4 to put the player beyond it.
        var turret = Level.Box("Turret", "Untagged", new Vector3(0, 3, 0), Vector3.one).AddComponent<Turret>();
        turret.Top = new GameObject("Top");
        turret.Top.transform.position = turret.transform.position;
        turret.SpawnPoint = new GameObject("SpawnPoint");
        turret.SpawnPoint.transform.position = new Vector3(0, 10, 0);
        turret.Bullet = new GameObject("Bullet") { tag = "Bullet" };
        Host.Prefab(turret.Bullet);
        // Default is layer 0, so the mask is 1 << 0 = 1 and the sight ray tests only Default-layer
        // colliders.
        turret.mask = LayerMask.GetMask("Default");
        turret.maxRange = 10;
        turret.RateOfFire = 0.5f;
        turret.Power = true;
        return turret;
    }

    static int Bullets() => GameObject.FindGameObjectsWithTag("Bullet").Length;

    [Fact]
    public void TurretTurnsToASeenPlayerAndFiresAtItsRate()
    {
        var turret = TurretAndPlayer();
        // The counts fix the timing: no bullet in the first 20 frames, the first bullet by frame
        // 30 and the second by frame 55.
        Run(20);
        Assert.Equal(0, Bullets());
        Run(10);
        Assert.Equal(1, Bullets());
        Run(25);
        Assert.Equal(2, Bullets());
        var toPlayer = (PlayerBehaviour.Instance.transform.position - turret.Top.transform.position).normalized;
        // Top's forward must point at the player: its dot product with the direction to the player
        // equals 1 to three decimals.
        Assert.Equal(1, Vector3.Dot(turret.Top.transform.forward, toPlayer), 3);
    }

    [Fact]
    public void TurretHoldsFireWhenUnpoweredOutOfRangeOrBlocked()
    {
        TurretAndPlayer().Power = false;
        Run(60);
        Assert.Equal(0, Bullets());

        Host.Reset();
        TurretAndPlayer().maxRange = 4;
        Run(60);
        Assert.Equal(0, Bullets());

        Host.Reset();
        TurretAndPlayer();
        // The wall at x 2.5 spans y 1 to 3 and x 2.25 to 2.75. The line from the turret at (0, 3)
        // to the player at (5, 1) passes y 2 at x 2.5, so the wall blocks the sight line.
        Level.Box("Wall", "Wall", new Vector3(2.5f, 2, 0), new Vector3(0.5f, 2, 1));
        Run(60);
        Assert.Equal(0, Bullets());
    }

    static Bullet Bullet(Vector3 position, float angle)
    {
        var bullet = Level.Box("Bullet", "Untagged", position, new Vector3(0.2f, 0.2f, 0.2f)).AddComponent<Bullet>();
        // Physics.Step skips kinematic bodies, so gravity does not move the bullet and only its
        // Speed does. The rigidbody still lets Physics.Step send enter messages for the bullet's
        // pairs.
        bullet.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        bullet.transform.rotation = Quaternion.Euler(0, 0, angle);
        bullet.Speed = 10;
        return bullet;
    }

    [Fact]
    public void BulletFliesAlongItsUpDamagesThePlayerAndGoesOnAnyHit()
    {
        Floor();
        var player = Level.Player(new Vector3(0, 1, 0));
        Level.Box("Wall", "Wall", new Vector3(-5, 5, 0), new Vector3(1, 2, 1));
        var atPlayer = Bullet(new Vector3(0, 4, 0), 180);
        var atWall = Bullet(new Vector3(-2, 5, 0), 90);
        Run(1);
        // Rotated 180 degrees about z, the bullet's up is -y, so one frame at Speed 10 moving it
        // 0.2 fixes a frame at 0.02 seconds. At 90 degrees, up is -x, which gives -2.2.
        Assert.Equal(new Vector3(0, 3.8f, 0), atPlayer.transform.position);
        Assert.Equal(new Vector3(-2.2f, 5, 0), atWall.transform.position);
        Run(30);
        Assert.Equal(2, player.lifePoints);
        // The Object == operator counts a destroyed bullet as null, so these checks pass once each
        // bullet has been destroyed.
        Assert.True(atPlayer == null);
        Assert.True(atWall == null);
    }

    [Fact]
    public void LaserCyclesItsBeamWhilePoweredAndTheBeamDamagesThePlayer()
    {
        Floor();
        var player = Level.Player(new Vector3(0, 1, 0));
        var beam = Level.Box("Beam", "Untagged", new Vector3(0, 2, 0), new Vector3(0.2f, 4, 1));
        // As a trigger, the beam sends OnTriggerEnter when it overlaps the player and never pushes
        // the player out.
        beam.GetComponent<BoxCollider>().isTrigger = true;
        beam.AddComponent<LaserDamager>();
        var laser = new GameObject("Laser").AddComponent<Laser>();
        laser.LaserObject = beam;
        laser.Power = true;
        laser.RateOfFire = 1;
        laser.TimeToFire = 0.5f;

        // Quarter-second steps with RateOfFire 1 and TimeToFire 0.5: the beam is off at 0.25 s, on
        // by 1.25 s and off again by 1.75 s, and the player under it ends with lifePoints 2.
        Host.Step(0.25f);
        Assert.False(beam.activeSelf);
        for (int i = 0; i < 4; i++) Host.Step(0.25f);
        Assert.True(beam.activeSelf);
        for (int i = 0; i < 2; i++) Host.Step(0.25f);
        Assert.False(beam.activeSelf);
        Assert.Equal(2, player.lifePoints);
    }

    [Fact]
    public void LaserWaitsStartOffsetTimeLongerOnlyTheFirstTimeAndFreezesUnpowered()
    {
        var beam = new GameObject("Beam");
        var laser = new GameObject("Laser").AddComponent<Laser>();
        laser.LaserObject = beam;
        laser.Power = true;
        laser.RateOfFire = 1;
        laser.TimeToFire = 1;
        laser.StartOffsetTime = 1;

        // With StartOffsetTime 1, the first switch on comes at 2 s (the eighth step), not 1 s.
        // Later switches come every 1 s (four steps), and once unpowered the beam stays on for all
        // eight further steps.
        for (int i = 0; i < 7; i++) Host.Step(0.25f);
        Assert.False(beam.activeSelf);
        Host.Step(0.25f);
        Assert.True(beam.activeSelf);
        for (int i = 0; i < 4; i++) Host.Step(0.25f);
        Assert.False(beam.activeSelf);
        for (int i = 0; i < 4; i++) Host.Step(0.25f);
        Assert.True(beam.activeSelf);
        laser.Power = false;
        for (int i = 0; i < 8; i++) Host.Step(0.25f);
        Assert.True(beam.activeSelf);
    }
}
