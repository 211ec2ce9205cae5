using UnityEngine;
using System.Collections;
using Holoville.HOTween;

/// <summary>
/// A card on the table (the pooled "card" prefab, tagged "card") or in the constructed list
/// ("constructedCard"). Its code sits in cardType until SetupCard reads it; after that cardType is
/// the bare type ("M", "S", "C", "H", "D", "tamed", "poisened" or an ability name of
/// specialCardTypes) and amount is its value. The card draws itself through the tk2dSprite on this
/// object and the children below; gameController reads that sprite's SortingOrder for its layers
/// and sets the card's local z and BoxCollider itself.
/// </summary>
public class cardData : MonoBehaviour {

	public string cardType;
	public int amount;
	public int maxAmount;
	public bool specialCard;
	public bool specialParticle;
	public bool isTrapped;

	// GameObjects

	public GameObject numberTop;
	public GameObject iconTop;
	public GameObject nameText;
	public GameObject shadow;
	public GameObject trapIcon;

	private GameObject particle;
	private string faceSprite;
	private Vector3 iconTopPos;
	private Vector3 numberTopPos;
	private Color[] spriteColors;
	private Color[] textColors;

	void Awake () {
		// The table layout of the value and icon, which SetupCard restores after DisplayEquip, and
		// the parts' own colours, which DeactivateCard darkens and ActivateCard gives back.
		iconTopPos = iconTop.transform.localPosition;
		numberTopPos = numberTop.transform.localPosition;

		tk2dSprite[] sprites = GetSprites ();
		spriteColors = new Color[sprites.Length];
		for (int i = 0; i < sprites.Length; i++) {
			spriteColors [i] = sprites [i].color;
		}
		tk2dTextMesh[] textMeshs = GetTextMeshs ();
		textColors = new Color[textMeshs.Length];
		for (int i = 0; i < textMeshs.Length; i++) {
			textColors [i] = textMeshs [i].color;
		}
	}

	void OnDisable () {
		// A despawned card keeps no tween that would go on when the pool hands it out again.
		iTween.Stop (gameObject);
	}

	/// <summary>
	/// Builds the card from a code (or, with no argument, from the code the caller put in
	/// cardType):
	/// "T/n" is card T of value n, e.g. "M/5";
	/// "T/*/n" is the same card with its second picture ("D/*/2" shows the sprite "D*2");
	/// a bare ability name such as "heist" is that ability card, with the ability's own value;
	/// "name/n" is an ability, "tamed" or "poisened" card of value n (the form GetCardCodeForCard
	/// saves, and the one CoTame and CoPoisen make);
	/// a digit and a suit is the daily and tutorial form: "5H" is H/5, and a leading 1 means 10, so
	/// "1M" is M/10.
	/// The card comes out face up, fully shown and untrapped, at full value (maxAmount = amount).
	/// </summary>
	public void SetupCard (string code = "") {
		if (code != string.Empty) {
			cardType = code;
		}

		string[] cardDetails = cardType.Split ('/');
		string type = cardDetails [0];
		int value = 0;
		faceSprite = type;

		if (cardDetails.Length > 1) {
			value = int.Parse (cardDetails [cardDetails.Length - 1]);
			if (type.Length == 1) {
				faceSprite = cardType.Replace ("/", "");
			}
		} else if (specialCardTypes.cardTypes.Contains (type)) {
			value = GetAbilityValue (type);
		} else if (type.Length == 2 && char.IsDigit (type [0])) {
			value = int.Parse (type [0].ToString ());
			if (value == 1) {
				value = 10;
			}
			type = type [1].ToString ();
			faceSprite = type + value;
		}

		cardType = type;
		amount = value;
		maxAmount = value;
		specialCard = specialCardTypes.cardTypes.Contains (cardType);
		isTrapped = false;
		trapIcon.SetActive (false);

		iconTop.GetComponent<tk2dSprite> ().SetSprite (cardType);
		iconTop.transform.localPosition = iconTopPos;
		numberTop.transform.localPosition = numberTopPos;

		// An ability card carries its name.
		if (specialCard) {
			nameText.GetComponent<tk2dTextMesh> ().text = LanguageManager.GetText ("cardtype." + cardType);
		} else {
			nameText.GetComponent<tk2dTextMesh> ().text = string.Empty;
		}
		nameText.GetComponent<tk2dTextMesh> ().Commit ();

		DisplayValues ();
		ActivateCard ();
		SetAlpha (1f);
		ShowFace (true);

		// The special particle is asked for by the caller before each setup; a card set up without
		// it stops the particle it may still carry from an earlier use.
		if (specialParticle) {
			if (!particle) {
				particle = Instantiate (Resources.Load ("specialCardParticle")) as GameObject;
				particle.transform.parent = gameObject.transform;
				particle.transform.localScale = new Vector3 (1, 1, 1);
				particle.transform.localPosition = new Vector3 (0, 0, 0);
			}
			particle.GetComponent<ParticleSystem> ().emissionRate = 6f;
			specialParticle = false;
		} else if (particle) {
			particle.GetComponent<ParticleSystem> ().emissionRate = 0;
		}
	}

	/// <summary>
	/// The value an ability card comes with: the damage of swipe, stab and leech, the health of shield,
	/// the cards faith doubles and heist returns, what buff adds, and the gold headhunt pays per
	/// counted kill. The other abilities have none.
	/// </summary>
	int GetAbilityValue (string type) {
		switch (type) {
		case "swipe":
		case "stab":
			return 5;
		case "leech":
			return 8;
		case "shield":
			return 5;
		case "faith":
			return 3;
		case "heist":
			return 3;
		case "buff":
			return 3;
		case "headhunt":
			return 3;
		}
		return 0;
	}

	public void DisplayValues () {
		numberTop.GetComponent<tk2dTextMesh> ().text = amount.ToString ();
		numberTop.GetComponent<tk2dTextMesh> ().Commit ();
	}

	/// <summary>
	/// A headhunt card shows what it pays now: its value times the kills counted so far
	/// (gameController.headhuntAmount), as CoHeadhunt pays it.
	/// </summary>
	public void UpdateHeadHuntAmount () {
		int headhuntAmount = GameObject.Find ("GameController").GetComponent<gameController> ().headhuntAmount;
		numberTop.GetComponent<tk2dTextMesh> ().text = "$" + (amount * headhuntAmount);
		numberTop.GetComponent<tk2dTextMesh> ().Commit ();
	}

	/// <summary>
	/// Same stacking as the player card: shadow below, the card on layer, the trap mark and the
	/// special particle above it, then the icon and texts on top. The parts span layer - 1 to
	/// layer + 2, inside the gap of 6 or 10 the controllers leave between cards.
	/// </summary>
	public void MoveCardToLayer (int layer) {
		gameObject.GetComponent<tk2dSprite> ().SortingOrder = layer;
		shadow.GetComponent<tk2dSprite> ().SortingOrder = layer - 1;
		trapIcon.GetComponent<tk2dSprite> ().SortingOrder = layer + 1;
		iconTop.GetComponent<tk2dSprite> ().SortingOrder = layer + 2;
		numberTop.GetComponent<tk2dTextMesh> ().SortingOrder = layer + 2;
		nameText.GetComponent<tk2dTextMesh> ().SortingOrder = layer + 2;
		if (particle) {
			particle.GetComponent<SortingLayerExposed> ().order = layer + 1;
			particle.GetComponent<SortingLayerExposed> ().UpdateOrder ();
		}
	}

	public void EnableShadow () {
		shadow.SetActive (true);
	}

	public void DisableShadow () {
		shadow.SetActive (false);
	}

	public void Hit () {
		iTween.PunchScale (gameObject, iTween.Hash ("x", -0.4f, "y", -0.4f, "z", -0.4f, "time", 1));
	}

	/// <summary>
	/// Fades the card out over 0.3 s; the callers despawn or reuse it afterwards. With move the
	/// card leaves the table as the player card does: it floats up 40 units and tilts to a random
	/// angle from 15 to -15 as it fades. Without, it fades where it is (a sold card over the shop,
	/// a used weapon or ability, a picked card in the constructed list).
	/// </summary>
	public void FadeOut (bool move) {
		if (move) {
			iTween.MoveTo (gameObject, iTween.Hash ("y", transform.localPosition.y + 40, "islocal", true, "time", 0.3f));
			iTween.RotateTo (gameObject, iTween.Hash ("z", Random.Range (15, -15), "islocal", true, "time", 0.3f));
		}
		if (particle) {
			particle.GetComponent<ParticleSystem> ().emissionRate = 0;
		}
		TweenAlpha (0f);
	}

	public void FadeIn () {
		TweenAlpha (1f);
	}

	/// <summary>
	/// Shows the card as FadeOut leaves it, at once: a card of the constructed list that already
	/// sits in a slot.
	/// </summary>
	public void MakeCardTransparent () {
		SetAlpha (0f);
	}

	/// <summary>
	/// A used-up card (a drunk potion, cashed coins, a spent equip) stays on the table greyed out
	/// until its room is cleared. ActivateCard gives it its colour back.
	/// </summary>
	public void DeactivateCard () {
		SetShade (0.5f);
	}

	public void ActivateCard () {
		SetShade (1f);
	}

	/// <summary>
	/// The card stays on the table but no longer holds its room (CoCheckIfRoomIsComplete does not
	/// count it); it shows the trap over it.
	/// </summary>
	public void Trap () {
		isTrapped = true;
		trapIcon.SetActive (true);
	}

	/// <summary>
	/// A dealt card is shown face down until FlipVisible turns it over.
	/// </summary>
	public void DisplayBack () {
		ShowFace (false);
	}

	/// <summary>
	/// Turns the card face up where it has landed (target: its slot, or the card itself where it is
	/// shown in the middle of the table) and brings it to full size: it narrows to nothing, shows
	/// its face and widens again, 0.3 s in all.
	/// </summary>
	public void FlipVisible (GameObject target) {
		// The slot and the card share the table as parent, as the callers' moves take them; the
		// card keeps its z.
		transform.localPosition = new Vector3 (target.transform.localPosition.x, target.transform.localPosition.y, transform.localPosition.z);
		StartCoroutine (CoFlip (true));
	}

	/// <summary>
	/// Turns the card face down (before it goes into the shop or back under the deck), keeping its
	/// size.
	/// </summary>
	public void HideCard () {
		StartCoroutine (CoFlip (false));
	}

	IEnumerator CoFlip (bool face) {
		Vector3 scale = transform.localScale;
		if (face) {
			scale = new Vector3 (1, 1, 1);
		}

		iTween.ScaleTo (gameObject, iTween.Hash ("x", 0, "islocal", true, "easeType", "easeInQuad", "time", 0.15f));
		yield return new WaitForSeconds (0.15f);

		ShowFace (face);
		iTween.ScaleTo (gameObject, iTween.Hash ("x", scale.x, "y", scale.y, "z", scale.z, "islocal", true, "easeType", "easeOutQuad", "time", 0.15f));
	}

	/// <summary>
	/// A card held in a hand shows its icon and value in its upper corner on that hand's side,
	/// where gameController's poison places the icon for the left hand.
	/// </summary>
	public void DisplayEquip (string side) {
		float x = -93;
		if (side == "right") {
			x = 93;
		}
		iconTop.transform.localPosition = new Vector3 (x, 167, iconTopPos.z);
		numberTop.transform.localPosition = iconTop.transform.localPosition + (numberTopPos - iconTopPos);
	}

	/// <summary>
	/// Face: the card's picture with its icon and value, and its name for an ability card (an
	/// ability without a value shows none). Back: the card back alone.
	/// </summary>
	void ShowFace (bool face) {
		if (face) {
			gameObject.GetComponent<tk2dSprite> ().SetSprite (faceSprite);
		} else {
			gameObject.GetComponent<tk2dSprite> ().SetSprite ("cardBack");
		}
		iconTop.SetActive (face);
		numberTop.SetActive (face && (!specialCard || amount > 0));
		nameText.SetActive (face && specialCard);
	}

	tk2dSprite[] GetSprites () {
		return new tk2dSprite[] {
			gameObject.GetComponent<tk2dSprite> (),
			iconTop.GetComponent<tk2dSprite> (),
			trapIcon.GetComponent<tk2dSprite> (),
			shadow.GetComponent<tk2dSprite> ()
		};
	}

	tk2dTextMesh[] GetTextMeshs () {
		return new tk2dTextMesh[] {
			numberTop.GetComponent<tk2dTextMesh> (),
			nameText.GetComponent<tk2dTextMesh> ()
		};
	}

	void SetAlpha (float alpha) {
		foreach (tk2dSprite spr in GetSprites ()) {
			spr.color = new Color (spr.color.r, spr.color.g, spr.color.b, alpha);
		}
		foreach (tk2dTextMesh txm in GetTextMeshs ()) {
			txm.color = new Color (txm.color.r, txm.color.g, txm.color.b, alpha);
		}
	}

	void TweenAlpha (float alpha) {
		foreach (tk2dSprite spr in GetSprites ()) {
			HOTween.To (spr, 0.3f, new TweenParms ().Prop ("color", new Color (spr.color.r, spr.color.g, spr.color.b, alpha), false));
		}
		foreach (tk2dTextMesh txm in GetTextMeshs ()) {
			HOTween.To (txm, 0.3f, new TweenParms ().Prop ("color", new Color (txm.color.r, txm.color.g, txm.color.b, alpha), false));
		}
	}

	// Each part's own colour times shade, keeping its alpha. The shadow keeps its colour; only its
	// alpha follows the card.
	void SetShade (float shade) {
		tk2dSprite[] sprites = GetSprites ();
		for (int i = 0; i < sprites.Length; i++) {
			if (sprites [i].gameObject != shadow) {
				sprites [i].color = new Color (spriteColors [i].r * shade, spriteColors [i].g * shade, spriteColors [i].b * shade, sprites [i].color.a);
			}
		}
		tk2dTextMesh[] textMeshs = GetTextMeshs ();
		for (int i = 0; i < textMeshs.Length; i++) {
			textMeshs [i].color = new Color (textColors [i].r * shade, textColors [i].g * shade, textColors [i].b * shade, textMeshs [i].color.a);
		}
	}
}
