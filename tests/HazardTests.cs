using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PowerTests
{
    public PowerTests() => Host.Reset();

    [Fact]
    public void LaserCyclesItsBeamWhilePowered()
    {
        var beam = new GameObject("Beam");
        var laser = new GameObject("Laser").AddComponent<Laser>();
        laser.LaserObject = beam;
        laser.Power = true;
        laser.RateOfFire = 1;
        laser.TimeToFire = 0.5f;

        Host.Step(0.25f);
        Assert.False(beam.activeSelf);
        for (int i = 0; i < 4; i++) Host.Step(0.25f);
        Assert.True(beam.activeSelf);
        for (int i = 0; i < 2; i++) Host.Step(0.25f);
        Assert.False(beam.activeSelf);
    }
}
