/*
 * Opens the serialized address through the platform when OpenLink is called.
 */
using UnityEngine;

public class MenuOpenLink : MonoBehaviour {

    [SerializeField]
    private string m_URL;

    public void OpenLink()
    {
        Application.OpenURL(m_URL);
    }
}
