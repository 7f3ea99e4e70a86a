/*
 * Kills the player when an obstacle overlaps a box around it or when R is pressed, then reloads
 * the active scene two seconds later. m_Dead keeps the death from firing twice.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeathCheck : MonoBehaviour
{
    [SerializeField]
    private LayerMask m_Obstacles;
    [SerializeField]
    private Vector2 m_Bounds;
    [SerializeField]
    private AudioClip m_DeathSFX;

    bool m_Dead;
    float m_TimeDied;

    void Start()
    {
    }

    void LateUpdate()
    {
        if (!m_Dead)
        {
            // m_Bounds is the full size of an unrotated box centred on the transform.
            if (Physics2D.OverlapBox(transform.position, m_Bounds, 0, m_Obstacles) || Input.GetKeyDown(KeyCode.R))
            {
                m_Dead = true;
                m_TimeDied = Time.time;
                GetComponent<Gravity>().Die();
                GetComponent<AudioSource>().PlayOneShot(m_DeathSFX);
            }
        }

        // This check repeats every frame after death until the reload takes effect.
        if (m_Dead && Time.time > m_TimeDied + 2)
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }
}
