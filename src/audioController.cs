/*
 * Plays clips loaded by name from the Resources sound folder through the AudioSource cached in
 * Awake, only while the saved sound flag is true, resetting pitch to 1 before each one-shot.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class audioController : MonoBehaviour {

	AudioSource audioPlayer;

	public audioController() {
		
	}
	
	void Awake () {
		audioPlayer = gameObject.GetComponent<AudioSource>();
	}
	
	public void PlaySound ( string sound ) {
		if ( ObscuredPrefs.GetBool("sound") ) {
			audioPlayer.pitch =  1.0f;
			AudioClip audioClip = Resources.Load( "sound/" + sound ) as AudioClip;
			audioPlayer.PlayOneShot( audioClip, 1.0f );
		}
	}
	
	public void PlaySounds ( params string[] sounds ) {
		if ( ObscuredPrefs.GetBool("sound") ) {
			audioPlayer.pitch =  1.0f;
			// Random.Range with int bounds excludes the upper one, so three names give index 0, 1
			// or 2.
			AudioClip audioClip = Resources.Load( "sound/" + sounds[ Random.Range(0, sounds.Length) ] ) as AudioClip;
			audioPlayer.PlayOneShot( audioClip, 1.0f );
		}
	}
	
}
