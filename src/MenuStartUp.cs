/*
 * Restores Time.timeScale to 1 when the scene starts.
 */
using UnityEngine;

public class MenuStartUp : MonoBehaviour {

	void Start () {
        Time.timeScale = 1;
	}
}
