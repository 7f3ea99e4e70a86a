/*
 * StartShake records the rest position only when no shake is running. Calling it again mid-shake
 * therefore restarts the timer without drifting the origin. Each Update then sets the local
 * position to a random offset within a circle of radius m_ShakeStrength in x and y, until
 * m_ShakeTime unscaled seconds pass and it snaps back.
 */
using UnityEngine;

// Shakes a UI element about its place, on unscaled time so it runs while time slows.
public class GUIShake : MonoBehaviour
{
    [SerializeField] float m_ShakeTime;
    [SerializeField] float m_ShakeStrength;

    Vector3 m_Origin;
    float m_ShakeStart;
    bool m_Shaking;

    public void StartShake()
    {
        if (!m_Shaking)
        {
            m_Origin = transform.localPosition;
        }
        m_Shaking = true;
        m_ShakeStart = Time.unscaledTime;
    }

    void Update()
    {
        if (m_Shaking)
        {
            if (Time.unscaledTime > m_ShakeStart + m_ShakeTime)
            {
                m_Shaking = false;
                transform.localPosition = m_Origin;
            }
            else
            {
                transform.localPosition = m_Origin + (Vector3)(Random.insideUnitCircle * m_ShakeStrength);
            }
        }
    }
}
