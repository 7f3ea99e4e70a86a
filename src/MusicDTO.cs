using UnityEngine;

//DTO for an in-game song
public class MusicDTO : MonoBehaviour {
	
    public AudioClip MusicIntro;
    public AudioClip MusicLoop;
    public string ArtistName;
    public string SongName;
}
