/*
 * Fills one Google Play streak leaderboard row from a GPScore. Display shows the rank, crown and a
 * "$gold in N games" line decoded from the score's digits, and removes the user icon for other
 * players. CoDisplayPlayerInfo then polls for the player record to show the name and icon.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;

public class trophyListItemStreakControllerAndroid : MonoBehaviour {
	
	
	public GooglePlayerTemplate player;
	public GPScore score;
	public GPCollectionType selectedType;
	public string selectedLeaderBoard;
	public bool isFriend;
	
	public void Display () {
		
		player = SA_Singleton<GooglePlayManager>.instance.GetPlayerById(score.PlayerId);
		
		print (player);
		
		string scoreString = score.LongScore.ToString();
		print (scoreString);
		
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
		string goldScoreString = scoreString;
		// Six trailing digits are the game count and the rest is gold, so 12000005 gives "$12 in
		// 5" plus the plural games text. At least seven digits are required for the gold parse to
		// succeed.
		for(int i = 0; i < 6; i++){
			goldScoreString = goldScoreString.Remove(goldScoreString.Length-1);
		}
		int goldScore = int.Parse (goldScoreString);
		int streakGames = int.Parse(scoreString.Substring (scoreString.Length - 6, 6));
		string games = LanguageManager.GetText("result.game");
		// Only counts above 1 switch to result.games.
		if (streakGames > 1){
			games = LanguageManager.GetText ("result.games");
		}
		userGold.text = "$" + (goldScore).ToString () + " in " + (streakGames).ToString () + " " + games;
		userGold.Commit ();
		
		// remove user icon if it's not the local player
		if (score.PlayerId != SA_Singleton<GooglePlayManager>.instance.player.playerId) {
			// The icon is kept only when PlayerId equals the local Google Play player's id.
			Destroy (transform.FindChild ("userIcon").gameObject);
		}
		
		
		
		StartCoroutine (CoDisplayPlayerInfo ());
		
	}
	
	IEnumerator CoDisplayPlayerInfo () {
		
		// Waits frame by frame for a non-null player, looking it up again each frame.
		while (player == null) {
			yield return null;
			player = SA_Singleton<GooglePlayManager>.instance.GetPlayerById(score.PlayerId);
		}
		
		
		//USER ICON
		if (player.icon != null) {
			// The icon is shown only when the player record has one.
			transform.FindChild ("userImg").gameObject.GetComponent<userImageControllerAndroid> ().ShowImage (player);
		}
		
		tk2dTextMesh userName = transform.FindChild ("userName").gameObject.GetComponent<tk2dTextMesh> ();
		// Strips everything except ASCII letters, digits and whitespace from the player's name.
		string cleanName = Regex.Replace(player.name, @"[^0-9a-zA-Z\s]+", string.Empty);
		userName.text = cleanName;
		userName.Commit ();
		
	}
	
}
