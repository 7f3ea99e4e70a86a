/*
 * Exits the application when the quit button handler runs.
 */
using UnityEngine;

public class MenuQuit : MonoBehaviour {

	public void OnQuitClicked () {
        Application.Quit();
	}
}
