/*
 * Shows a random sprite from m_Sprites, optionally after a delay. Start picks the sprite and
 * either shows it at once when m_TurnOnDelay is zero, or hides the renderer and records the time;
 * Update turns it on once the delay has passed.
 */
using UnityEngine;

public class PickRandomSprite : MonoBehaviour
{
    [SerializeField] Sprite[] m_Sprites;

    SpriteRenderer m_SR;

    [SerializeField] float m_TurnOnDelay;
    float m_SpawnTime;
    bool m_On;

    void Start()
    {
        m_SR = GetComponent<SpriteRenderer>();
        // The int overload of Random.Range excludes its maximum, so any index from 0 to Length - 1
        // can be picked.
        m_SR.sprite = m_Sprites[Random.Range(0, m_Sprites.Length)];

        if(m_TurnOnDelay == 0)
        {
            m_On = true;
            m_SR.enabled = true;
        }
        else
        {
            m_SpawnTime = Time.time;
            m_SR.enabled = false;
        }
    }

    void Update()
    {
        if (!m_On && Time.time > m_SpawnTime + m_TurnOnDelay)
        {
            m_On = true;
            m_SR.enabled = true;
        }
    }
}
