/*
 * Turns its own sprite into a sound switch: clicks go to Toggle, which flips and saves the "sound"
 * pref and sets the sprite color to black at full alpha when on and 0.3 alpha when off.
 */
using UnityEngine;

public class soundToggle : MonoBehaviour 
{
	void Awake ()
	{
		gameObject.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		gameObject.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Toggle";
		
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("sound"))
		{
			// Awake applies the same tint from the stored flag, so the switch starts out matching
			// it.
			gameObject.GetComponent<tk2dSprite>().color = new Color(0,0,0,1);
		}
		else
		{
			gameObject.GetComponent<tk2dSprite>().color = new Color(0,0,0,0.3f);
		}
	}
	
	void Toggle()
	{
		if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("sound"))
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("sound", false);
			gameObject.GetComponent<tk2dSprite>().color = new Color(0,0,0,0.3f);
		}
		else
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("sound", true);
			gameObject.GetComponent<tk2dSprite>().color = new Color(0,0,0,1);
		}
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
	}
}
