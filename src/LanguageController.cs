/*
 * On start, loads the text file for the language chosen in the inspector, which is English by
 * default.
 */
using UnityEngine;

public class LanguageController : MonoBehaviour {
	public Language currentLanguage = Language.English;
	
	
	private void Start () {
		LanguageManager.LoadLanguageFile(currentLanguage);
	}
	
}
