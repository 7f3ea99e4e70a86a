using UnityEngine;
using UnityEngine.UI;

public class ScorePopup : MonoBehaviour
{
    [SerializeField] Text m_Text;
    [SerializeField] float m_DisplayTime;

    float m_DisplayStart;
    bool m_Keep;

    //a kept popup hides when its time is up, a spawned one destroys itself
    public void DisplayScore(string text, bool keep)
    {
        m_Text.text = text;
        m_Keep = keep;
        m_DisplayStart = Time.time;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (Time.time > m_DisplayStart + m_DisplayTime)
        {
            if (m_Keep)
            {
                gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
