using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class MusicManager : MonoBehaviour {
    //stuff for music playing code
    [SerializeField]
    private AudioMixer m_Music;
    [SerializeField]
    private Vector2 m_LowCutValues;
    [SerializeField]
    private Vector2 m_HighCutValues;

    //song list
    [SerializeField]
    private MusicDTO m_SongOverride;
    [SerializeField]
    private MusicDTO[] m_Songs;
    private MusicDTO m_ChosenSong;
    [SerializeField]
    private AudioSource[] m_Audios;

    //an additional audio source used for switching tracks
    [SerializeField]
    private AudioSource[] m_MusicPlayers;
    [SerializeField]
    private GameObject m_SecondaryAudioSource;

    //stuff for song information display
    [SerializeField]
    private Text m_ArtistName;
    [SerializeField]
    private Text m_SongName;

    //stuff for music playing code
    private double m_IntroLength;
    private double m_LoopLength;
    private bool m_MainLoop;
    private double nextEventTime;
    private int flip;

    void Start()
    {
        m_MusicPlayers = new AudioSource[2];
        m_MusicPlayers[0] = GetComponent<AudioSource>();
        m_MusicPlayers[1] = m_SecondaryAudioSource.GetComponent<AudioSource>();

        //song and info
        m_ChosenSong = m_SongOverride ? m_SongOverride : ChoseSong();
        //every song is turned off: no music
        if (!m_ChosenSong)
        {
            enabled = false;
            return;
        }
        m_IntroLength = m_ChosenSong.MusicIntro.length;
        m_LoopLength = m_ChosenSong.MusicLoop.length;
        m_ArtistName.text = m_ChosenSong.ArtistName;
        m_SongName.text = m_ChosenSong.SongName;

        nextEventTime = AudioSettings.dspTime;
    }

    void Update()
    {
        double time = AudioSettings.dspTime;

        if (time + 1 > nextEventTime)
        {
            m_MusicPlayers[flip].clip = m_MainLoop ? m_ChosenSong.MusicLoop : m_ChosenSong.MusicIntro;
            m_MusicPlayers[flip].PlayScheduled(nextEventTime);
            Debug.Log("Scheduled source " + flip + " to start at time " + nextEventTime);

            //increment time for next switch
            nextEventTime += m_MainLoop ? m_LoopLength : m_IntroLength;

            flip = 1 - flip;

            m_MainLoop = true;
        }
    }

    MusicDTO ChoseSong()
    {
        if (!System.Array.Exists(m_Songs, SongOn))
        {
            return null;
        }

        //choose random index
        MusicDTO song = m_Songs[Random.Range(0, m_Songs.Length)];

        //return the song index if it's on by default, or it's not been seen yet, or it's on
        if (SongOn(song))
        {
            return song;
        }
        //if we get here, the song that was chosen is turned off. so do it again!
        else
        {
            return ChoseSong();
        }
    }

    static bool SongOn(MusicDTO song)
    {
        return (!PlayerPrefs.HasKey(song.SongName)) || PlayerPrefs.GetInt(song.SongName) == 1;
    }

    //for when the player is about to die
    //(from a physics perspective, this function lerps from highest low-cut to lowest low-cut. because lower values = higher cut)
    public void SetLowCut(float amount)
    {
        m_Music.SetFloat("LowCutFreq", Mathf.Lerp(m_LowCutValues.x, m_LowCutValues.y, amount));
    }

    //for when the difficulty management code is over-pitch-shifting the music
    //(from a physics perspective, this function lerps from lowest high-cut to highest high-cut. because lower values = lower cut)
    public void SetHighCut(float amount)
    {
        m_Music.SetFloat("HighCutFreq", Mathf.Lerp(m_HighCutValues.x, m_HighCutValues.y, amount));
    }

    //literal music pitch
    public void SetAudioPitch(float pitch)
    {
        foreach (AudioSource audio in m_Audios)
        {
            audio.pitch = pitch;
            if(pitch == 0)
                audio.volume = 0;
        }
    }
}
