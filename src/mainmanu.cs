/*
 * Menu button handlers that load scene 0 or scene 1 by build index.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class mainmanu : MonoBehaviour
{
    public void Menu()
    {
        SceneManager.LoadScene(0);
    }

    public void Game()
    {
        SceneManager.LoadScene(1);
    }

}
