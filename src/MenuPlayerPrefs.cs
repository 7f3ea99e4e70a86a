/*
 * Runs the settings menu from PlayerPrefs: Start fills in defaults for missing keys and shows
 * every stored value, then each public handler reads one setting, steps it to the next value,
 * writes it back, updates its label and plays a sound. Character changes also update the preview
 * sprite and the global selected character, and volume changes push a mixer value derived from a 0
 * to 10 step. The name and sprite dictionaries are filled only in Start, so handlers that use them
 * rely on Start having run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class MenuPlayerPrefs : MonoBehaviour {

    [SerializeField]
    private Text mShakeIntensityText;
    [SerializeField]
    private Text mDecalAmountText;

    [SerializeField]
    private SpriteRenderer mCharacterModelSprite;
    [SerializeField]
    private Sprite[] mCharacterSprites;
    /// <summary>
    /// Name to index; the index also selects the sprite and the reverse name, so the sprite array
    /// must be in the same order as these indices.
    /// </summary>
    private Dictionary<string, int> mCharacterIntDict = new Dictionary<string, int>();
    private Dictionary<int, string> mCharacterStringDict = new Dictionary<int, string>();
    private Dictionary<int, Sprite> mCharacterSpriteDict = new Dictionary<int, Sprite>();

    [SerializeField]
    private Text mArenaText;

    [SerializeField]
    private AudioMixer m_AudioMixer;
    [SerializeField]
    private float m_MaxMusicVolume;
    [SerializeField]
    private float m_MaxSFXVolume;
    [SerializeField]
    private Text m_MusicText;
    [SerializeField]
    private Text m_SFXText;
    /// <summary>
    /// Maps a volume step ratio from 0 to 1 onto a blend factor between -80 and the channel's
    /// maximum.
    /// </summary>
    [SerializeField]
    private AnimationCurve mVolumeResponseCurve;

    [SerializeField]
    private Text mNeonText;

    [SerializeField]
    private AudioClip m_DownSFX;
    [SerializeField]
    private AudioClip m_UpSFX;
    [SerializeField]
    private AudioClip m_CycleSFX;
    private AudioSource m_Audio;

    void Start()
    {
        InitValues();
        m_Audio = GetComponent<AudioSource>();
    }

	// Update is called once per frame
	void Update () {
		   
	}

    private void InitValues()
    {
        //set shake intensity
        if (!PlayerPrefs.HasKey("ShakeIntensity"))
        {
            PlayerPrefs.SetString("ShakeIntensity", "Full");
        }
        // Labels show the stored string as it is, so stored values double as display text.
        mShakeIntensityText.text = PlayerPrefs.GetString("ShakeIntensity");

        //set decal amount
        if (!PlayerPrefs.HasKey("DecalAmount"))
        {
            PlayerPrefs.SetString("DecalAmount", "Maximum Decals");
        }
        mDecalAmountText.text = PlayerPrefs.GetString("DecalAmount");

        //set character model sprite
        for(int i = 0; i < mCharacterSprites.Length; i++)
        {
            mCharacterSpriteDict.Add(i, mCharacterSprites[i]);
        }
        mCharacterIntDict.Add("Explodo", 0);
        mCharacterIntDict.Add("Manwell", 1);
        mCharacterIntDict.Add("Penny", 2);
        mCharacterIntDict.Add("Brutine", 3);
        // Builds the reverse map so CycleCharacter can turn a wrapped index back into a name.
        foreach (KeyValuePair<string, int> item in mCharacterIntDict)
        {
            mCharacterStringDict.Add(item.Value, item.Key);
        }
        if (!PlayerPrefs.HasKey("Character"))
        {
            PlayerPrefs.SetString("Character", "Explodo");
        }

        // Stored name to index to sprite; a stored name missing from the dictionary throws
        // KeyNotFoundException.
        mCharacterModelSprite.sprite = mCharacterSpriteDict[mCharacterIntDict[PlayerPrefs.GetString("Character")]];
        // Enum.Parse needs the stored name to match a member name exactly, case included, or it
        // throws.
        GlobalVars.instance.m_SelectedCharacter = (PlayerVariation.MainCharacters)System.Enum.Parse(typeof(PlayerVariation.MainCharacters), PlayerPrefs.GetString("Character"));

        //set default arena
        if (!PlayerPrefs.HasKey("Arena"))
        {
            // Arena default; CycleArena knows only Random and Empty.
            PlayerPrefs.SetString("Arena", "Random");
        }
        mArenaText.text = PlayerPrefs.GetString("Arena");

        //set music volume
        if (!PlayerPrefs.HasKey("MusicVolume"))
        {
            // Volumes are integer steps from 0 to 10, defaulting to full.
            PlayerPrefs.SetInt("MusicVolume", 10);
        }
        m_MusicText.text = VolumeIntToText(PlayerPrefs.GetInt("MusicVolume"));

        // Step 10 gives ratio 1.0; if the curve returns 1 there, the mixer gets m_MaxMusicVolume,
        // and a curve value of 0 gives -80.
        float ratio = mVolumeResponseCurve.Evaluate(PlayerPrefs.GetInt("MusicVolume") / 10.0f);
        m_AudioMixer.SetFloat("MusicVolume", Mathf.Lerp(-80, m_MaxMusicVolume, ratio));

        //set sfx volume
        if (!PlayerPrefs.HasKey("SFXVolume"))
        {
            PlayerPrefs.SetInt("SFXVolume", 10);
        }
        m_SFXText.text = VolumeIntToText(PlayerPrefs.GetInt("SFXVolume"));

        ratio = mVolumeResponseCurve.Evaluate(PlayerPrefs.GetInt("SFXVolume") / 10.0f);
        m_AudioMixer.SetFloat("SFXVolume", Mathf.Lerp(-80, m_MaxSFXVolume, ratio));

        //set neon
        if (!PlayerPrefs.HasKey("Neon"))
        {
            PlayerPrefs.SetString("Neon", "Nope");
        }
        mNeonText.text = PlayerPrefs.GetString("Neon");
    }

    public void CycleShakeIntensity()
    {
        string cycleShakeTo = PlayerPrefs.GetString("ShakeIntensity");

        //cycle backwards
        switch (cycleShakeTo)
        {
            // Order runs Full, Reduced, Minimal, Oatmeal!?, then back to Full; an unrecognised
            // value resets to Full.
            case "Minimal":
                cycleShakeTo = "Oatmeal!?";
                break;
            case "Reduced":
                cycleShakeTo = "Minimal";
                break;
            case "Full":
                cycleShakeTo = "Reduced";
                break;
            case "Oatmeal!?":
                cycleShakeTo = "Full";
                break;
            default:
                cycleShakeTo = "Full";
                break;
        }

        PlayerPrefs.SetString("ShakeIntensity", cycleShakeTo);
        mShakeIntensityText.text = cycleShakeTo;

        m_Audio.PlayOneShot(m_CycleSFX);
    }

    public void CycleDecalAmount()
    {
        string cycleDecalTo = PlayerPrefs.GetString("DecalAmount");

        //cycle backwards
        switch (cycleDecalTo)
        {
            // Order runs Maximum Decals, Arbitrary Middle Ground, Maximum Performance, then back;
            // unknown values reset to Maximum Decals.
            case "Maximum Performance":
                cycleDecalTo = "Maximum Decals";
                break;
            case "Maximum Decals":
                cycleDecalTo = "Arbitrary Middle Ground";
                break;
            case "Arbitrary Middle Ground":
                cycleDecalTo = "Maximum Performance";
                break;
            default:
                cycleDecalTo = "Maximum Decals";
                break;
        }

        PlayerPrefs.SetString("DecalAmount", cycleDecalTo);
        mDecalAmountText.text = cycleDecalTo;

        m_Audio.PlayOneShot(m_CycleSFX);
    }

    public void CycleCharacter(int dif)
    {
        string currentCharacter = PlayerPrefs.GetString("Character");
        // The stored name must be a dictionary key or this lookup throws.
        int currentCharIndex = mCharacterIntDict[currentCharacter];

        //cycle
        currentCharIndex = (currentCharIndex + dif + mCharacterSprites.Length) % mCharacterSprites.Length;
        // The index wraps by the sprite count: with 4 sprites, index 0 and dif -1 give (0 - 1 + 4)
        // % 4 = 3, and index 3 with dif 1 gives 0. Adding the count keeps the sum from going
        // negative when dif is -1.
        currentCharacter = mCharacterStringDict[currentCharIndex];

        PlayerPrefs.SetString("Character", currentCharacter);
        GlobalVars.instance.m_SelectedCharacter = (PlayerVariation.MainCharacters)System.Enum.Parse(typeof(PlayerVariation.MainCharacters), currentCharacter);
        mCharacterModelSprite.sprite = mCharacterSpriteDict[currentCharIndex];

        PlayUpDownSFX(dif);
    }

    public void CycleArena()
    {
        string cycleArenaTo = PlayerPrefs.GetString("Arena");

        //cycle backwards
        switch (cycleArenaTo)
        {
            // Two-way toggle: Random becomes Empty, and any other value, Empty included, becomes
            // Random.
            case "Random":
                cycleArenaTo = "Empty";
                break;
            default:
                cycleArenaTo = "Random";
                break;
        }

        PlayerPrefs.SetString("Arena", cycleArenaTo);
        mArenaText.text = PlayerPrefs.GetString("Arena");

        m_Audio.PlayOneShot(m_CycleSFX);
    }

    public void ChangeMusicVolume(int dif)
    {
        int currentMusicVolume = PlayerPrefs.GetInt("MusicVolume");
        currentMusicVolume += dif;
        // Steps stay within 0 to 10: at 10, dif 1 gives 11, clamped back to 10, and the up sound
        // still plays.
        currentMusicVolume = Mathf.Clamp(currentMusicVolume, 0, 10);
        PlayerPrefs.SetInt("MusicVolume", currentMusicVolume);
        m_MusicText.text = VolumeIntToText(currentMusicVolume);

        float ratio = mVolumeResponseCurve.Evaluate(currentMusicVolume / 10.0f);
        m_AudioMixer.SetFloat("MusicVolume", Mathf.Lerp(-80, m_MaxMusicVolume, ratio));

        PlayUpDownSFX(dif);
    }

    public void ChangeSFXVolume(int dif)
    {
        int currentSFXVolume = PlayerPrefs.GetInt("SFXVolume");
        currentSFXVolume += dif;
        currentSFXVolume = Mathf.Clamp(currentSFXVolume, 0, 10);
        // Same clamp and mixer mapping as music, using the SFX maximum.
        PlayerPrefs.SetInt("SFXVolume", currentSFXVolume);
        m_SFXText.text = VolumeIntToText(currentSFXVolume);

        float ratio = mVolumeResponseCurve.Evaluate(currentSFXVolume / 10.0f);
        m_AudioMixer.SetFloat("SFXVolume", Mathf.Lerp(-80, m_MaxSFXVolume, ratio));

        PlayUpDownSFX(dif);
    }

    public string VolumeIntToText(int vol)
    {
        // 10 shows Max, 0 shows Off, steps 1 to 9 show their digits.
        if(vol == 10)
        {
            return "Max";
        }
        else if(vol == 0)
        {
            return "Off";
        }
        else
            return vol.ToString();
    }

    void PlayUpDownSFX(int dif)
    {
        // Only a dif of exactly -1 picks the down sound; any other value, 0 included, picks the up
        // sound.
        AudioClip sfx = (dif == -1) ? m_DownSFX : m_UpSFX;
        m_Audio.PlayOneShot(sfx);
    }

    public void CycleNeon()
    {
        string cycleNeonTo = PlayerPrefs.GetString("Neon");

        //cycle backwards
        switch (cycleNeonTo)
        {
            // Nope becomes Please; anything else, Please included, becomes Nope.
            case "Nope":
                cycleNeonTo = "Please";
                break;
            default:
                cycleNeonTo = "Nope";
                break;
        }

        PlayerPrefs.SetString("Neon", cycleNeonTo);
        mNeonText.text = PlayerPrefs.GetString("Neon");

        m_Audio.PlayOneShot(m_CycleSFX);
    }
}
