/*
 * Shows a statistics panel built once in Awake from ObscuredPrefs counters. For each of four modes
 * it shows games played, won and lost, and win and loss percentages, then the longest streak. The
 * panel slides in and later slides out and destroys itself. Close can come from its own button or
 * from backButtonController, which finds it by the name "statisticMenu".
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class statisticController : MonoBehaviour 
{
	public GameObject btnClose;

	public GameObject topText;
	public GameObject gamesPlayed;
	public GameObject gamesRatio;
	public GameObject normalPlayed;
	public GameObject normalRatio;
	public GameObject constructedPlayed;
	public GameObject constructedRatio;
	public GameObject dailyPlayed;
	public GameObject dailyRatio;
	public GameObject longestStreak;

	void Awake () 
	{
		btnClose.GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		btnClose.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Close";

		topText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("statistic.topText");
		topText.GetComponent<tk2dTextMesh>().Commit();

		gameObject.name = "statisticMenu";

		// The three arrays are parallel: index i pairs a mode prefix such as "normal" with its
		// text fields. It reads the keys "normalGamesPlayed", "normalGamesWon" and
		// "normalGamesLost". Keep the arrays the same length and order.
		string[] modes = new string[]{"total", "normal", "constructed", "daily"};
		GameObject[] fields = new GameObject[]{gamesPlayed, normalPlayed, constructedPlayed, dailyPlayed};
		GameObject[] ratios = new GameObject[]{gamesRatio, normalRatio, constructedRatio, dailyRatio};

		for(int i = 0; i < modes.Length; i++)
		{
			string played = LanguageManager.GetText("statistic." + modes[i] + "Played") + CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(modes[i] + "GamesPlayed") + " (" + CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(modes[i] + "GamesWon") + "/" + CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(modes[i] + "GamesLost") + ")";
			fields[i].GetComponent<tk2dTextMesh>().text = played;
			fields[i].GetComponent<tk2dTextMesh>().Commit();

			int wonRatio = 0;
			int lostRatio = 0;
			// With zero games played, both percentages stay 0, which avoids dividing by zero. Each
			// percentage is rounded on its own, so the two need not add up to 100.
			if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(modes[i] + "GamesPlayed") > 0)
			{
				// Example: 7 played, 5 won and 2 lost gives 5/7 × 100 = 71.4, rounded to 71, and
				// 2/7 × 100 = 28.6, rounded to 29, shown as "71/29". RoundToInt sends exact halves
				// to the even integer.
				wonRatio = Mathf.RoundToInt(((float)CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(modes[i] + "GamesWon") / (float)CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(modes[i] + "GamesPlayed")) * 100f);
				lostRatio = Mathf.RoundToInt(((float)CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(modes[i] + "GamesLost") / (float)CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(modes[i] + "GamesPlayed")) * 100f);
			}
			string ratio = LanguageManager.GetText("statistic.gamesRatio") + wonRatio + "/" + lostRatio;
			ratios[i].GetComponent<tk2dTextMesh>().text = ratio;
			ratios[i].GetComponent<tk2dTextMesh>().Commit();
		}

		longestStreak.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("statistic.longestStreak") + CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("longestStreak");
		longestStreak.GetComponent<tk2dTextMesh>().Commit();

		StartCoroutine(CoDisplay());
	}

	IEnumerator CoDisplay()
	{
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");

		iTween.MoveTo(gameObject, iTween.Hash("y", 0,									
		                                      "islocal", true,
		                                      "easeType", "easeOutBounce",
		                                      "time", 1f));
		
		yield return new WaitForSeconds(.4f);
		
		for(int i = 0; i < 2; i++)
		{
			GameObject smokePuff = (GameObject)Instantiate(Resources.Load("smokePuffFx"));
			smokePuff.transform.parent = GameObject.Find("UI").transform;
			float x = -300f;
			if(i == 1)
			{
				x = 300;
			}
			smokePuff.transform.localPosition = new Vector3(x + UnityEngine.Random.Range(-200,200), -1800, 1);
			smokePuff.transform.localScale = new Vector3(1,1,1);
			smokePuff.GetComponent<SortingLayerExposed>().order = gameObject.GetComponent<tk2dSlicedSprite>().SortingOrder + 14;
			smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
			yield return new WaitForSeconds(.4f);
		}
	}

	public void Close()
	{
		StartCoroutine(CoClose());
	}
	/// <summary>
	/// Restores the "button" colliders and btnSettings' collider, which
	/// settingsControllerAndroid.CoStatistic left disabled. btnSettings is not reparented here,
	/// because CoStatistic already moved it back under UI.
	/// </summary>
	IEnumerator CoClose()
	{
		iTween.MoveTo(gameObject, iTween.Hash("y", 1845,
		                                      "islocal", true,
		                                      "easeType", "easeOutQuad",
		                                      "time", .4f));
		
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
		foreach(GameObject button in buttons)
		{
			button.GetComponent<BoxCollider>().enabled = true;
		}
		
		yield return new WaitForSeconds(.4f);
		
		GameObject btnSettings = GameObject.Find("btnSettings");
		btnSettings.GetComponent<BoxCollider>().enabled = true;
		btnSettings.GetComponent<batController>().Idle();

		Destroy(gameObject);
	}
}
