using UnityEngine;
using UnityEngine.UI;

// Counts the coins of the current map and the ones collected.
public class SeaManager : MonoBehaviour
{
    public static SeaManager instance;

    [SerializeField] Text m_CoinText;

    int m_Coins;
    int m_Collected;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // A map's props are placed afresh: its coins count from none.
    public void ResetCoins()
    {
        m_Coins = 0;
        m_Collected = 0;
    }

    public void Initialize()
    {
        ShowCoins();
    }

    public void AddCoin()
    {
        m_Coins++;
        ShowCoins();
    }

    public void CollectCoin()
    {
        m_Collected++;
        ShowCoins();
    }

    void ShowCoins()
    {
        m_CoinText.text = m_Collected + " / " + m_Coins;
    }
}
