using UnityEngine;
using UnityEngine.SceneManagement;

// Kept over scene loads: loads the game's levels and the stat scene, and keeps the finished level's stats.
public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    [SerializeField] string[] m_Levels;
    [SerializeField] string m_StatScene;

    float m_LevelScore;
    float m_LevelTime;
    bool m_LevelCompleted;

    bool m_LoadingStatScene;
    float m_StatSceneTime;

    public float LevelScore { get { return m_LevelScore; } }
    public float LevelTime { get { return m_LevelTime; } }
    public bool LevelCompleted { get { return m_LevelCompleted; } }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (m_LoadingStatScene && Time.unscaledTime > m_StatSceneTime)
        {
            m_LoadingStatScene = false;
            SceneManager.LoadScene(m_StatScene);
        }
    }

    public void LoadLevel(int level)
    {
        SceneManager.LoadScene(m_Levels[level]);
    }

    public void SendLevelStats(float score, float levelTime, bool completed)
    {
        m_LevelScore = score;
        m_LevelTime = levelTime;
        m_LevelCompleted = completed;
    }

    public void LoadStatScene(float delay, bool completed)
    {
        m_LoadingStatScene = true;
        m_StatSceneTime = Time.unscaledTime + delay;
    }
}
