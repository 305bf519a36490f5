/*
 * A powered emitter that shows its laser for TimeToFire seconds, then hides it for RateOfFire
 * seconds. The first shot waits StartOffsetTime longer.
 */
using UnityEngine;



public class Laser : PowerScript
{
    public GameObject LaserObject;

    private float FireTimer;
    public float TimeToFire;
    private float Timer;
    public float RateOfFire;
    public float StartOffsetTime;
    public void Start()
    {
        Timer = RateOfFire + StartOffsetTime;
        FireTimer = TimeToFire;
        LaserObject.SetActive(false);
    }

    public void Update()
    {
        if (Power)
        {
            Fire();
        }
    }

    /// <summary>
    /// While unpowered this isn't called, so both timers freeze and the laser stays as it was. For
    /// example, with TimeToFire 1 and RateOfFire 2, the laser is on for 1 s and off for 2 s.
    /// </summary>
    public void Fire()
    {
        if (LaserObject.activeSelf)
        {
            FireTimer -= Time.deltaTime;
            if (FireTimer <= 0.0f)
            {
                Timer = RateOfFire;
                LaserObject.SetActive(false);
            }
        }

        if (!LaserObject.activeSelf)
        {
            Timer -= Time.deltaTime;
            if (Timer <= 0.0f)
            {
                FireTimer = TimeToFire;
                LaserObject.SetActive(true);
            }
        }
    }
}
