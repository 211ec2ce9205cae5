/*
 * Fills one Amazon streak leaderboard row from an AGSScore. Display shows the rank, crown and a
 * "$gold in N games" line, with the last six score digits as the game count and the rest as gold.
 * RequestLocalPlayer then decides asynchronously whether the user icon stays, while
 * CoDisplayPlayerInfo shows the name and avatar.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;

public class trophyListItemStreakControllerAmazon : MonoBehaviour {
	
	public AGSPlayer player;
	public AGSScore score;
	public string selectedLeaderBoard;
	public bool isFriend;
	
	public void Display () {
		
		player = score.player;
		
		string scoreString = score.scoreValue.ToString();
		print(scoreString);
		
		//USER RANK
		tk2dTextMesh userRank = transform.FindChild ("userRank").gameObject.GetComponent<tk2dTextMesh> ();
		
		userRank.text = score.rank.ToString();
		userRank.Commit ();
		
		//CROWN ICON
		GameObject userCrown = transform.FindChild ("userCrown").gameObject;
		if (score.rank != 1) {
			userCrown.SetActive (false);
		}
		
		//GOLD SCORE
		tk2dTextMesh userGold = transform.FindChild ("userGold").gameObject.GetComponent<tk2dTextMesh> ();
		string goldScoreString = scoreString;
		// Removing six trailing characters leaves the gold, so 12000005 reads as gold 12 in 5
		// games. Fewer than seven digits make the parse fail.
		for(int i = 0; i < 6; i++){
			goldScoreString = goldScoreString.Remove(goldScoreString.Length-1);
		}
		int goldScore = int.Parse (goldScoreString);
		int streakGames = int.Parse(scoreString.Substring (scoreString.Length - 6, 6));
		string games = LanguageManager.GetText("result.game");
		// Counts of 0 and 1 keep the singular result.game text.
		if (streakGames > 1){
			games = LanguageManager.GetText ("result.games");
		}
		userGold.text = "$" + (goldScore).ToString () + " in " + (streakGames).ToString () + " " + games;
		userGold.Commit ();
		
		// remove user icon if it's not the local player
		AGSPlayerClient.RequestLocalPlayerCompleted += HandleRequestLocalPlayerCompleted;
			
		// The completion handler is added just before this request and removes itself when it
		// runs.
		AGSPlayerClient.RequestLocalPlayer(0);
		
		
		StartCoroutine (CoDisplayPlayerInfo ());
		
	}
	

	void HandleRequestLocalPlayerCompleted (AGSRequestPlayerResponse response) {
		AGSPlayerClient.RequestLocalPlayerCompleted -= HandleRequestLocalPlayerCompleted;
		
		// The icon is removed on error or when the local player differs, so it stays only on the
		// confirmed local row.
		if(response.IsError()) {
			Destroy (transform.FindChild ("userIcon").gameObject);
		} else {
			if (score.player.playerId != response.player.playerId) {
				Destroy (transform.FindChild ("userIcon").gameObject);
			}
		}
	}
		
	IEnumerator CoDisplayPlayerInfo () {
		while (player == null) {
			// Nothing is re-read here; the loop waits for the public player field, set from
			// score.player in Display.
			yield return null;
		}
		//USER ICON
		
		if (!string.IsNullOrEmpty(player.avatarUrl)) {
			transform.FindChild ("userImg").gameObject.GetComponent<userImageControllerAmazon> ().ShowImage (player);
		}
		
		tk2dTextMesh userName = transform.FindChild ("userName").gameObject.GetComponent<tk2dTextMesh> ();
		string cleanName = Regex.Replace(player.alias, @"[^0-9a-zA-Z\s]+", string.Empty);
		userName.text = cleanName;
		userName.Commit ();
		
		
	}
	
}
