/*
 * Applies the stored sound setting to the SoundManager's master volume and mutes it on Awake when
 * the setting is off. ToggleSound reads the setting again, so callers must store the new value
 * before calling it.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class SoundManagerController : MonoBehaviour {
	
	private void Awake(){
		if(!ObscuredPrefs.GetBool("sound")){
			gameObject.GetComponent<SoundManager>().masterVolume = 0f;
		}
	}
	
	
	public void ToggleSound(){
		if(ObscuredPrefs.GetBool("sound")){
			gameObject.GetComponent<SoundManager>().masterVolume = 1f;
		}
		else{
			gameObject.GetComponent<SoundManager>().masterVolume = 0f;
		}
	}
}
