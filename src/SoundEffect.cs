/*
 * Sets its audio volume each frame to the effects volume setting times soundScale. When destroy is
 * set, it removes itself once the time countdown reaches zero.
 */
using UnityEngine;

public class SoundEffect : MonoBehaviour {
	public PersistData persistData;

	public int soundID;
	public AudioSource sound;
	
	public float soundScale;
    public float time;
    public bool destroy;

    void Start () {
        if(GameController.persistDataStatic != null){persistData = GameController.persistDataStatic;}
	}
	
	void LateUpdate () {

		float soundDistScale = 1f;

		time -= Time.deltaTime;

		if(destroy && time <= 0){
			Destroy(gameObject);
		}

		if(sound != null){
			sound.volume = persistData.effectsVolume * soundDistScale * soundScale;
		}

	}
}
