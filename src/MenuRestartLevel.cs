/*
 * Only restores Time.timeScale to 1 when clicked, so time runs normally.
 */
using UnityEngine;

public class MenuRestartLevel : MonoBehaviour {
    
	public void OnClick () {
        Time.timeScale = 1;
    }
}
