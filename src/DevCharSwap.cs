/*
 * Developer shortcut: number keys 1 to 4 store one of four main characters in GlobalVars. When
 * m_StartGame is set, the same key also loads the scene HedgeMaze0CS. Because of the else-if
 * chain, only the lowest pressed key is handled in a frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DevCharSwap : MonoBehaviour
{
    /// <summary>
    /// When false, the keys only change the selection and stay in the current scene.
    /// </summary>
    [SerializeField]
    bool m_StartGame;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            // The selection is stored before LoadScene, so the choice is set before the scene
            // switch.
            GlobalVars.instance.m_SelectedCharacter = PlayerVariation.MainCharacters.Explodo;
            if (m_StartGame)
            {
                SceneManager.LoadScene("HedgeMaze0CS");
            }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            GlobalVars.instance.m_SelectedCharacter = PlayerVariation.MainCharacters.Penny;
            if (m_StartGame)
            {
                SceneManager.LoadScene("HedgeMaze0CS");
            }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            GlobalVars.instance.m_SelectedCharacter = PlayerVariation.MainCharacters.Manwell;
            if (m_StartGame)
            {
                SceneManager.LoadScene("HedgeMaze0CS");
            }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            GlobalVars.instance.m_SelectedCharacter = PlayerVariation.MainCharacters.Brutine;
            if (m_StartGame)
            {
                SceneManager.LoadScene("HedgeMaze0CS");
            }
        }
    }
}
