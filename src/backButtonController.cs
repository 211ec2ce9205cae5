/*
 * Turns the Escape key into a back action chosen by the current scene, which it reads from the
 * name of the object tagged "scene". Within a scene it closes the first open overlay it finds by
 * object name, in a fixed priority order. With no overlay open it loads a parent scene through
 * CoLoadSceneGame, or on StartScene quits. The names it looks for are the names the menu
 * controllers give their own objects, so renaming one breaks its Escape handling.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class backButtonController : MonoBehaviour 
{
	void Awake()
	{
		// Kept across scene loads, so this one component keeps handling Escape after each
		// LoadLevel.
		DontDestroyOnLoad(gameObject);
	}

	void Update () 
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			// Every scene needs an object tagged "scene"; without one this lookup returns null and
			// reading its name throws.
			string sceneName = GameObject.FindGameObjectWithTag("scene").name;
			switch(sceneName)
			{
			// Only the first matching branch runs. With both the unlock menu and the settings menu
			// open, one Escape closes the unlock menu and a second closes settings.
			case "StartScene":
				if(GameObject.Find("androidUnlockMenu"))
				{
					GameObject.Find("androidUnlockMenu").SendMessage("Close");
				}
				else if(GameObject.Find("settingsMenu"))
				{
					GameObject.Find("settingsMenu").SendMessage("Close");
				}
				else if(GameObject.Find("statisticMenu"))
				{
					GameObject.Find("statisticMenu").GetComponent<statisticController>().Close();
				}
				else if(GameObject.Find("dailyErrorMenu"))
				{
					// The daily error is closed through the dailyDungeonController on
					// StartController, not through the dailyErrorMenu object that was found.
					GameObject.Find("StartController").GetComponent<dailyDungeonController>().CloseDailyError();
				}
				else
				{
					Application.Quit();
				}
				break;
			case "QuestScene":
				StartCoroutine(CoLoadSceneGame("StartScene"));
				break;
			case "ShopScene":
				if(GameObject.Find("androidUnlockMenu"))
				{
					GameObject.Find("androidUnlockMenu").SendMessage("Close");
				}
				else
				{
					StartCoroutine(CoLoadSceneGame("StartScene"));
				}
				break;
			case "TrophyScene":
				if(GameObject.Find("dailyHighscoreMenu"))
				{
					GameObject.Find("dailyHighscoreMenu").GetComponent<dailyHighscoreController>().Close();
				}
				else
				{
					StartCoroutine(CoLoadSceneGame("StartScene"));
				}
				break;
			case "ConstructedScene":
				StartCoroutine(CoLoadSceneGame("StartScene"));
				break;
			case "GameScene":
				{
					if(GameObject.Find("androidUnlockMenu"))
					{
						GameObject.Find("androidUnlockMenu").SendMessage("Close");
					}
					else if(GameObject.Find("pauseMenu"))
					{
						print("close pause");
						GameObject.Find("pauseMenu").GetComponent<pauseController>().Close();
					}
					else if(GameObject.Find("resultMenu"))
					{
						GameObject.Find("resultMenu").GetComponent<resultController>().Quit();
					}
					else if(GameObject.Find("dailyResultMenu"))
					{
						GameObject.Find("dailyResultMenu").GetComponent<dailyResultController>().QuitGame();
					}
					else if(GameObject.Find("customResultMenu"))
					{
						GameObject.Find("customResultMenu").GetComponent<customResultController>().Close();
					}
					else if(GameObject.Find("playtestMenu"))
					{
						GameObject.Find("playtestMenu").GetComponent<playtestMenuController>().Done();
					}
					else if(!GameObject.Find("pauseMenu"))
					{
						print("open pause");
						GameObject.Find("GameController").GetComponent<gameController>().OpenPause();
					}
				}
				break;
			case "BuilderSelectionScene":
				StartCoroutine(CoLoadSceneGame("StartScene"));
				break;
			case "BuilderDraftScene":
				StartCoroutine(CoLoadSceneGame("BuilderSelectionScene"));
				break;
			case "BuilderBuilderScene":
				StartCoroutine(CoLoadSceneGame("BuilderSelectionScene"));
				break;
			}


		}
	}
	IEnumerator CoLoadSceneGame(string scene)
	{
		// Turns off the colliders on every "button"-tagged object so no click can start a second
		// action while the level loads; each such object must carry a BoxCollider.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = false;
		}

		ObscuredPrefs.SetString("levelToLoad", scene);
		ObscuredPrefs.Save();
		ObscuredPrefs.SetBool("startAnimation", false);
		GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(scene);

		yield return null;
	}
}
