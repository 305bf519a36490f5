/*
 * Stores itself as Instance, reloads scene 0 when the player's OnDeath fires, and shows the win
 * panel when Win is called.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public GameManager Instance { get; private set; }

    public GameObject winUI;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        PlayerBehaviour.Instance.OnDeath += () => UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    public void Win()
    {
        winUI.SetActive(true);
    }
}
