/*
 * Runs the scripted tutorial and turns taps, long presses and finger-downs into game actions. A
 * finger-up while canAdvancedTutorial is set first handles a few steps directly, then clears the
 * flag and starts NextTutorialStep, which switches on tutorialStep to fade out the old bubble,
 * show the next one with highlights, and usually set the next step number and re-arm the flag.
 * Drag steps instead set cardAllowedToDrag and canTap and leave tutorialStep unchanged. Only one
 * bubble is held in the shared tutorialBubble field, so callers wait 0.6 s between removing one
 * bubble and creating the next. EndTutorial stores the "normal" game mode and restarts.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;

public partial class gameController : MonoBehaviour {


	/// <summary>
	/// Builds a bubble sized to its text and stores it in tutorialBubble, replacing any earlier
	/// reference, so the previous bubble must be removed first. The bubble is placed 40 units above
	/// its target, then bounces down and fades in over 0.5 s.
	/// </summary>
	private void CreateTutorialBubble(string text, float xPos, float yPos) {


		tutorialBubble = Instantiate(Resources.Load("tutorialBubble")) as GameObject;


		tutorialBubble.transform.parent = tableObj.transform;
		tutorialBubble.transform.localScale = new Vector3(1f, 1f, 1f);
		tutorialBubble.name = "tutorialBubble";

		tk2dTextMesh textMesh = tutorialBubble.transform.FindChild("text").GetComponent<tk2dTextMesh>();
		tk2dSlicedSprite bubbleSprite = tutorialBubble.GetComponent<tk2dSlicedSprite>();

		// Draws the bubble above everything currently on the table, with the text one layer above
		// the bubble.
		bubbleSprite.SortingOrder = GetNextHighestSortLayer();
		textMesh.SortingOrder = bubbleSprite.SortingOrder + 1;

		textMesh.text = text;
		// The estimated bounds come from the text mesh itself, so the bubble tracks any localized
		// string length.
		Bounds bounds = textMesh.GetEstimatedMeshBoundsForString(text);

		// Padding is 110 on each axis; for example, text with extents 100 by 20 gives a 310 by 150
		// bubble, and the text is shifted to x = -100 + 15 = -85 so it starts near the left edge.
		bubbleSprite.dimensions = new Vector2((bounds.extents.x * 2)+110, (bounds.extents.y * 2)+110);
		textMesh.gameObject.transform.localPosition = new Vector3(-bounds.extents.x + 15, textMesh.gameObject.transform.localPosition.y, textMesh.gameObject.transform.localPosition.z);

		tutorialBubble.transform.localPosition = new Vector3(xPos, yPos, 0);

		// Both colours start at alpha 0 so the HOTween fades below have something to raise; RGB is
		// kept as authored.
		bubbleSprite.color = new Color(bubbleSprite.color.r, bubbleSprite.color.g, bubbleSprite.color.b, 0f); 
		textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0f); 

		// Lifted 40 units here so the MoveTo can drop it back onto the requested yPos.
		tutorialBubble.transform.localPosition = new Vector3(tutorialBubble.transform.localPosition.x, tutorialBubble.transform.localPosition.y + 40, tutorialBubble.transform.localPosition.z);
		iTween.MoveTo (tutorialBubble, iTween.Hash ("y", tutorialBubble.transform.localPosition.y - 40, "islocal", true, "easeType", "easeOutBounce", "time", .5f));

		HOTween.To(bubbleSprite, 0.5f, new TweenParms().Prop("color", new Color(bubbleSprite.color.r, bubbleSprite.color.g, bubbleSprite.color.b, 1f)));
		HOTween.To(textMesh, 0.5f, new TweenParms().Prop("color", new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 1f)));


	}

	/// <summary>
	/// Returns at once; the actual destroy happens 0.5 s later inside the coroutine.
	/// </summary>
	private void RemoveTutorialBubble() {
		StartCoroutine(CoRemoveTutorialBubble());

	}

	/// <summary>
	/// The sprite and text are fetched when the coroutine starts, but Destroy reads tutorialBubble
	/// again after 0.5 s. A bubble created within that window would therefore be the one destroyed,
	/// which is why every caller waits at least 0.6 s before creating the next.
	/// </summary>
	private IEnumerator CoRemoveTutorialBubble() {

		tk2dSlicedSprite tutorialBubbleSprite = tutorialBubble.GetComponent<tk2dSlicedSprite>();
		tk2dTextMesh tutorialBubbleText = tutorialBubble.transform.FindChild("text").GetComponent<tk2dTextMesh>();

		HOTween.To(tutorialBubbleSprite, 0.5f, new TweenParms().Prop("color", new Color(tutorialBubbleSprite.color.r, tutorialBubbleSprite.color.g, tutorialBubbleSprite.color.b, 0f)));
		HOTween.To(tutorialBubbleText, 0.5f, new TweenParms().Prop("color", new Color(tutorialBubbleText.color.r, tutorialBubbleText.color.g, tutorialBubbleText.color.b, 0f)));

		yield return new WaitForSeconds(0.5f);
		Destroy(tutorialBubble);


	}

	/// <summary>
	/// Tweens the card to the slot's local position in 0.2 s and waits for it. The equip slot gets
	/// no equip display; the left-hand slot shows "left", and any other slot shows "right".
	/// </summary>
	private IEnumerator MoveCardToSlot(GameObject card, GameObject slot) {
		
		iTween.MoveTo (card, iTween.Hash ("x", slot.transform.localPosition.x, "y", slot.transform.localPosition.y, "easeType", "easeOutQuad", "islocal", true, "time", .2f));
		yield return new WaitForSeconds(.2f);
		if (slot != playerEquipHandButton) {
			if (slot == playerLeftHandButton) {
				card.GetComponent<cardData>().DisplayEquip("left");
			} else {
				card.GetComponent<cardData>().DisplayEquip("right");
			}
		}
	}

	/// <summary>
	/// Sends a dropped card back to the local x and y it was picked up at, as constructedController
	/// does. Taps stay blocked for 0.25 s, just longer than the 0.2 s tweens, so the card cannot be
	/// grabbed mid-flight; they come back afterwards, which is what the drop paths that cleared
	/// canTap before falling back here rely on.
	/// </summary>
	private IEnumerator MoveCardToOrgPosition(GameObject card, float x, float y) {

		canTap = false;
		iTween.MoveTo (card, iTween.Hash ("x", x, "y", y, "islocal", true, "easeType", "easeOutQuad", "time", .2f));
		iTween.ScaleTo (card, iTween.Hash ("x", 1f, "y", 1f, "islocal", true, "easeType", "easeOutQuad", "time", .2f));

		yield return new WaitForSeconds(.25f);
		// The held-card reference is cleared only after the tweens finish.
		cardTapedOn = null;
		canTap = true;
	}

	/// <summary>
	/// canTap is cleared on entry, so input stays blocked until a step re-enables it. A
	/// tutorialStep value with no case here, such as 2, 32 or 38, leaves canTap false and does
	/// nothing else.
	/// </summary>
	private IEnumerator NextTutorialStep() {
		canTap = false;

		switch(tutorialStep) {
		// Bubble text keys run one ahead of the step number from here on; for example, step 1
		// shows "tutorial.step2" and moves to step 2.
		case 1:
			
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step2"), 0, -430);
			tutorialStep = 2;
			yield return new WaitForSeconds(.6f);
			// Dialogue uses the "alchiShuffle" sound only for dealer 1 with energy saving off; any
			// other dealer or setting uses "hoerniShuffle".
			firstShuffle = false;
			keeper.PlayAnimation("shuffleStart");
			if (activeDealer == 1 && !ObscuredPrefs.GetBool("energySave")) {
				audioPlayer.PlaySound("alchiShuffle");
			} else {
				audioPlayer.PlaySound("hoerniShuffle");
			}
			yield return new WaitForSeconds(1.5f);
			keeper.PlayAnimation("idle");
			canAdvancedTutorial = true;
			GA.API.Design.NewEvent("tutorial:Step2");
			break;

		// Reached when a finger-up at step 2 sets tutorialStep to 99. The step number is left at
		// 99, so the next finger-up at 99 resets it to 2 and deals the cards.
		case 99:
			RemoveTutorialBubble();
			RemoveAllCardHighlights(true);
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step99"), 0, -430);
			yield return new WaitForSeconds(.6f);
			CreateHighlightAt(scalerObj, GetNextHighestSortLayer());
			canAdvancedTutorial = true;
			GA.API.Design.NewEvent("tutorial:Step99");
			break;

		case 3:
			RemoveTutorialBubble();
			RemoveAllCardHighlights(true);
			yield return new WaitForSeconds(.6f);
			CreateHighlightAt(playerLeftHandButton, GetNextHighestSortLayer());
			CreateHighlightAt(playerRightHandButton, GetNextHighestSortLayer());
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step4"), 0, -212);
			canAdvancedTutorial = true;
			tutorialStep = 4;
			GA.API.Design.NewEvent("tutorial:Step4");
			break;

		case 4:
			RemoveTutorialBubble();
			RemoveAllCardHighlights(true);
			yield return new WaitForSeconds(.6f);
			CreateHighlightAt(playerEquipHandButton, GetNextHighestSortLayer());
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step5"), 0, -212);
			canAdvancedTutorial = true;
			tutorialStep = 5;
			GA.API.Design.NewEvent("tutorial:Step5");
			break;

		case 5:
			RemoveTutorialBubble();
			RemoveAllCardHighlights(true);
			yield return new WaitForSeconds(.6f);
			
			// Fixed sort layer 15 with delays of 0.15, 0.1 and 0.05 s makes the four slot
			// highlights appear in a quickening cascade.
			CreateHighlightAt(slot0, 15);
			yield return new WaitForSeconds(.15f);
			CreateHighlightAt(slot1, 15);
			yield return new WaitForSeconds(.1f);
			CreateHighlightAt(slot2, 15);
			yield return new WaitForSeconds(.05f);
			CreateHighlightAt(slot3, 15);
			
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step6"), 0, 90);
			canAdvancedTutorial = true;
			tutorialStep = 6;
			GA.API.Design.NewEvent("tutorial:Step6");
			break;

		case 6:
			RemoveTutorialBubble();
			RemoveAllCardHighlights(true);
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble (LanguageManager.GetText("tutorial.step7"), 0, 170);
			canAdvancedTutorial = true;
			tutorialStep = 7;
			GA.API.Design.NewEvent("tutorial:Step7");
			break;

		case 7:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			// Dealing runs as its own coroutine while this one waits 2 s. canTap is cleared again
			// afterwards, so anything that set it during the wait does not carry into step 8.
			StartCoroutine(CoDealCards());
			yield return new WaitForSeconds(2f);
			canTap = false;
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step8"), 0, 205);
			canAdvancedTutorial = true;
			tutorialStep = 8;
			GA.API.Design.NewEvent("tutorial:Step8");
			break;

		case 8:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble (LanguageManager.GetText("tutorial.step9"), 0, -212f);
			CreateHighlightAt (playerLeftHandButton, GetNextHighestSortLayer ());
			CreateHighlightAt (playerRightHandButton, GetNextHighestSortLayer ());
			canAdvancedTutorial = true;
			tutorialStep = 9;
			GA.API.Design.NewEvent("tutorial:Step9");

			break;

		case 9:
			// Steps 9, 10, 11, 15, 17, 18, 19, 28, 33 and 34 set no tutorialStep and no
			// canAdvancedTutorial. They only allow dragging one named card, so they cannot be
			// advanced by a plain tap.
			currentHighlightSlot = playerEquipHandButton;
			RemoveAllCardHighlights ();
			RemoveTutorialBubble ();
			yield return new WaitForSeconds (.6f);
			CreateTutorialBubble (LanguageManager.GetText("tutorial.step10"), 0, 190);
			// The dragged card's highlight sits five layers above the next free layer, and the
			// target slot's highlight sits one below it, so the card's glow draws over the slot's
			// glow.
			CreateHighlightAt (playCards[0], GetNextHighestSortLayer () + 5);
			CreateHighlightAt (playerLeftHandButton, GetNextHighestSortLayer () - 1);
			cardAllowedToDrag = playCards[0];
			canTap = true;
			GA.API.Design.NewEvent("tutorial:Step10");
			break;
			
		case 10:
			RemoveTutorialBubble ();
			yield return new WaitForSeconds (.6f);
			CreateTutorialBubble (LanguageManager.GetText("tutorial.step11"), 0, 190);
			CreateHighlightAt (playCards[1], GetNextHighestSortLayer () + 5);
			CreateHighlightAt (playerRightHandButton, GetNextHighestSortLayer () - 1);
			cardAllowedToDrag = playCards[1];
			canTap = true;
			GA.API.Design.NewEvent("tutorial:Step11");
			break;
		
		
		case 11:
			RemoveTutorialBubble ();
			yield return new WaitForSeconds (.6f);
			CreateTutorialBubble (LanguageManager.GetText("tutorial.step12"), 0, 190);
			CreateHighlightAt (playCards[3], GetNextHighestSortLayer () + 5);
			CreateHighlightAt (playerEquipHandButton, GetNextHighestSortLayer () - 1);
			cardAllowedToDrag = playCards[3];
			canTap = true;
			GA.API.Design.NewEvent("tutorial:Step12");
			break;

		// Unlike its neighbours, step 12 does not remove a bubble before creating one.
		case 12:
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step13"), 0, 215);
			CreateHighlightAt(leftHand, GetNextHighestSortLayer() + 5);
			CreateHighlightAt(rightHand, GetNextHighestSortLayer() + 5);
			canAdvancedTutorial = true;
			tutorialStep = 13;
			GA.API.Design.NewEvent("tutorial:Step13");

			break;

		case 13:
			RemoveTutorialBubble();
			currentHighlightSlot = leftHand;
			RemoveAllCardHighlights();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step14"), 0, 190);
			canAdvancedTutorial = true;
			tutorialStep = 14;
			GA.API.Design.NewEvent("tutorial:Step14");

			break;

		case 14:
			// The 3 s wait gives the room check that the finger-up at step 14 started time to run
			// before the next bubble appears.
			yield return new WaitForSeconds(3f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step15"), 0, 190);
			CreateHighlightAt(playCards[0], GetNextHighestSortLayer() + 5);
			CreateHighlightAt(playCards[1], GetNextHighestSortLayer() + 5);
			canAdvancedTutorial = true;
			tutorialStep = 15;
			GA.API.Design.NewEvent("tutorial:Step15");

			break;

		case 15:
			RemoveTutorialBubble();
			currentHighlightSlot = leftHand;
			RemoveAllCardHighlights();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble (LanguageManager.GetText("tutorial.step16"), 0, 190);
			CreateHighlightAt (leftHand, GetNextHighestSortLayer () + 5);
			CreateHighlightAt (playCards[0], GetNextHighestSortLayer () - 1);
			cardAllowedToDrag = leftHand;
			canTap = true;
			GA.API.Design.NewEvent("tutorial:Step16");

			break;

		case 16:
			yield return new WaitForSeconds(2.5f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step17"), 0, 190);
			CreateHighlightAt(playerCard, GetNextHighestSortLayer() + 5);
			CreateHighlightAt(rightHand, GetNextHighestSortLayer() + 5);

			canAdvancedTutorial = true;
			tutorialStep = 17;
			GA.API.Design.NewEvent("tutorial:Step17");

			break;

		case 17:
			RemoveTutorialBubble();
			currentHighlightSlot = rightHand;
			RemoveAllCardHighlights();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step18"), 0, 190);

			CreateHighlightAt(playCards[1], GetNextHighestSortLayer() + 5);
			CreateHighlightAt(playerRightHandButton, GetNextHighestSortLayer() - 1);
			cardAllowedToDrag = playCards[1];
			canTap = true;

			GA.API.Design.NewEvent("tutorial:Step18");
			break;

			// Like step 16 at 2.5 s, step 19 at 2 s and step 22 at 2.5 s, this step only waits
			// before speaking and removes no bubble first.
			case 18:

			yield return new WaitForSeconds(2.5f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step19"), 0, 190);
			CreateHighlightAt(equip, GetNextHighestSortLayer() + 5);
			CreateHighlightAt(playerRightHandButton, GetNextHighestSortLayer() - 1);
			cardAllowedToDrag = equip;
			canTap = true;

			GA.API.Design.NewEvent("tutorial:Step19");
			break;

		case 19:
			yield return new WaitForSeconds(2f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step20"), 0, 190);
			CreateHighlightAt(playCards[2], GetNextHighestSortLayer() + 5);
			CreateHighlightAt(playerLeftHandButton, GetNextHighestSortLayer() - 1);
			CreateHighlightAt(playerEquipHandButton, GetNextHighestSortLayer() - 1);
			cardAllowedToDrag = playCards[2];
			canTap = true;

			GA.API.Design.NewEvent("tutorial:Step20");
			break;

		case 20:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step21"), 0, -215);
			canAdvancedTutorial = true;
			tutorialStep = 21;

			GA.API.Design.NewEvent("tutorial:Step21");
			break;

		case 21:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step22"), 0, -215);
			canAdvancedTutorial = true;
			tutorialStep = 22;

			GA.API.Design.NewEvent("tutorial:Step22");
			break;

		case 22:
			yield return new WaitForSeconds(2.5f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step23"), 0, 150);
			canAdvancedTutorial = true;
			tutorialStep = 23;

			GA.API.Design.NewEvent("tutorial:Step23");
			break;

		// tutorialStep is set to 24 right away, but canAdvancedTutorial is only re-armed after the
		// deck banner animation and display update finish. Taps during that time cannot skip
		// ahead.
		case 23:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step24"), 0, -710);
			tutorialStep = 24;
			GA.API.Design.NewEvent("tutorial:Step24");
			textDeck.SetActive(true);
			knifeIcon.SetActive(true);
			deckBg.SetActive(true);
			maskAnim.SetActive(true);

			// banderoleOpen makes the open animation and mask slide happen once; maskAnim is
			// destroyed after its 0.9 s tween.
			if (!banderoleOpen) {
				GameObject.Find("deckAnim").GetComponent<tk2dSpriteAnimator>().Play("open");
				banderoleOpen = true;
				iTween.MoveTo (GameObject.Find("maskAnim"), iTween.Hash ("x", -168, "y", -164, "islocal", true, "easeType", "easeInQuad", "time", .9f));

				yield return new WaitForSeconds(.9f);
				Destroy(GameObject.Find("maskAnim"));
			}
			yield return new WaitForSeconds(.1f);
			UpdateDeckDisplay();
			canAdvancedTutorial = true;
			break;

		case 24:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step25"), 0, -710f);
			canAdvancedTutorial = true;
			tutorialStep = 25;
			GA.API.Design.NewEvent("tutorial:Step25");
			break;

		case 25:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step26"), 0, -710f);
			canAdvancedTutorial = true;
			tutorialStep = 26;
			GA.API.Design.NewEvent("tutorial:Step26");
			CreateHighlightAt(GameObject.Find("deckBg"), GetNextHighestSortLayer());
			break;

		case 26:
			RemoveTutorialBubble();
			// The 4 s wait follows the room skip that the finger-up at step 26 started. The shop
			// box then slides in over 1 s.
			yield return new WaitForSeconds(4f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step27"), 0, -710f);
			canAdvancedTutorial = true;
			tutorialStep = 27;
			GA.API.Design.NewEvent("tutorial:Step27");
			iTween.MoveTo(shopboxObj, iTween.Hash ("x", 460, "y", -855, "islocal", true, "easeType", "easeOutQuad", "time", 1f));
			break;

		case 27:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step28"), 0, -710f);
			canAdvancedTutorial = true;
			tutorialStep = 28;
			GA.API.Design.NewEvent("tutorial:Step28");
			break;

		case 28:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step29"), 0, -710f);
			// The discard highlight uses fixed layer 5, and three cards are added to
			// cardsAllowedToDrag, which allows several cards at once instead of the single
			// cardAllowedToDrag.
			CreateHighlightAt(discard, 5);
			CreateHighlightAt(playCards[3], GetNextHighestSortLayer() + 5);
			CreateHighlightAt(playCards[1], GetNextHighestSortLayer() + 5);
			CreateHighlightAt(playCards[0], GetNextHighestSortLayer() + 5);
			cardsAllowedToDrag.Add(playCards[0]);
			cardsAllowedToDrag.Add(playCards[1]);
			cardsAllowedToDrag.Add(playCards[3]);
			canTap = true;
			GA.API.Design.NewEvent("tutorial:Step29");
			break;

		case 29:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step30"), 0, -710f);
			canAdvancedTutorial = true;
			tutorialStep = 30;
			GA.API.Design.NewEvent("tutorial:Step30");
			break;

		case 30:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step31"), 0, -710f);
			canAdvancedTutorial = true;
			tutorialStep = 31;
			GA.API.Design.NewEvent("tutorial:Step31");
			break;

		case 31:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step32"), 0, -710f);
			canAdvancedTutorial = true;
			// Step 32 keeps canTap false but leaves canAdvancedTutorial true; OnLongPress then
			// moves the step to 33 and waits for a finger-up.
			canTap = false;
			// highlightCreated stops a second highlight from stacking on playCards[2] if step 31
			// runs again.
			if (!highlightCreated) {
				CreateHighlightAt(playCards[2], GetNextHighestSortLayer() + 5);
				highlightCreated = true;
			}
			tutorialStep = 32;
			GA.API.Design.NewEvent("tutorial:Step32");
			break;

		// Reached from the finger-up that follows the long press. canAdvancedTutorial is still
		// true, 33 has no finger-up case, and it is not 32, so the flag is cleared and this case
		// runs.
		case 33:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step33"), 158, 140);
			CreateHighlightAt(playerLeftHandButton, GetNextHighestSortLayer() - 1);
			cardAllowedToDrag = playCards[2];
			canTap = true;
			GA.API.Design.NewEvent("tutorial:Step33");
			break;

		case 34:
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step34"), 0, 140);
			CreateHighlightAt(playCards[0], GetNextHighestSortLayer());
			CreateHighlightAt(leftHand, GetNextHighestSortLayer() + 5);
			cardAllowedToDrag = leftHand;
			canTap = true;
			GA.API.Design.NewEvent("tutorial:Step34");
			break;

		// Step numbers and text keys line up again from here; for example, step 35 shows
		// "tutorial.step35" but moves to 36. The chain ends at 38, which OnFingerUp handles.
		case 35:
			yield return new WaitForSeconds(3f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step35"), 0, -710f);
			canAdvancedTutorial = true;
			tutorialStep = 36;
			GA.API.Design.NewEvent("tutorial:Step35");
			break;

		case 36:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step36"), 0, -710f);
			canAdvancedTutorial = true;
			tutorialStep = 37;
			GA.API.Design.NewEvent("tutorial:Step36");
			break;

		case 37:
			RemoveTutorialBubble();
			yield return new WaitForSeconds(.6f);
			CreateTutorialBubble(LanguageManager.GetText("tutorial.step37"), 0, -710f);
			canAdvancedTutorial = true;
			tutorialStep = 38;
			GA.API.Design.NewEvent("tutorial:Step37");
			break;


		}
	}

	/// <summary>
	/// Handles every finger release, in this order: restore the drag tolerance, check for a room
	/// skip, close any tooltip, then advance the tutorial.
	/// </summary>
	private void OnFingerUp (FingerUpEvent e)
	{
		// A raised tolerance (1 while a tooltip is open, 0.3 from OnFingerDown on a special card)
		// goes back to 0.15.
		if (gameObject.GetComponent<DragRecognizer>().MoveTolerance > 0.15f) {
			gameObject.GetComponent<DragRecognizer>().MoveTolerance = 0.15f;
		}
		// A room skip needs canTap, canSkip, the deck button and a game mode other than
		// "tutorial". canSkip is cleared first so a second tap cannot start another skip.
		if (canTap) {

			GameObject tappedObject = e.Selection;

			if (canSkip && tappedObject == deckButton && ObscuredPrefs.GetString("gameMode") != "tutorial") {
				canSkip = false;
				audioPlayer.PlaySounds(new string[] { "button1", "button2" });
				UpdateDeckDisplay();
				StartCoroutine(CoSkipRoom());
			}
		}

		// Any release closes an open tooltip, whatever was tapped.
		if (tooltip) {
			RemoveToolTip();
		}

		if (canAdvancedTutorial) {
			switch (tutorialStep) {

			
			// Steps 99 and 2 toggle: a tap at 2 switches to 99, so NextTutorialStep shows the
			// step-99 bubble. A tap at 99 switches back to 2 and deals the cards, and then
			// NextTutorialStep finds no case for 2.
			case 99:
				RemoveTutorialBubble();
				RemoveAllCardHighlights(true);
				tutorialStep = 2;
				StartCoroutine(CoDealCards());

			
			break;

			case 2:
				RemoveTutorialBubble();
				RemoveAllCardHighlights(true);
				tutorialStep = 99;
				break;

			// At steps 14 and 22 the room completion check starts in parallel with
			// NextTutorialStep, whose delayed cases wait before showing their bubble.
			case 14:
				RemoveTutorialBubble();
				canGoToNextRoom = true;
				StartCoroutine(CoCheckIfRoomIsComplete());
				break;

			case 22:
				RemoveTutorialBubble();
				canGoToNextRoom = true;
				StartCoroutine(CoCheckIfRoomIsComplete());
				break;

			case 26:
				RemoveTutorialBubble();
						RemoveAllCardHighlights(true);
						StartCoroutine(CoSkipRoom());
						break;

			// EndTutorial is started, and NextTutorialStep still runs afterwards for step 38,
			// where it has no case.
			case 38:
				RemoveTutorialBubble();
						StartCoroutine(EndTutorial());
						break;
			


			}
			
			// Step 32 is excluded so a plain tap cannot pass it; only OnLongPress moves it on to
			// 33.
			if (tutorialStep != 32) {
				canAdvancedTutorial = false;
				StartCoroutine(NextTutorialStep());
			}
			

		}



	}

	/// <summary>
	/// The game mode is saved as "normal" before RestartGame, so the restarted game no longer
	/// matches the "tutorial" checks in these handlers.
	/// </summary>
	private IEnumerator EndTutorial() {
		GA.API.Design.NewEvent("tutorial:finish");
		ObscuredPrefs.SetString("gameMode", "normal");
		ObscuredPrefs.Save();
		RestartGame();
		
		yield return new WaitForSeconds(.01f);
	}

	/// <summary>
	/// A long press only does something when its gesture ends. In the tutorial it counts only at
	/// step 32 with canAdvancedTutorial set, and it ignores canTap, which step 31 left false. A
	/// tooltip opens only for a special card.
	/// </summary>
	private void OnLongPress(LongPressGesture gesture) { 
		if (ObscuredPrefs.GetString("gameMode") == "tutorial" && canAdvancedTutorial && tutorialStep == 32) {
			if (gesture.State == GestureRecognitionState.Ended) {
				tutorialStep = 33;
				cardHoldOn = gesture.Selection;
				if (cardHoldOn.GetComponent<cardData>().specialCard) {
					CreateToolTip();
				}
			}
		} else if (canTap && gesture.State == GestureRecognitionState.Ended && ObscuredPrefs.GetString("gameMode") != "tutorial") {
			cardHoldOn = gesture.Selection;
			if (cardHoldOn && cardHoldOn.GetComponent<cardData>() && cardHoldOn.GetComponent<cardData>().specialCard) {
				CreateToolTip();
			}
		}
	}

	/// <summary>
	/// Pressing a special card raises the drag tolerance to 0.3 so more finger movement is allowed
	/// before a drag starts, letting a long press for its tooltip succeed. OnFingerUp lowers it
	/// back to 0.15.
	/// </summary>
	private void OnFingerDown(FingerDownEvent e)
	{
		if(e.Selection && e.Selection.gameObject.tag == "card" && e.Selection.gameObject.GetComponent<cardData>().specialCard) {
			gameObject.GetComponent<DragRecognizer>().MoveTolerance = 0.3f;
		}
	}
}
