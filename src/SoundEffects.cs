/*
 * Keeps one shared sound player: the first copy to wake becomes the static instance, and callers
 * play clips through it. Playback uses the AudioSource on this object, which is only fetched in
 * Start.
 */
using UnityEngine;

public class SoundEffects : MonoBehaviour
{
    public static SoundEffects instance;
    AudioSource audioS;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this; 
        }

        // A later copy destroys its whole GameObject, not just this component.
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        audioS = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlayEffect(AudioClip clip)
    {
        audioS.PlayOneShot(clip);
    }

    public void PlayEffect(AudioClip clip, float volume)
    {
        audioS.PlayOneShot(clip, volume);
    }
}
