/*
 * Fills a popup's two text lines for either a streak or a plain score, then bounces it in, plays
 * two sounds, holds it for three seconds, and retracts and destroys it. Set score, streak and
 * isStreak before calling Display.
 */
using UnityEngine;
using System.Collections;

public class gamecenterPopupController : MonoBehaviour {

	#region VARIABLES

	public GameObject highscoreText;
	public GameObject goldText;

	public int score;
	public int streak;

	public bool isStreak;

	#endregion

	#region INIT

	public void Display()
	{
		if (isStreak)
		{
			highscoreText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("game.streakpopup");
		}
		else
		{
			highscoreText.GetComponent<tk2dTextMesh>().text = LanguageManager.GetText("game.gamecenterpopup");
		}
		highscoreText.GetComponent<tk2dTextMesh>().Commit();

		if (isStreak)
		{
			string gamesWord = string.Empty;
			// Only a streak above 1 takes the plural word; a streak of 3 reads the score, " in 3
			// ", then the plural.
			if (streak > 1)
			{
				gamesWord = LanguageManager.GetText("result.games");
			}
			else
			{
				gamesWord = LanguageManager.GetText("result.game");
			}
			// The ^ codes are inline markup wrapped around the text, and the score and streak sit
			// inside them.
			goldText.GetComponent<tk2dTextMesh>().text = "^1$^0^2" + score + " in " + streak + " " + gamesWord + "^0";
		}
		else
		{
			goldText.GetComponent<tk2dTextMesh>().text = "^1$^0^2" + score + " " + LanguageManager.GetText("game.gold") + "^0";
		}
		goldText.GetComponent<tk2dTextMesh>().Commit();

		StartCoroutine(CoShow());
	}

	IEnumerator CoShow()
	{
		iTween.MoveTo(gameObject, iTween.Hash("y", -135, "islocal", true, "easeType", "easeOutBounce", "time", 0.5f));
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");

		yield return new WaitForSeconds(0.5f);
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("highscore");

		// The popup lives about 3.9 s: 0.5 s to drop in, 3 s on hold, and 0.4 s to leave.
		yield return new WaitForSeconds(3);

		iTween.MoveTo(gameObject, iTween.Hash("y", 124, "islocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.3f));
		yield return new WaitForSeconds(0.4f);

		Destroy(gameObject);
	}

	#endregion
}
