/*
 * Fills one Amazon leaderboard row from an AGSScore: rank, crown, gold, five card icons, and the
 * player's name and avatar. Its score uses 2-digit card groups. Whether the user icon stays is
 * settled later by HandleRequestLocalPlayerCompleted, once RequestLocalPlayer reports who the
 * local player is.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;

public class trophyListItemControllerAmazon : MonoBehaviour {
	
	public AGSPlayer player;
	public AGSScore score;
	public string selectedLeaderBoard;
	public bool isFriend;
	
	public void Display () {
		
		player = score.player;
		
		string scoreString = score.scoreValue.ToString();
		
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
		// Digit 0 is skipped, digits 1-3 are gold, and five 2-digit groups from digit 4 are card
		// indexes, so at least 14 digits are needed. For example, 10420311000702 gives gold 42 and
		// cards 3, 11, 0, 7 and 2.
		int goldScore = int.Parse (scoreString.Substring (1, 3));
		userGold.text = (goldScore).ToString ();
		userGold.Commit ();
		
		
		transform.FindChild ("cardIcon1").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreString.Substring (4, 2))]);
		transform.FindChild ("cardIcon2").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreString.Substring (6, 2))]);
		transform.FindChild ("cardIcon3").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreString.Substring (8, 2))]);
		transform.FindChild ("cardIcon4").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreString.Substring (10, 2))]);
		transform.FindChild ("cardIcon5").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreString.Substring (12, 2))]);
		
		// remove user icon if it's not the local player
		AGSPlayerClient.RequestLocalPlayerCompleted += HandleRequestLocalPlayerCompleted;
			
		// The completion handler is added just before this request, and both the handler and
		// OnDestroy remove it again.
		AGSPlayerClient.RequestLocalPlayer(0);
		if (isFriend){
			// Friend rows only deactivate the challenge button and its graphic, so both stay in
			// the hierarchy.
			transform.FindChild("challengeButton").gameObject.SetActive(false);
			transform.FindChild("challengeButtonGraphic").gameObject.SetActive(false);
		}
		
		
		StartCoroutine (CoDisplayPlayerInfo ());
		
	}


	void HandleRequestLocalPlayerCompleted (AGSRequestPlayerResponse response) {
		AGSPlayerClient.RequestLocalPlayerCompleted -= HandleRequestLocalPlayerCompleted;
		
		// An error also removes the icon. The icon stays only when the local player is confirmed
		// as this row's player.
		if(response.IsError()) {
			Destroy (transform.FindChild ("userIcon").gameObject);
		} else {
			if (score.player.playerId != response.player.playerId) {
				Destroy (transform.FindChild ("userIcon").gameObject);
			}
		}
	}
	
	void OnDestroy () {
		AGSPlayerClient.RequestLocalPlayerCompleted -= HandleRequestLocalPlayerCompleted;
	}
	
	IEnumerator CoDisplayPlayerInfo () {
		while (player == null) {
			// Nothing is re-read inside the loop, so it ends only once the public player field is
			// non-null. Display has already copied score.player into it.
			yield return null;
		}
		//USER ICON
		
		if (!string.IsNullOrEmpty(player.avatarUrl)) {
			// The avatar is requested only when avatarUrl is non-empty.
			transform.FindChild ("userImg").gameObject.GetComponent<userImageControllerAmazon> ().ShowImage (player);
		}
		
		tk2dTextMesh userName = transform.FindChild ("userName").gameObject.GetComponent<tk2dTextMesh> ();
		string cleanName = Regex.Replace(player.alias, @"[^0-9a-zA-Z\s]+", string.Empty);
		userName.text = cleanName;
		userName.Commit ();
		
	}
	
}
