/*
 * Moves an enemy back and forth between two points captured at start, taking m_FullPeriod seconds
 * per round trip. The sprite is flipped on the outward half and unflipped on the return half.
 */
using UnityEngine;

public class BasicEnemyPingPong : MonoBehaviour
{
    [SerializeField]
    private Transform m_LeftPoint;
    [SerializeField]
    private Transform m_RightPoint;

    Vector3 m_LeftVector;
    Vector3 m_RightVector;

    [SerializeField]
    private float m_FullPeriod; //In seconds
    float m_HalfPeriod;

    float m_PingPongTime;

    float m_Ratio;

    SpriteRenderer sr;

    // Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();

        m_LeftVector = m_LeftPoint.position;
        // The positions are copied once, so moving the point transforms later does not change the
        // path.
        m_RightVector = m_RightPoint.position;

        m_HalfPeriod = m_FullPeriod / 2;
    }

    // Update is called once per frame
    void Update()
    {
        m_PingPongTime = Time.time % m_FullPeriod;

        if (m_PingPongTime > m_HalfPeriod)
        {
            // Folds the second half into a return trip. For example, with a 4 s period, time 3
            // becomes 2 - 1 = 1, giving a ratio of 0.5 that falls back toward the left point.
            m_PingPongTime = m_HalfPeriod - (m_PingPongTime - m_HalfPeriod);
            sr.flipX = false;
        }
        else
        {
            sr.flipX = true;
        }

        m_Ratio = m_PingPongTime / m_HalfPeriod;

        transform.position = Vector3.Lerp(m_LeftVector, m_RightVector, m_Ratio);
    }
}
