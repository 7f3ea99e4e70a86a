/*
 * Loads the named scene when asked, asynchronously with a progress bar if a bar object is
 * assigned, otherwise at once, after resetting the shared music filters.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuLoadScene : MonoBehaviour {

    [SerializeField]
    private string m_LevelName;

    private bool m_LoadingLevel = false;
    private AsyncOperation m_LevelLoadTask;

    [SerializeField]
    private GameObject m_LoadingBarObject;
    [SerializeField]
    private Image m_LoadingBarImage;
	
    // Update is called once per frame
    void Update () {

        // Only set once an async load starts, so progress is never read before the operation
        // exists.
        if (m_LoadingLevel)
        {
            m_LoadingBarImage.fillAmount = m_LevelLoadTask.progress;
        }
	}

    public void LoadLevel()
    {

        if(PublicVars.instance)
        {
            PublicVars.instance.Music.SetLowCut(0);
            PublicVars.instance.Music.SetHighCut(0);
        }

        if(m_LoadingBarObject)
        {
            // Guards against repeated clicks starting a second load.
            if(!m_LoadingLevel)
            {
                m_LevelLoadTask = SceneManager.LoadSceneAsync(m_LevelName);
                m_LoadingLevel = true;
                m_LoadingBarObject.SetActive(true);
            }
        }
        else
        {
            SceneManager.LoadScene(m_LevelName);
        }
    }
}
