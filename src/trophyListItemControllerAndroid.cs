/*
 * Fills one Google Play leaderboard row from a GPScore. Display sets rank, crown, gold and five
 * card icons from fixed digit positions at once. The name and icon are left to
 * CoDisplayPlayerInfo, which waits for the player record.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;

public class trophyListItemControllerAndroid : MonoBehaviour {
	
	
	public GooglePlayerTemplate player;
	public GPScore score;
	public GPCollectionType selectedType;
	public string selectedLeaderBoard;
	public bool isFriend;
	
	public void Display () {
		
		player = SA_Singleton<GooglePlayManager>.instance.GetPlayerById(score.PlayerId);
		
		string scoreString = score.LongScore.ToString();
		
		//USER RANK
		tk2dTextMesh userRank = transform.FindChild ("userRank").gameObject.GetComponent<tk2dTextMesh> ();
		
		userRank.text = score.Rank.ToString();
		userRank.Commit ();
		
		//CROWN ICON
		GameObject userCrown = transform.FindChild ("userCrown").gameObject;
		// The crown is only hidden, so rank 1 depends on the prefab's active crown.
		if (score.Rank != 1) {
			userCrown.SetActive (false);
		}
		
		//GOLD SCORE
		tk2dTextMesh userGold = transform.FindChild ("userGold").gameObject.GetComponent<tk2dTextMesh> ();
		// The layout matches the Game Center row: digit 0 is skipped, digits 1-3 are gold, and
		// five 3-digit card indexes start at digit 4. No comma stripping is done, so the string
		// must be plain digits of length 19 or more.
		int goldScore = int.Parse (scoreString.Substring (1, 3));
		userGold.text = (goldScore).ToString ();
		userGold.Commit ();
		
		
		transform.FindChild ("cardIcon1").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreString.Substring (4, 3))]);
		transform.FindChild ("cardIcon2").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreString.Substring (7, 3))]);
		transform.FindChild ("cardIcon3").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreString.Substring (10, 3))]);
		transform.FindChild ("cardIcon4").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreString.Substring (13, 3))]);
		transform.FindChild ("cardIcon5").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreString.Substring (16, 3))]);
		
		// remove user icon if it's not the local player
		if (score.PlayerId != SA_Singleton<GooglePlayManager>.instance.player.playerId) {
			// Only the row whose PlayerId matches the local Google Play player keeps the user
			// icon.
			Destroy (transform.FindChild ("userIcon").gameObject);
		}
		
		
		// remove challenge button
		if (isFriend){
			GameObject challengeButton = transform.FindChild ("challengeButton").gameObject;
			// Friend rows deactivate the challenge button object.
			challengeButton.SetActive (false);
		}
		
		
		
		StartCoroutine (CoDisplayPlayerInfo ());
		
	}
	
	IEnumerator CoDisplayPlayerInfo () {
		
		// Needed because player may still be null after the lookup in Display; it is looked up
		// again each frame until the player has loaded.
		while (player == null) {
			yield return null;
			player = SA_Singleton<GooglePlayManager>.instance.GetPlayerById(score.PlayerId);
		}
		
		
		//USER ICON
		if (player.icon != null) {
			// The icon is shown only when the player record holds one.
			transform.FindChild ("userImg").gameObject.GetComponent<userImageControllerAndroid> ().ShowImage (player);
		}
		
		tk2dTextMesh userName = transform.FindChild ("userName").gameObject.GetComponent<tk2dTextMesh> ();
		// Keeps only ASCII letters, digits and whitespace in the displayed name.
		string cleanName = Regex.Replace(player.name, @"[^0-9a-zA-Z\s]+", string.Empty);
		userName.text = cleanName;
		userName.Commit ();
		
	}
	
}
