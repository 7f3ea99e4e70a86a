/*
 * Plays a hover sound unless the last one played within the minimum interval.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MenuHoverSound : MonoBehaviour {

    [SerializeField]
    private AudioClip m_HoverSFX;

    [SerializeField]
    private float m_HoverSoundMinimumInterval;

    private float m_HoverLastPlayed;

    private AudioSource m_Audio;

    void Start () {
        m_Audio = GetComponent<AudioSource>();
    }

    public void PlayHoverSound()
    {
        // The last-played time starts at 0, so with a 0.2 interval nothing plays before 0.2
        // seconds of game time.
        if(Time.time > m_HoverLastPlayed + m_HoverSoundMinimumInterval)
        {
            m_Audio.PlayOneShot(m_HoverSFX);
            m_HoverLastPlayed = Time.time;
        }
    }
}
