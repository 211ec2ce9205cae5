/*
 * Shows a quest box that drops in with a dealer or avatar quest text, switches to a completion
 * message, then rises and destroys itself. Setup picks the text from isDealerQuest, isTopQuest and
 * questID. A top box shows the quest title; the other box shows progress as games won out of 10,
 * read from stored counters. Set text and all three flags before calling Setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class questBoxController : MonoBehaviour {

	#region VARIABLES

	public GameObject text;
	public bool isTopQuest;
	public bool isDealerQuest;
	public int questID;

	#endregion

	#region INIT

	public void Setup()
	{
		if (isDealerQuest)
		{
			if (isTopQuest)
			{
				// A questID outside the listed cases leaves the text unchanged, but the animation
				// still runs.
				switch(questID)
				{
					case 1:
						text.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.dealer1.0");
						text.GetComponent<tk2dTextMesh>().Commit();
						break;
					case 2:
						text.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.dealer2.0");
						text.GetComponent<tk2dTextMesh>().Commit();
						break;
				}
			}
			else
			{
				switch(questID)
				{
					case 1:
						// A stored count of 4 gives the win word, " 4/10 ", then the quest text;
						// the counter is only read here, never changed.
						text.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("shop.win") + " " + ObscuredPrefs.GetInt("gamesWonOver100") + "/10 " + LanguageManager.GetText("quest.dealer1.1");
						text.GetComponent<tk2dTextMesh>().Commit();
						break;
					case 2:
						text.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("shop.win") + " " + ObscuredPrefs.GetInt("gamesWonOver120") + "/10 " + LanguageManager.GetText("quest.dealer2.1");
						text.GetComponent<tk2dTextMesh>().Commit();
						break;
				}
			}
		}
		else
		{
			if (isTopQuest)
			{
				switch(questID)
				{
					case 1:
						text.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.avatar1.0");
						text.GetComponent<tk2dTextMesh>().Commit();
						break;
					case 2:
						text.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.avatar2.0");
						text.GetComponent<tk2dTextMesh>().Commit();
						break;
					case 3:
						text.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.avatar3.0");
						text.GetComponent<tk2dTextMesh>().Commit();
						break;
				}
			}
			else
			{
				switch(questID)
				{
					case 1:
						text.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("shop.win") + " " + ObscuredPrefs.GetInt("gamesWonWithoutAbility") + "/10 " + LanguageManager.GetText("quest.avatar1.1");
						text.GetComponent<tk2dTextMesh>().Commit();
						break;
					case 2:
						// This avatar quest shows plain text with no stored counter.
						text.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.avatar2.1");
						text.GetComponent<tk2dTextMesh>().Commit();
						break;
					case 3:
						text.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("shop.win") + " " + ObscuredPrefs.GetInt("gamesWonWithMoreThan20Life") + "/10 " + LanguageManager.GetText("quest.avatar3.1");
						text.GetComponent<tk2dTextMesh>().Commit();
						break;
				}
			}
		}

		StartCoroutine(CoDisplay());
	}

	IEnumerator CoDisplay()
	{
		iTween.MoveTo(gameObject, iTween.Hash("y", -220, "islocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 0.8f));
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("cardUnlockQuest");

		// The whole run takes about 4.1 s: 1.5 s before the text changes, 1.8 s more before
		// leaving, and 0.8 s for the exit tween inside the final 1 s wait.
		yield return new WaitForSeconds(1.5f);

		// The quest text is replaced by the completion message, with a punch-scale on the text
		// object.
		iTween.PunchScale(text, iTween.Hash("x", 0.3f, "y", 0.3f, "islocal", true, "time", 0.5f));
		text.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("quest.complete");
		text.GetComponent<tk2dTextMesh>().Commit();

		yield return new WaitForSeconds(1.8f);

		iTween.MoveTo(gameObject, iTween.Hash("y", 150, "islocal", true, "easeType", iTween.EaseType.easeOutBack, "time", 0.8f));

		yield return new WaitForSeconds(1.0f);

		Destroy(gameObject);
	}

	#endregion
}
