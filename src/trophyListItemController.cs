/*
 * Fills one Game Center leaderboard row from a GK_Score. The rank, crown, gold and five card icons
 * come from the score at once, and the name and photo follow once CoDisplayPlayerInfo has the
 * player record. For another player's row in friend mode, once the local score is submitted, a
 * leaderboard-info request goes out. OnLeadrboardInfoLoaded then decodes the local player's own
 * score the same way and sets up the challenge button with it.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;

public class trophyListItemController : MonoBehaviour {
	
	
	public GK_Player player;
	public GK_Score score;
	public GK_CollectionType selectedType;
	public string selectedLeaderBoard;
	public bool isFriend;
	
	public void Display () {

		player = GameCenterManager.GetPlayerById (score.PlayerId);

		// Digit 0 is skipped. Digits 1-3 hold the gold, and five 3-digit groups from digit 4 index
		// specialCardTypes.cardTypes, so at least 19 digits are needed. For example,
		// 1042003011000007002 gives gold 42 and cards 3, 11, 0, 7 and 2.
		string scoreString = score.LongScore.ToString();
		string scoreDigits = scoreString.Replace (",", string.Empty);

		//USER RANK
		tk2dTextMesh userRank = transform.FindChild ("userRank").gameObject.GetComponent<tk2dTextMesh> ();

		userRank.text = score.Rank.ToString();
		userRank.Commit ();

		//CROWN ICON
		GameObject userCrown = transform.FindChild ("userCrown").gameObject;
		// The crown is only ever hidden here, so a rank 1 row depends on it being active in the
		// row's prefab.
		if (score.Rank != 1) {
			userCrown.SetActive (false);
		}

		//GOLD SCORE
		tk2dTextMesh userGold = transform.FindChild ("userGold").gameObject.GetComponent<tk2dTextMesh> ();
		int goldScore = int.Parse (scoreDigits.Substring (1, 3));
		userGold.text = (goldScore).ToString ();
		userGold.Commit ();


		transform.FindChild ("cardIcon1").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreDigits.Substring (4, 3))]);
		transform.FindChild ("cardIcon2").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreDigits.Substring (7, 3))]);
		transform.FindChild ("cardIcon3").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreDigits.Substring (10, 3))]);
		transform.FindChild ("cardIcon4").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreDigits.Substring (13, 3))]);
		transform.FindChild ("cardIcon5").gameObject.GetComponent<tk2dSprite>().SetSprite (specialCardTypes.cardTypes[int.Parse(scoreDigits.Substring (16, 3))]);
		
		// remove user icon if it's not the local player
		if (score.PlayerId != GameCenterManager.Player.Id) {
			Destroy (transform.FindChild ("userIcon").gameObject);
		}

		// remove challenge button + icon
		if (isFriend){
			GameObject challengeButton = transform.FindChild ("challengeButton").gameObject;
			GameObject challengeButtonGraphic = transform.FindChild ("challengeButtonGraphic").gameObject;
			// On the local player's own row the button is removed. For others with a submitted
			// local score, the collider is turned off and the button is filled once the
			// leaderboard info arrives. Otherwise the button is removed.
			if(score.PlayerId == GameCenterManager.Player.Id){
				Destroy (challengeButton);
				Destroy (challengeButtonGraphic);
			}else if(ObscuredPrefs.GetBool ("gamecenterScoreSubmitted")){
				challengeButton.GetComponent<BoxCollider>().enabled = false;
				print ("request leader board info");
				// The handler is added before the request is made, so a result raised during the
				// call still reaches this row.
				GameCenterManager.OnLeadrboardInfoLoaded += OnLeadrboardInfoLoaded;
				GameCenterManager.LoadLeaderboardInfo(selectedLeaderBoard);
			}else{
				Destroy (challengeButton);
				Destroy (challengeButtonGraphic);
			}
		}
		
		
		
		StartCoroutine (CoDisplayPlayerInfo ());
		
	}
	
	void OnLeadrboardInfoLoaded (GK_LeaderboardResult result){
		// Unsubscribing first means each request is handled once. OnDestroy also unsubscribes,
		// covering a row destroyed before the result comes.
		GameCenterManager.OnLeadrboardInfoLoaded -= OnLeadrboardInfoLoaded;
		print ("request leader board info done");
		if(result.IsSucceeded){
			print ("get info");
			// The challenge carries the local player's all-time global score, decoded with
			// Display's digit layout. Card types become localized names under "cardtype." keys.
			GK_Score localPlayerScore = result.Leaderboard.GetCurrentPlayerScore (GK_TimeSpan.ALL_TIME, GK_CollectionType.GLOBAL);
			string realScoreString = localPlayerScore.LongScore.ToString();
			print (realScoreString);
			print (localPlayerScore.Player.Alias);
			
			GameObject challengeButton = transform.FindChild ("challengeButton").gameObject;
			
			challengeButton.GetComponent<challengeButtonController>().playerId = localPlayerScore.PlayerId;
			challengeButton.GetComponent<challengeButtonController>().leaderboardId = selectedLeaderBoard;
			challengeButton.GetComponent<challengeButtonController>().score = int.Parse (realScoreString.Substring (1, 3));
			challengeButton.GetComponent<challengeButtonController>().cards = new string[]{
				LanguageManager.GetText ("cardtype." + specialCardTypes.cardTypes[int.Parse(realScoreString.Substring (4, 3))]),
				LanguageManager.GetText ("cardtype." + specialCardTypes.cardTypes[int.Parse(realScoreString.Substring (7, 3))]),
				LanguageManager.GetText ("cardtype." + specialCardTypes.cardTypes[int.Parse(realScoreString.Substring (10, 3))]),
				LanguageManager.GetText ("cardtype." + specialCardTypes.cardTypes[int.Parse(realScoreString.Substring (13, 3))]),
				LanguageManager.GetText ("cardtype." + specialCardTypes.cardTypes[int.Parse(realScoreString.Substring (16, 3))])
			};
			// The exact id goldNormalMode is the only one that gives a normal-mode challenge.
			if(selectedLeaderBoard == "goldNormalMode"){
				challengeButton.GetComponent<challengeButtonController>().isNormal = true;
			}else{
				challengeButton.GetComponent<challengeButtonController>().isNormal = false;
			}
			
			challengeButton.GetComponent<challengeButtonController>().Setup ();
		}
	}
	
	void OnDestroy () {
		GameCenterManager.OnLeadrboardInfoLoaded -= OnLeadrboardInfoLoaded;
	}
	
	IEnumerator CoDisplayPlayerInfo () {
		
		// Waits frame by frame until GetPlayerById has produced a player, looking it up again each frame.
		while (player == null) {
			yield return null;
			player = GameCenterManager.GetPlayerById (score.PlayerId);
		}
		
		
		//USER ICON
		if (player.SmallPhoto != null) {
			// The photo is shown only once SmallPhoto is non-null.
			transform.FindChild ("userImg").gameObject.GetComponent<userImageController> ().ShowImage (player);
		}
		
		tk2dTextMesh userName = transform.FindChild ("userName").gameObject.GetComponent<tk2dTextMesh> ();
		// Removes each run of characters other than ASCII letters, digits and whitespace, so
		// "Zoë_99!" becomes "Zo99".
		string cleanName = Regex.Replace(player.Alias, @"[^0-9a-zA-Z\s]+", string.Empty);
		userName.text = cleanName;
		userName.Commit ();
		
	}
	
}
