/*
 * Plays background music: track 0 outside the scene named "Level", and a random other track inside
 * it. Update picks a new track when playback ends or when the scene no longer matches the current
 * track. It also applies the saved music volume every frame.
 */
using UnityEngine;

public class Music : MonoBehaviour {

    public AudioClip[] tracks;
    public int track;
    public AudioSource sound;
	public PersistData persistData;

	void Start () {
        PickTrack();
    }

	void Update (){

        if (!sound.isPlaying) {
            PickTrack();
        }
        else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Level" && track != 0) {
            PickTrack();
        }
        else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Level" && track == 0) {
            PickTrack();
        }

		sound.volume = persistData.musicVolume; 
		
	}

    public void PickTrack() {

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Level") {
            track = 0;
        }
        else {

            int newTrack = track;

            // In "Level" the track is drawn from 1 to Length − 1 and repeats the current one only
            // when it is the only level track.
            while (newTrack == track && (track == 0 || tracks.Length > 2)) {
                newTrack = Random.Range(1, tracks.Length);
            }

            track = newTrack;

        }

        sound.clip = tracks[track];
        sound.Play();

    }

}
