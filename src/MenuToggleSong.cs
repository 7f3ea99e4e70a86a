/*
 * Shows one song's on/off setting, stored in PlayerPrefs under the song's name as 1 or 0, and
 * flips it on click with a label colour change and a sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuToggleSong : MonoBehaviour {

    [SerializeField]
    private MusicDTO m_Song;
    private string m_SongName;
    [SerializeField]
    private Text m_ButtonText;
    [SerializeField]
    private Text m_LabelText;

    [SerializeField]
    private Color m_OnColor;
    [SerializeField]
    private Color m_OffColor;

    [SerializeField]
    private AudioClip m_OnSFX;
    [SerializeField]
    private AudioClip m_OffSFX;
    private AudioSource m_Audio;

	void Start () {
        m_Audio = GetComponent<AudioSource>();
        m_SongName = m_Song.SongName;
        // A missing key counts as on; MusicManager.SongOn reads the same key the same way.
        if (!PlayerPrefs.HasKey(m_SongName))
        {
            PlayerPrefs.SetInt(m_SongName, 1);
        }

        m_LabelText.text = m_Song.ArtistName + " - " + m_SongName;
        m_ButtonText.text = PlayerPrefs.GetInt(m_SongName) == 1 ? "On" : "Off";
        m_LabelText.color = PlayerPrefs.GetInt(m_SongName) == 1 ? m_OnColor : m_OffColor;
    }

    public void ToggleSong()
    {
        // Subtracting from 1 swaps 1 and 0; songs that share a name share one setting.
        int newSetting = 1 - PlayerPrefs.GetInt(m_SongName);
        PlayerPrefs.SetInt(m_SongName, newSetting);
        m_ButtonText.text = (newSetting == 1) ? "On" : "Off";
        m_LabelText.color = (newSetting == 1) ? m_OnColor : m_OffColor;

        AudioClip sfx = (newSetting == 1) ? m_OnSFX : m_OffSFX;
        m_Audio.PlayOneShot(sfx);
    }
}
