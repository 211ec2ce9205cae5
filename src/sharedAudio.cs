/*
 * Controls the volume of a music AudioSource that persists across scene loads, except the one
 * named alchiJoyLoop. It starts silent, and Play jumps straight to full volume. The fade methods
 * tween the volume with HOTween over 2 seconds; the fade-ins run only when the music setting is
 * on, and they clear mute.
 */
using UnityEngine;



using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using CodeStage.AntiCheat.ObscuredTypes;

public class sharedAudio : MonoBehaviour {
	
	
	public bool mute;
	
	
	private void Awake () {
		
		if(gameObject.name != "alchiJoyLoop"){
			DontDestroyOnLoad(gameObject);	
		}
		
		gameObject.GetComponent<AudioSource>().volume = 0;
	}
	
	
	
	
	public void Play () {
		gameObject.GetComponent<AudioSource>().volume = 1;
	
	}
	
	public void FadeOut(){
		HOTween.To(gameObject.GetComponent(typeof(AudioSource)), 2f, "volume", 0f);
	}
	
	public void FadeTo(float volume){
		HOTween.To(gameObject.GetComponent(typeof(AudioSource)), 2f, "volume", volume);
	}	
	
	public void FadeIn(){
		if(ObscuredPrefs.GetBool("music")){
			HOTween.To(gameObject.GetComponent(typeof(AudioSource)), 2f, "volume", 1f);
			mute = false;
		}
	}
	
	public void FadeInIntro(){
		if(ObscuredPrefs.GetBool("music")){
			// The intro fade-in takes 12 seconds instead of 2.
			HOTween.To(gameObject.GetComponent(typeof(AudioSource)), 12f, "volume", 1f);
			mute = false;
		}
	}
}
