using UnityEngine;
using UnityEngine.SceneManagement;

// Kept over scene loads: loads the stat scene.
public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    [SerializeField] string m_StatScene;

    bool m_LoadingStatScene;
    float m_StatSceneTime;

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

    // The stats are for the stat scene, which is not among these scripts.
    public void SendLevelStats(float score, float levelTime, bool completed)
    {
    }

    public void LoadStatScene(float delay, bool completed)
    {
        m_LoadingStatScene = true;
        m_StatSceneTime = Time.unscaledTime + delay;
    }
}
