/*
 * Turns a button into a leaderboard challenge: Setup routes the tk2dUIItem click to Challenge,
 * which sends a localized message with the score, and for non-normal play five card names, through
 * GameCenterManager.
 */
using UnityEngine;

public class challengeButtonController : MonoBehaviour
{
        public string leaderboardId;
	public string playerId;
	public string[] cards;
	public int score;
	public bool isNormal;


	/// <summary>
	/// Must be called before clicks do anything; it names Challenge as the click method and enables
	/// the collider.
	/// </summary>
	public void Setup ()
	{
		gameObject.GetComponent<tk2dUIItem> ().sendMessageTarget = gameObject;
		gameObject.GetComponent<tk2dUIItem> ().SendMessageOnClickMethodName = "Challenge";
		gameObject.GetComponent<BoxCollider> ().enabled = true;
	}

	void Challenge ()
	{
		if (isNormal) {
			GameCenterManager.IssueLeaderboardChallenge (leaderboardId, LanguageManager.GetText ("trophy.challengenormal") + score.ToString (), playerId);
		} else {
			// Reads cards[0] to cards[4], so cards needs at least five entries here.
			GameCenterManager.IssueLeaderboardChallenge (leaderboardId, LanguageManager.GetText ("trophy.challengconstructed") + " " + score.ToString () + " " + LanguageManager.GetText ("trophy.challengconstructed1") + " " + cards [0] + ", " + cards [1] + ", " + cards [2] + ", " + cards [3] + ", " + cards [4], playerId);
		}
	}
}
