using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// The setter runs in Awake, so Instance is only valid from Start onward; it is an instance
    /// property, not static.
    /// </summary>
    public SoundManager Instance { get; private set; }
    public Transform mainTrack;
    public Transform alarmTrack;
    public Transform turretTrack;
    public Transform laserTrack;
    public Transform platformTrack;
    private void Awake() {
        Instance = this;
    }
    void Start()
    {
        mainTrack.gameObject.SetActive(true);
    }

    // Alarm call for turning on the alarm / adding music to it
    void StartAlarm()
    {
        // Every AudioSource under the track is unmuted, including inactive children, since
        // GetComponentsInChildren is called without a flag that excludes them.
        AudioSource[] music = alarmTrack.GetComponentsInChildren<AudioSource>();
        foreach (AudioSource single in music)
        {
            single.mute = false;
        }
    }
    //Called on starting turret minigame to change track, alarm call beforehand is optional
    public void StartTurret()
    {
        // The alarm layer is always unmuted along with the minigame track, so an earlier
        // StartAlarm call changes nothing.
        StartAlarm();
        AudioSource[] music = turretTrack.GetComponentsInChildren<AudioSource>();
        foreach (AudioSource single in music)
        {
            single.mute = false;
        }
    }
    //Called on starting laser minigame to change track, alarm call beforehand is optional
    public void StartLaser()
    {
        StartAlarm();
        AudioSource[] music = laserTrack.GetComponentsInChildren<AudioSource>();
        foreach (AudioSource single in music)
        {
            single.mute = false;
        }
    }
    /// <summary>
    /// Same pattern as StartTurret and StartLaser, for the platform track.
    /// </summary>
    public void StartPlatform()
    {
        StartAlarm();
        AudioSource[] music = platformTrack.GetComponentsInChildren<AudioSource>();
        foreach (AudioSource single in music)
        {
            single.mute = false;
        }
    }
}
