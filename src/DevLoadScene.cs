/*
 * Loads the scene named in the inspector when the Positive input button is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DevLoadScene : MonoBehaviour
{
    [SerializeField]
    private string m_LevelName;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Positive"))
        {
            SceneManager.LoadScene(m_LevelName);
        }
    }
}
