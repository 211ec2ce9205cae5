/*
 * Fills one Game Center row of a streak leaderboard. Its score packs two numbers: the last six
 * digits are the game count and everything before them is the gold. Display shows the rank, crown
 * and a "$gold in N games" line, and removes the user icon for other players. CoDisplayPlayerInfo
 * then waits for the player record to show the name and photo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class trophyListItemStreakController : MonoBehaviour {
	
	
	public GK_Player player;
	public GK_Score score;
	public GK_CollectionType selectedType;
	public string selectedLeaderBoard;
	public bool isFriend;
	
	public void Display () {

		player = GameCenterManager.GetPlayerById (score.PlayerId);
		print (player);
		string scoreString = score.LongScore.ToString();
		string scoreDigits = scoreString.Replace (",", string.Empty);
		print (scoreDigits);

		//USER RANK
		tk2dTextMesh userRank = transform.FindChild ("userRank").gameObject.GetComponent<tk2dTextMesh> ();

		userRank.text = score.Rank.ToString();
		userRank.Commit ();

		//CROWN ICON
		GameObject userCrown = transform.FindChild ("userCrown").gameObject;
		if (score.Rank != 1) {
			userCrown.SetActive (false);
		}

		//GOLD SCORE
		tk2dTextMesh userGold = transform.FindChild ("userGold").gameObject.GetComponent<tk2dTextMesh> ();
		string goldScoreString = scoreDigits;
		// Dropping six trailing digits leaves the gold: 12000005 gives gold 12 and 5 games. At
		// least seven digits are needed, or the gold part ends up empty or Remove runs out of
		// characters and parsing throws.
		for(int i = 0; i < 6; i++){
			goldScoreString = goldScoreString.Remove(goldScoreString.Length-1);
		}
		int goldScore = int.Parse (goldScoreString);
		int streakGames = int.Parse(scoreDigits.Substring (scoreDigits.Length - 6, 6));
		string games = LanguageManager.GetText("result.game");
		// The plural text is used only above 1, so 0 and 1 both take result.game.
		if (streakGames > 1){
			games = LanguageManager.GetText ("result.games");
		}
		userGold.text = "$" + (goldScore).ToString () + " in " + (streakGames).ToString () + " " + games;
		userGold.Commit ();

		// remove user icon if it's not the local player
		if (score.PlayerId != GameCenterManager.Player.Id) {
			// Only the local player's own row keeps the user icon.
			Destroy (transform.FindChild ("userIcon").gameObject);
		}

		StartCoroutine (CoDisplayPlayerInfo ());
		
	}
	
	IEnumerator CoDisplayPlayerInfo () {
		
		// Waits frame by frame for a non-null player, looking it up again each frame.
		while (player == null) {
			yield return null;
			player = GameCenterManager.GetPlayerById (score.PlayerId);
		}
		
		
		//USER ICON
		if (player.SmallPhoto != null) {
			transform.FindChild ("userImg").gameObject.GetComponent<userImageController> ().ShowImage (player);
		}
		
		tk2dTextMesh userName = transform.FindChild ("userName").gameObject.GetComponent<tk2dTextMesh> ();
		// Removes every character outside ASCII letters, digits and whitespace from the alias.
		string cleanName = System.Text.RegularExpressions.Regex.Replace(player.Alias, @"[^0-9a-zA-Z\s]+", string.Empty);
		userName.text = cleanName;
		userName.Commit ();
		
	}
	
	
}
