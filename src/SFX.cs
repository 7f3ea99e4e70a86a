/*
 * Plays one-shot sound effects through the AudioSource on this object, kept as one shared instance
 * reached through the static field. Awake claims that field or removes a duplicate, and Start
 * caches the AudioSource, so play calls made before Start find no source. Callers either pass a
 * clip directly or name an event type, which picks a random clip from that event's array.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SFX : MonoBehaviour
{
    // Instance
    public static SFX instance;
    /// <summary>
    /// Each value maps to exactly one clip array in PlayEffect.
    /// </summary>
    public enum SFXTypes{LightGun, MediumGun, HeavyGun, PlayerBulletBurst, SmallEnemyDeath, Teleport, BloodDrip, BloodSplat};

    [SerializeField] AudioClip[] m_LightGunClips;
    [SerializeField] AudioClip[] m_MediumGunClips;
    [SerializeField] AudioClip[] m_HeavyGunClips;
    [SerializeField] AudioClip[] m_PlayerBulletBursts;
    [SerializeField] AudioClip[] m_SmallEnemyDeaths;
    [SerializeField] AudioClip[] m_Teleports;
    [SerializeField] AudioClip[] m_BloodDrips;
    [SerializeField] AudioClip[] m_BloodSplats;
    
    /// <summary>
    /// Cached in Start; RequireComponent makes the AudioSource present.
    /// </summary>
    AudioSource aud;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        // The first instance fails this test and stays; any later copy destroys its whole game
        // object.
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }
    void Start()
    {
        aud = GetComponent<AudioSource>();    
    }

    public void PlayFX(AudioClip clip)
    {
        aud.PlayOneShot(clip);
    }

    public void PlayFX(AudioClip clip, float volume)
    {
        // Volume scales only this one-shot, not the source's own volume.
        aud.PlayOneShot(clip, volume);
    }
    public void PlayEffect(SFXTypes sfxType)
    {
        switch (sfxType)
        {
            case SFXTypes.LightGun:
                // Integer Random.Range excludes its maximum, so with 3 clips the index is 0, 1 or
                // 2.
                aud.PlayOneShot(m_LightGunClips[Random.Range(0, m_LightGunClips.Length)]);
                break;
            case SFXTypes.MediumGun:
                aud.PlayOneShot(m_MediumGunClips[Random.Range(0, m_MediumGunClips.Length)]);
                break;
            case SFXTypes.HeavyGun:
                aud.PlayOneShot(m_HeavyGunClips[Random.Range(0, m_HeavyGunClips.Length)]);
                break;
            case SFXTypes.PlayerBulletBurst:
                aud.PlayOneShot(m_PlayerBulletBursts[Random.Range(0, m_PlayerBulletBursts.Length)]);
                break;
            case SFXTypes.SmallEnemyDeath:
                aud.PlayOneShot(m_SmallEnemyDeaths[Random.Range(0, m_SmallEnemyDeaths.Length)]);
                break;
            case SFXTypes.Teleport:
                aud.PlayOneShot(m_Teleports[Random.Range(0, m_Teleports.Length)]);
                break;
            case SFXTypes.BloodDrip:
                aud.PlayOneShot(m_BloodDrips[Random.Range(0, m_BloodDrips.Length)]);
                break;
            case SFXTypes.BloodSplat:
                aud.PlayOneShot(m_BloodSplats[Random.Range(0, m_BloodSplats.Length)]);
                break;
            // Any other value plays nothing.
            default:
                break;
        }
    }
}
