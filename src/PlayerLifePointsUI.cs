/*
 * Shows the player's life points in this object's Text component, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerLifePointsUI :  MonoBehaviour
{
    private Text text;
    private void Awake()
    {
        text = GetComponent<Text>();
    }

    void Update()
    {
        text.text = PlayerBehaviour.Instance.lifePoints.ToString();
    }
}
