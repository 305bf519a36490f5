/*
 * Each frame while the inherited Power flag is on, the turret checks whether the player is within
 * maxRange and visible by raycast. If so, it aims Top at the player and fires Bullet from
 * SpawnPoint, rate-limited by Timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class Turret : PowerScript
{
    public float Range;
    public LayerMask mask;
    public GameObject Base;
    public GameObject Top;
    public Transform Player;
    public float maxRange;
    RaycastHit hit;
    public GameObject SpawnPoint;
    public GameObject Bullet;
    public float RateOfFire;
    private float Timer;
    void Start()
    {
        Player = FindObjectOfType<PlayerBehaviour>().transform;
        Timer = RateOfFire;
    }
    public void Update()
    {
        if(Power)
        {
            LookFor();
        }
    }
    public void LookFor()
    {
        if(Vector3.Distance(transform.position,Player.position) < maxRange)
        {
            if(Physics.Raycast(transform.position,Player.position - transform.position,out hit , maxRange, mask))
            {
                // Only fires when the nearest masked collider is the player's own transform, so
                // cover blocks the shot.
                if(hit.transform == Player)
                {
                    Top.transform.LookAt(Player,Vector3.right);
                    Shoot();
                }
            }
        }
    }
    public void Shoot()
    {
        if(Timer <= 0)
        {
            Instantiate(Bullet,SpawnPoint.transform.position,SpawnPoint.transform.rotation);
            Timer = RateOfFire;
        }
        // Counts down only while the player is seen, so with RateOfFire 0.5 the first shot needs
        // about 0.5 seconds of sight.
        Timer -= Time.deltaTime;
    }
}
