/*
 * Deactivates one list of objects and activates another on click.
 */
using UnityEngine;

public class MenuSetOnOff : MonoBehaviour {

    [SerializeField]
    private GameObject[] toTurnOff;
    [SerializeField]
    private GameObject[] toTurnOn;

    public void OnClick()
    {
        // Turning off runs first, so an object listed in both arrays ends up active.
        foreach(GameObject g in toTurnOff)
        {
            g.SetActive(false);
        }

        foreach(GameObject g in toTurnOn)
        {
            g.SetActive(true);
        }
    }
}
