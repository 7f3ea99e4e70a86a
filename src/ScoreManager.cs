/*
 * Adds score with a multiplier that grows by m_MultiplierStep after every award and returns to 1
 * on ResetMultiplier. Each award also shows a popup and updates the score text. Level time runs
 * from Start, and EndLevel freezes it and stops all further scoring.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    [SerializeField] Text m_ScoreText;
    [SerializeField] GameObject m_ScorePopup;
    [SerializeField] float m_MultiplierStep;

    float m_Score;
    float m_Multiplier = 1f;
    float m_LevelStart;
    float m_LevelTime;
    bool m_LevelEnded;

    public float Score { get { return m_Score; } }
    public float LevelTime { get { return m_LevelEnded ? m_LevelTime : Time.time - m_LevelStart; } }
    public bool LevelEnded { get { return m_LevelEnded; } }

    void Start()
    {
        m_LevelStart = Time.time;
    }

    public void EndLevel()
    {
        if (!m_LevelEnded)
        {
            m_LevelTime = Time.time - m_LevelStart;
            m_LevelEnded = true;
        }
    }

    public void AddScore(float value, Vector3 position)
    {
        if (m_LevelEnded)
        {
            return;
        }
        // With m_MultiplierStep 0.1, two awards of 10 give 10 and then 11, and the multiplier is
        // left at 1.2.
        float points = value * m_Multiplier;
        m_Score += points;
        GameObject popup = Instantiate(m_ScorePopup, position, Quaternion.identity);
        popup.GetComponent<ScorePopup>().DisplayScore(points.ToString("0"), false);
        m_ScoreText.text = m_Score.ToString("0");
        m_Multiplier += m_MultiplierStep;
    }

    public void ResetMultiplier()
    {
        m_Multiplier = 1f;
    }
}
