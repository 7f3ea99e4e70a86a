/*
 * Plays a typed-out dialogue one line at a time, with an image and a sound clip per line, then
 * loads the next scene. StartLine prepares the current line. In the typing state Update adds one
 * letter per interval, or shows the full line when "Positive" is pressed. In the idling state the
 * button advances m_DialogueIndex and hides the previous image. The line, image and sound arrays
 * share that index, so each needs at least as many entries as there are lines.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CutScene : MonoBehaviour {

    private enum DialogueStates { typing, idling }
    private DialogueStates m_DialogueState;

    [SerializeField]
    string[] m_DialogueLines;
    [SerializeField]
    GameObject[] m_AccompanyingImages;
    private int m_DialogueIndex;
    [SerializeField]
    AudioClip[] m_SoundClips;
    private bool m_ShouldMakeSound;

    [SerializeField]
    float m_TypingInterval;
    [SerializeField]
    float m_TypingTimer;
    char[] m_CurrentLine;
    string m_CurrentLineTyped;
    int m_CurrentLineIndex;

    [SerializeField]
    UnityEngine.UI.Text m_DialogueText;

    [SerializeField]
    string m_NextScene;

    AudioSource m_Audio;

    // Use this for initialization
    void Start () {
        m_Audio = GetComponent<AudioSource>();

        StartLine();
	}

    // Update is called once per frame
    void Update () {
        switch (m_DialogueState)
        {
            case DialogueStates.typing:
                if (Input.GetButtonDown("Positive"))
                {
                    PrintFullLine();
                }
                else if (Time.time > m_TypingTimer + m_TypingInterval)
                {
                    PrintNextLetter();
                    // Stepping the timer by a fixed interval instead of setting it to Time.time
                    // keeps the pace even; after a slow frame, letters catch up one per frame.
                    m_TypingTimer += m_TypingInterval;
                }
                break;
            case DialogueStates.idling:
                if(Input.GetButtonDown("Positive"))
                {
                    m_DialogueIndex++;
                    if (m_DialogueIndex < m_DialogueLines.Length) {
                        // Hides the previous line's image before StartLine shows the new one.
                        m_AccompanyingImages[m_DialogueIndex - 1].SetActive(false);
                        StartLine();
                    }
                    else
                    {
                        EndDialogue();
                    }
                }
                break;
            default:
                break;
        }
	}

    void PrintNextLetter()
    {
        // Plays the line's clip at each space, once per word, with its pitch randomised between
        // 0.8 and 1.2.
        if(m_CurrentLine[m_CurrentLineIndex] == ' ')
        {
            m_Audio.pitch = Random.Range(0.8f, 1.2f);
            m_Audio.PlayOneShot(m_SoundClips[m_DialogueIndex]);
        }

        m_CurrentLineTyped = m_CurrentLineTyped + m_CurrentLine[m_CurrentLineIndex];
        m_CurrentLineIndex++;
        m_DialogueText.text = m_CurrentLineTyped;

        if (m_CurrentLineIndex >= m_CurrentLine.Length)
        {
            m_DialogueState = DialogueStates.idling;
        }
    }

    void PrintFullLine()
    {
        // Lines store breaks as the two characters backslash and n, and these are turned into real
        // newlines here as in StartLine.
        m_DialogueText.text = m_DialogueLines[m_DialogueIndex].Replace("\\n", "\n");
        m_DialogueState = DialogueStates.idling;
    }

    void StartLine()
    {
        m_AccompanyingImages[m_DialogueIndex].SetActive(true);
        m_Audio.PlayOneShot(m_SoundClips[m_DialogueIndex]);
        m_DialogueText.text = string.Empty;
        m_CurrentLineIndex = 0;
        m_CurrentLineTyped = string.Empty;
        m_CurrentLine = m_DialogueLines[m_DialogueIndex].Replace("\\n", "\n").ToCharArray();
        m_DialogueState = DialogueStates.typing;
        // Backdating the timer by one interval makes the first letter print on the next Update.
        m_TypingTimer = Time.time - m_TypingInterval;
    }

    void EndDialogue()
    {
        SceneManager.LoadScene(m_NextScene);
    }

}
