/*
 * Runs a post-game sequence on unscaled time, so it advances even when timeScale is zero. After a
 * delay it shows a background and spawns one item per killed-enemy sprite at random spots. It then
 * shows killer text and a double-size killer item, and finally flags PlayFabManager and hides the
 * background. StartDisplay begins the sequence, and the four booleans act as states with at most
 * one true.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemiesKilledDisplay : MonoBehaviour
{
    [SerializeField]
    private Transform m_KilledBoundsBottomLeft;
    [SerializeField]
    private Transform m_KilledBoundsTopRight;
    [SerializeField]
    private Transform m_KillerPos;
    [SerializeField]
    private GameObject m_DisplayItem;
    [SerializeField]
    private float m_KilledInterval;
    [SerializeField]
    private float m_KillerDelay;
    [SerializeField]
    private float m_LeaderboardDelay;
    [SerializeField]
    private float m_MaxDisplayTime;
    [SerializeField]
    private GameObject m_KilledBackground;
    [SerializeField]
    private GameObject m_KillerText;

    /// <summary>
    /// The unscaled time at which the current stage began or last acted. Each stage measures its
    /// wait from here.
    /// </summary>
    private float m_Timer;
    private List<Sprite> m_Sprites;

    private bool m_WaitingToDisplayKilled;
    private bool m_DisplayingKilled;
    private bool m_WaitingToDisplayKiller;
    private bool m_WaitingToDisplayLeaderboard;

    [SerializeField]
    private AudioClip m_EnemyKilledSFX;
    [SerializeField]
    private AudioClip m_EnemyKillerSFX;
    private AudioSource m_Audio;

    /// <summary>
    /// The next sprite in m_Sprites to show.
    /// </summary>
    private int m_Index;
    /// <summary>
    /// The number of items spawned on each interval tick, always at least 1 when the rounding below
    /// does not hit 0.
    /// </summary>
    private int m_ToDisplayPerFrame;

    // Use this for initialization
    void Start()
    {
        m_Audio = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_WaitingToDisplayKilled)
        {
            // The first wait also uses m_KillerDelay.
            if (Time.unscaledTime > m_Timer + m_KillerDelay)
            {
                m_WaitingToDisplayKilled = false;
                m_KilledBackground.SetActive(true);
                m_DisplayingKilled = true;
            }
        }
        else if (m_DisplayingKilled)
        {
            if (Time.unscaledTime > m_Timer + m_KilledInterval)
            {
                m_Timer = Time.unscaledTime;

                // Spawns a batch per tick. When the sprites run out, it switches to the killer
                // stage and ends the loop by setting i. With an empty list, this happens on the
                // first tick.
                for (int i = 0; i < m_ToDisplayPerFrame; i++)
                {
                    if (m_Index < m_Sprites.Count)
                    {
                        Vector3 pos = new Vector3(Random.Range(m_KilledBoundsBottomLeft.position.x, m_KilledBoundsTopRight.position.x), Random.Range(m_KilledBoundsBottomLeft.position.y, m_KilledBoundsTopRight.position.y));
                        var go = Instantiate(m_DisplayItem, Vector3.zero, Quaternion.identity);
                        go.transform.parent = m_KilledBackground.transform;
                        go.transform.position = pos;
                        go.GetComponent<EnemiesKilledDisplayItem>().Display(m_Sprites[m_Index]);
                        PlaySnippedSFX(m_EnemyKilledSFX);
                        m_Index++;
                    }
                    else
                    {
                        m_DisplayingKilled = false;
                        m_WaitingToDisplayKiller = true;
                        i = m_ToDisplayPerFrame;
                    }
                }
            }
        }
        else if (m_WaitingToDisplayKiller)
        {
            if (Time.unscaledTime > m_Timer + m_KillerDelay)
            {
                // Takes two ticks. The first reveals the text, and the next one, after another
                // delay, spawns the killer item. The sound plays on both ticks.
                if (m_KillerText.activeSelf)
                {
                    var go = Instantiate(m_DisplayItem, Vector3.zero, Quaternion.identity);
                    go.transform.parent = transform;
                    go.transform.position = m_KillerPos.position;
                    go.transform.localScale *= 2f;
                    go.GetComponent<EnemiesKilledDisplayItem>().Display(PublicVars.instance.m_KillerEnemySprite);
                    m_WaitingToDisplayKiller = false;
                    m_WaitingToDisplayLeaderboard = true;
                }
                else
                {
                    m_KillerText.SetActive(true);
                }

                PlaySnippedSFX(m_EnemyKillerSFX);
                m_Timer = Time.unscaledTime;
            }
        }
        else if (m_WaitingToDisplayLeaderboard)
        {
            if (Time.unscaledTime > m_Timer + m_LeaderboardDelay)
            {
                // Nothing in this component resets this flag.
                PlayFabManager.instance.m_PostGameKillersFinished = true;
                m_WaitingToDisplayLeaderboard = false;
                m_KilledBackground.SetActive(false);
            }
        }
    }

    public void StartDisplay()
    {
        m_Timer = Time.unscaledTime;
        m_Sprites = PublicVars.instance.m_KilledEnemySprites;

        // 60 * m_MaxDisplayTime is the threshold. For example, with a max of 5 the threshold is
        // 300: 900 sprites give 900 / 5 / 60 = 3 per tick, while 100 sprites give 1.
        m_ToDisplayPerFrame = m_Sprites.Count > 60 * m_MaxDisplayTime ? Mathf.RoundToInt(m_Sprites.Count / m_MaxDisplayTime / 60) : 1;

        // Integer division gives the number of ticks. If ticks times the interval exceed the max,
        // the interval shrinks. For example, 300 ticks at 0.05 is 15 > 5, so the interval becomes
        // 5 / 300. An empty list gives 0 and skips this step. The change persists on the
        // component.
        if ((m_Sprites.Count / m_ToDisplayPerFrame) * m_KilledInterval > m_MaxDisplayTime)
        {
            m_KilledInterval = m_MaxDisplayTime / (m_Sprites.Count / m_ToDisplayPerFrame);
        }

        m_WaitingToDisplayKilled = true;
    }

    private void PlaySnippedSFX(AudioClip clip)
    {
        // Random pitch varies repeated sounds. Play restarts the single clip, cutting off the
        // previous one.
        m_Audio.pitch = Random.Range(.95f, 1.05f);
        m_Audio.clip = clip;
        m_Audio.Play();
    }
}
