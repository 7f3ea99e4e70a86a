/*
 * Lets each listed particle system play for m_Delay seconds after Start and then pauses all of
 * them; once the delay has passed, Update calls Pause every frame.
 */
using UnityEngine;

public class PauseParticles : MonoBehaviour
{
    [SerializeField] ParticleSystem[] m_Particles;
    [SerializeField] float m_Delay;
    float m_SpawnTime;

    bool m_Playing;

    void Start()
    {
        m_SpawnTime = Time.time;
        m_Playing = true;
    }

    void Update()
    {
        if(m_Playing && Time.time > m_SpawnTime + m_Delay)
        {
            foreach(var particle in m_Particles)
            {
                particle.Pause();
            }
        }
    }
}
