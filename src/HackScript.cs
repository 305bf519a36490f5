/*
 * Runs hacking from the player's object. Start spawns the first minigame at once. After that, a
 * forward raycast looks for a Hack-tagged object, and a press of the hack key spawns the next
 * minigame if that object's HackedScript is not yet activated. The player is paused while a
 * minigame runs. When the minigame finishes, it powers the targeted HackedScript, destroys itself,
 * hides the UI and resumes the player. While currentHackedScript is set, new hacks are refused.
 */
using UnityEngine;

public class HackScript : MonoBehaviour
{
    public GameObject[] Minigame;
    public GameObject hackSpawner;
    public GameObject HackUI;
    public GameObject ButtonPrompt;
    public KeyCode Hack;

    public GameObject EndTerminal;

    /// <summary>
    /// Index of the next Minigame prefab. It stops at the last entry, so later hacks reuse the
    /// final minigame.
    /// </summary>
    int hackNumber = 0;
    HackedScript currentHackedScript;

    void Start()
    {
        EndTerminal?.SetActive(false);
        ButtonPrompt.gameObject.SetActive(true);
        SpawnHack();
    }

    void Update()
    {
        RaycastLaunch();
    }


    void RaycastLaunch()
    {
        RaycastHit hit;

        // The ray goes along world forward, not along this object's facing, and reaches 10 units.
        bool raycast = Physics.Raycast(transform.position, Vector3.forward, out hit, 10f);

        if (raycast && hit.transform.tag == "Hack")
        {
            ButtonPrompt.gameObject.SetActive(true);

            if (Input.GetKeyDown(Hack) && hit.transform.tag == "Hack" && currentHackedScript == null)
            {
                var hackedScript = hit.rigidbody.GetComponent<HackedScript>();

                if (hackedScript.activated == false)
                {
                    currentHackedScript = hackedScript;
                    SpawnHack();
                }
                else
                {
                    ButtonPrompt.gameObject.SetActive(true);
                }
            }
        }
    }

    void SpawnHack()
    {
        var miniGame = Instantiate(Minigame[hackNumber], hackSpawner.transform.position, transform.rotation).GetComponent<MinigameController>();
        GetComponent<PlayerBehaviour>().Pause();

        miniGame.OnFinish.AddListener(() =>
        {
            currentHackedScript?.Power();
            Destroy(miniGame.gameObject);
            HackUI.SetActive(false);
            GetComponent<PlayerBehaviour>().Resume();
            currentHackedScript = null;

            ButtonPrompt.gameObject.SetActive(false);
        });

        HackUI.SetActive(true);

        // Reaching the last prefab turns on EndTerminal. With 3 prefabs, spawns use indices 0, 1
        // and 2, and the third spawn enables it.
        if (hackNumber < Minigame.Length - 1)
        {
            hackNumber++;
        }
        else
        {
            EndTerminal?.SetActive(true);
        }
    }

}
