/*
 * Builds and animates one player card. Awake picks an avatar prefab name from ObscuredPrefs,
 * creates it from Resources as a child, and keeps it in playerClip, which every later method
 * reads. CheckPlayerHp sorts hit points into three bands and plays the MovieClip transition
 * between them. MoveToLayer stacks the card's parts in sorting order around a base value, and Hit
 * gives a short punch-scale. FadeOut tweens each visible part to transparent and destroys the card
 * once the 0.3 s fade is over.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;//import the pumpkin display namespace
using Holoville.HOTween;
using System.Linq;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class playerCardController : MonoBehaviour {

	// GameObjects

	public GameObject numberTop;
	public GameObject numberBg1;
	public GameObject numberBg2;
	public GameObject shadow;
	public GameObject cardImg;
	public GameObject cardBg;
	public GameObject iconTop;
	public GameObject numberGold;
	public GameObject playerClip;
	/// <summary>
	/// Set to true in Awake only when the Android variant of avatar 0 is the one loaded.
	/// </summary>
	public bool isAndroid;

	void Awake () {
		// activeAvatar is used as an index into this comma-split list, so it must be below the
		// entry count. For example, "1,1,0" with activeAvatar 2 gives "avatar0", or
		// "avatar0Android" when androidActive is set, while "1,1,1" gives "avatar2".
		List<string> stringList = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString ("unlockedAvatars").Split (',').ToList ();
		string avatarString = "avatar";
		if (stringList[ObscuredPrefs.GetInt ("activeAvatar")] == "0") {
			avatarString += "0";
			if(ObscuredPrefs.GetBool("androidActive")){
				avatarString += "Android";
				isAndroid = true;
			}
		}else{
			avatarString += CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt ("activeAvatar").ToString ();
		}

		// Avatar 0 takes the Android suffix here unless the locked fallback above already added it.
		if(!isAndroid && ObscuredPrefs.GetInt ("activeAvatar") == 0 && ObscuredPrefs.GetBool("androidActive")){
			avatarString += "Android";
			isAndroid = true;
		}

		// A prefab with exactly this name must exist under a Resources folder. The new child is
		// then reset to unit scale and zero rotation and position, so it sits on the card's
		// origin.
		GameObject player = Instantiate (Resources.Load (avatarString)) as GameObject;
		player.transform.parent = gameObject.transform;
		player.transform.localScale = new Vector3 (1, 1, 1);
		player.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
		player.transform.localPosition = new Vector3 (0, 0, 0);
		playerClip = player;

	}


	/// <summary>
	/// Hit points 8 and above count as normal, 4 to 7 as damage, and 3 and below as dead. A clip
	/// plays only when start and end fall in different bands: start 9 and end 5 plays
	/// normalToDamage, while 9 to 8 plays nothing.
	/// </summary>
	public void CheckPlayerHp (int start, int end) {

		MovieClip clip = playerClip.GetComponent<MovieClipBehaviour>().movieClip;

		//start is highest
		if (start >= 8) {
			if (end < 8 && end > 3) {
				clip.gotoAndPlay ("normalToDamage");
			} else if (end <= 3) {
				clip.gotoAndPlay ("normalToDead");
			}

			//start is lower
		} else if (start < 8 && start > 3) {
			if (end >= 8) {
				clip.gotoAndPlay ("damageToNormal");
			} else if (end <= 3) {
				clip.gotoAndPlay ("damageToDead");
			}

			//start is lowest
		} else if (start <= 3) {
			if (end >= 8) {
				clip.gotoAndPlay ("deadToNormal");
			} else if (end < 8 && end > 3) {
				clip.gotoAndPlay ("deadToDamage");
			}
		}


	}

	public void FadeOut () {


		// CoDestroy removes the object after 0.3 s, so only the start of this 1 s rise and 5 s
		// turn is seen.
		iTween.MoveTo (gameObject, iTween.Hash ("y", transform.localPosition.y + 40, "islocal", true, "time", 1f));
		iTween.RotateTo (gameObject, iTween.Hash ("z", Random.Range (15, -15), "islocal", true, "time", 5));

		tk2dSprite[] sprites = {
			gameObject.GetComponent<tk2dSprite> (),
			shadow.GetComponent<tk2dSprite>(),
			iconTop.GetComponent<tk2dSprite> ()
		};

		tk2dSlicedSprite[] slicedSprites = {
			numberBg1.GetComponent<tk2dSlicedSprite> (),
			numberBg2.GetComponent<tk2dSlicedSprite> ()
		};

		tk2dTextMesh[] textMeshs = {
			numberTop.GetComponent<tk2dTextMesh> (),
			numberGold.GetComponent<tk2dTextMesh>()
		};



		// Each fade keeps the current RGB and tweens only alpha to 0. The false argument makes the
		// target absolute, not relative.
		foreach (tk2dSprite spr in sprites) {
			HOTween.To (spr, 0.3f, new TweenParms ()
                                                     .Prop ("color", new Color (spr.color.r, spr.color.g, spr.color.b, 0), false));
		}
		foreach (tk2dSlicedSprite spr in slicedSprites) {
			HOTween.To (spr, 0.3f, new TweenParms ()
			           .Prop ("color", new Color (spr.color.r, spr.color.g, spr.color.b, 0), false));
		}
		foreach (tk2dTextMesh txm in textMeshs) {
			HOTween.To (txm, 0.3f, new TweenParms ()
			           .Prop ("color", new Color (txm.color.r, txm.color.g, txm.color.b, 0), false));
		}

		MovieClip clip = playerClip.GetComponent<MovieClipBehaviour>().movieClip;
		HOTween.To (clip, 0.3f, new TweenParms ()
		            .Prop ("alpha", 0f, false));

		StartCoroutine (CoDestroy (0.3f));
	}

	IEnumerator CoDestroy (float time) {
		yield return new WaitForSeconds (time);
		Destroy (gameObject);
	}

	/// <summary>
	/// Shadow goes at layer-1, card at layer, avatar at +1, number backgrounds at +2, and icon and
	/// both texts at +3. For layer 10 that spans 9 to 13, so cards must be given bases at least 5
	/// apart or their parts interleave.
	/// </summary>
	public void MoveToLayer (int layer) {
		gameObject.GetComponent<tk2dSprite> ().SortingOrder = layer;
		playerClip.GetComponent<SortingLayerExposed> ().order = layer + 1;
		numberBg1.GetComponent<tk2dSlicedSprite> ().SortingOrder = layer + 2;
		numberBg2.GetComponent<tk2dSlicedSprite> ().SortingOrder = layer + 2;
		shadow.GetComponent<tk2dSprite> ().SortingOrder = layer - 1;
		iconTop.GetComponent<tk2dSprite> ().SortingOrder = layer + 3;
		numberTop.GetComponent<tk2dTextMesh> ().SortingOrder = layer + 3;
		numberGold.GetComponent<tk2dTextMesh> ().SortingOrder = layer + 3;
	}

	public void Hit () {
		StartCoroutine (CoHit ());
	}

	IEnumerator CoHit () {

		// The negative amounts squeeze the card briefly over 1 s. The coroutine ends after one
		// frame and iTween runs the effect.
		iTween.PunchScale (gameObject, iTween.Hash ("x", -0.4f, "y", -0.4f, "z", -0.4f, "time", 1));
		yield return null;
	}
	
}
