/*
 * Handles every drag of a card in the game scene. The gesture library calls OnDrag once per phase,
 * and the phases share their state through fields such as cardTapedOn, offSet, the pickup position
 * and the canTap, canDrag and canPlacesCard flags. Started picks the card up; Updated moves it
 * after the finger and, outside the tutorial, marks valid targets; Ended decides the outcome from
 * the object under the finger. In tutorial mode a switch on tutorialStep accepts one scripted move
 * per step. Accepted drops start a coroutine, first repointing selectedPlayCard to the target
 * where there is one, while refused drops start MoveCardToOrgPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

using CodeStage.AntiCheat.ObscuredTypes;
using System.Text;


public partial class gameController : MonoBehaviour
{
    #region Drag n Drop
    /// <summary>
    /// OnDrag is called once for Started, then once for every frame the finger moves, then once for
    /// Ended. The locals below are fresh on each call, so everything one phase passes to the next
    /// goes through fields. cardTapedOn carries the grabbed object from Started to Ended, and
    /// offSet and the pickup position carry the grab geometry. canDrag and canPlacesCard carry the
    /// decisions made at pickup.
    /// </summary>
    private void OnDrag(DragGesture gesture)
    {
        #region variables
        // cursorPos is used only in Updated, where it is recomputed from the finger on every call,
        // so no value carries over between frames.
        Vector3 cursorPos;
        // drop is set only in Ended, from the object under the finger at release. It is compared
        // by reference against buttons, hand cards, the equipped card and play cards.
        GameObject drop;
        // In normal play, currentSlotLayer is computed once per Updated call as one below the
        // dragged card's SortingOrder. It is then passed to every CreateHighlightAt of that call.
        int currentSlotLayer;
        // allCards is filled only in Updated, for a special card held in a hand, and only the
        // action cases of that same branch read it. Every other path leaves it unassigned.
        List<GameObject> allCards;
        #endregion
        // The mode is read from ObscuredPrefs on every phase of every drag, so a stored mode that
        // changes mid-drag changes which branch handles the next phase. Any value other than
        // "tutorial" takes the normal branch, which judges drops by card type instead of by
        // tutorial step.
        if(ObscuredPrefs.GetString("gameMode") == "tutorial")
        {
            #region droping gesture
            // In the tutorial all three phases sit inside this check. While canTap is false, a
            // release neither judges the drop nor clears cardTapedOn, so the card stays where the
            // last Updated frame left it.
            if (canTap)
            {
            //Then what we're doing in this moment is a tap started.
                if (gesture.Phase == ContinuousGesturePhase.Started)
                {
                    // Grab the card under the finger
                    cardTapedOn = gesture.Selection;
                    // Selection is the object under the finger when the drag starts. It may be
                    // null or an object that is not a card. cardTapedOn keeps it either way, and
                    // the check below decides whether anything is actually picked up.
                    if (cardTapedOn)
                    {
                        // As written, the condition reads as (tagged "card" and equal to
                        // cardAllowedToDrag) or listed in cardsAllowedToDrag. A listed card passes
                        // whatever its tag, while the single allowed card must also carry the
                        // "card" tag. A refused grab sets neither canDrag nor canPlacesCard, so
                        // both keep the values left by the previous drag.
                        if (cardTapedOn.tag == "card" && cardTapedOn == cardAllowedToDrag || cardsAllowedToDrag.Contains(cardTapedOn))
                        {
//All cards allowed to be dragged will move to the next highest layer
                            cardTapedOn.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
                            // A card resting at local z of -1 is pushed to z 12 while dragged.
                            // Other cards compare against this depth, so changing either value
                            // changes what draws on top during a drag.
                            if (cardTapedOn.transform.localPosition.z == -1)
                            {
                                cardTapedOn.transform.localPosition = new Vector3(cardTapedOn.transform.localPosition.x, cardTapedOn.transform.localPosition.y, 12);

                            }
                            // The shadow turned on here is turned off in Ended. That release path
                            // checks for cardData first, because cardTapedOn may be any object.
                            cardTapedOn.GetComponent<cardData>().EnableShadow();
                            // The offset keeps the grab point fixed under the finger, so the card
                            // does not jump to center on the touch position when the drag starts.
                            offSet = cardTapedOn.transform.position - gameCamera.GetComponent<Camera>().ScreenToWorldPoint(gesture.Position);

                            // The local x and y at pickup are the return point for every
                            // MoveCardToOrgPosition call on release. They must be captured before
                            // the card moves.
                            playCardOrgPosX = cardTapedOn.transform.localPosition.x;
                            playCardOrgPosY = cardTapedOn.transform.localPosition.y;
                            // canDrag gates the Updated phase and canPlacesCard gates the Ended
                            // phase. Both are set only when a permitted card is grabbed.
                            canDrag = true;
                            canPlacesCard = true;
//Play sound
                            audioPlayer.PlaySound("cardPickup1");
                        }

                    }
                } //Then what we're doing in this moment is a tap still moving.
                else if (gesture.Phase == ContinuousGesturePhase.Updated)
                {
//We can drag just the card allowed to drag
                    if (canDrag && cardTapedOn == cardAllowedToDrag || cardsAllowedToDrag.Contains(cardTapedOn))
                    {
                        // The finger's screen position is converted with the same camera call used
                        // in Started, so the result is in the same space as offSet.
                        cursorPos = gameCamera.GetComponent<Camera>().ScreenToWorldPoint(gesture.Position);
                        // Adding the pickup offset gives the point where the card should be. With
                        // the card at (100, 50) and the finger first at (90, 40), offSet is (10,
                        // 10), and a finger at (120, 40) aims the card at (130, 50).
                        cursorPos += offSet;
                        // Lerp at 17 * deltaTime moves the card about 17% of the remaining gap per
                        // frame at 60 fps (0.0167 * 17 ≈ 0.28 at 60 fps, so 28%), so it trails the
                        // finger smoothly. Only x and y follow the cursor; z is kept so the sort
                        // depth set at pickup is not lost.
                        cardTapedOn.transform.position = Vector3.Lerp(cardTapedOn.transform.position, new Vector3(cursorPos.x, cursorPos.y, cardTapedOn.transform.position.z), 17 * Time.deltaTime);
                    
                    }
                } //Then what we're doing in this moment is a tap finished.
                else if (gesture.Phase == ContinuousGesturePhase.Ended)
                {
                    // Finger let up or lost
                    if (cardTapedOn)
                    {
                        // cardTapedOn was stored in Started before the permission check, so at
                        // release it may be an object that was never picked up. The cardData test
                        // keeps DisableShadow to cards, while the drop sound plays for any
                        // non-null object.
                        if (cardTapedOn.GetComponent<cardData>())
                        {
                            cardTapedOn.GetComponent<cardData>().DisableShadow();
                        }
//Play drop sound
                        audioPlayer.PlaySound("cardDrop1");
                    }

                    // The dragged card is copied to selectedPlayCard before cardTapedOn is
                    // cleared, because everything below reads only selectedPlayCard.
                    selectedPlayCard = cardTapedOn;

                    // cardTapedOn is cleared at every tutorial release, whatever happens to the
                    // drop. After this the dragged card is reached only through selectedPlayCard,
                    // and on the attack and ability paths that field is later repointed to the
                    // target.
                    cardTapedOn = null;

                    // canDrag is cleared before the drop is judged, so no later Updated frame
                    // moves the card while a placement, attack or return coroutine acts on it.
                    canDrag = false;
//Drop goes to the position of the drop.
                    drop = gesture.Selection;
//All what is happening here is a lot of if then else commands about, where the card can go and can't go. If a card will go to the wrong place, it will just go back to his original place.

                    if (selectedPlayCard && selectedPlayCard == cardAllowedToDrag || cardsAllowedToDrag.Contains(selectedPlayCard))
                    {
                        // Only a released object with cardData is judged. The switch below reads
                        // selectedPlayCard's cardType through GetComponent<cardData>() without
                        // another null test, so this guard keeps those reads valid.
                        if (selectedPlayCard.GetComponent<cardData>())
                        {
                            // When nothing is under the finger at release, drop is null, and the
                            // return at the end of this block sends the card back to its pickup
                            // position.
                            if (drop)
                            {
                                // A drop only counts on a card, a slot or the discard pile. Any
                                // other hit sends the card back to its place.
                                if (drop.GetComponent<cardData>() || drop.tag == "slot" || drop.tag == "discard")
                                {

                                    // canPlacesCard is set at each permitted pickup and cleared by
                                    // the placement paths below. When it is false at release, the
                                    // switch is skipped and the card goes back to where it was
                                    // picked up.
                                    if (canPlacesCard)
                                    {

                                        // tutorialStep selects the single move each scripted step
                                        // accepts. Any other drop returns the card, so the
                                        // tutorial cannot advance out of order.
                                        switch (tutorialStep)
                                        {

                                            // Step 9 accepts exactly one move: a non-monster card
                                            // dropped on the left-hand button while the left hand
                                            // is empty. Dropping on the card itself, on another
                                            // button or on any card sends the card back.
                                            // tutorialStep stays at 9, so the move can be tried
                                            // again.
                                            case 9:
                                                // The object under the finger at release is often
                                                // the dragged card itself, since it sits under the
                                                // finger. That counts as no move, and the card is
                                                // sent back.
                                                if (drop == selectedPlayCard)
                                                {
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                else if (!drop && selectedPlayCard)
                                                {
                                                }
                                                else if (drop == playerLeftHandButton)
                                                {

                                                    // Four checks guard every placement into a hand: the
                                                    // card is not a monster ("M"), the target hand is
                                                    // empty, and the card is in neither hand. For
                                                    // example, the left-hand card dropped back on the
                                                    // left button fails the empty-hand check and is
                                                    // returned.
                                                    if (selectedPlayCard.GetComponent<cardData>().cardType != "M" &&
                                                        leftHand == null &&
                                                        selectedPlayCard != leftHand &&
                                                        selectedPlayCard != rightHand)
                                                    {
                                                        // Both flags are cleared before the coroutine
                                                        // starts, so a second drag cannot begin while the
                                                        // card is being placed. The coroutine or the next
                                                        // step is what re-enables tapping.
                                                        canPlacesCard = false;
                                                        canTap = false;
                                                        // The deck display is refreshed before the placement
                                                        // coroutine starts, the same order that every
                                                        // placement path in this file keeps.
                                                        UpdateDeckDisplay();
                                                        // CoCheckPlayerHand receives the hand button that
                                                        // was hit and the side as the string "left" or
                                                        // "right". Normal play places cards into hands with
                                                        // the same call, so tutorial and normal placements
                                                        // end in the same coroutine.
                                                        StartCoroutine(CoCheckPlayerHand(drop, "left"));


                                                        // Highlights are looked up by tag and removed one by
                                                        // one, so only objects tagged "highlight" are
                                                        // affected.
                                                        foreach (var highlight in GameObject.FindGameObjectsWithTag("highlight"))
                                                        {
                                                            // One CoDestroyHighlight coroutine is started per
                                                            // highlight found, all in the same frame, so they
                                                            // run side by side rather than one after another.
                                                            StartCoroutine(CoDestroyHighlight(highlight));
                                                        }
                                                        // The step number is set before NextTutorialStep
                                                        // starts, so that coroutine sees the new step.
                                                        tutorialStep = 10;
                                                        StartCoroutine(NextTutorialStep());

                                                    }
                                                    else
                                                    {
                                                        // Refused here: a monster, a card already held in
                                                        // either hand, or any card while the left hand is
                                                        // full. tutorialStep is left at 9.
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                }
                                                else
                                                {
                                                    // Any target other than the left-hand button at step
                                                    // 9, such as the right-hand or equip button or a
                                                    // play card, sends the card back.
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                break;
                                            #region step 2
                                            // Step 10 repeats step 9's rules for the right-hand
                                            // button and advances to 11. Unlike step 9, it also
                                            // plays the two card-play sounds.
                                            case 10:
                                                if (drop == selectedPlayCard)
                                                {
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                else if (!drop && selectedPlayCard)
                                                {
                                                }
                                                else if (drop == playerRightHandButton)
                                                {

                                                    // The in-hand checks refuse a card that is already
                                                    // held, for example one in the left hand, so a held
                                                    // card cannot be moved across to the right hand at
                                                    // this step.
                                                    if (selectedPlayCard.GetComponent<cardData>().cardType != "M" &&
                                                        rightHand == null &&
                                                        selectedPlayCard != leftHand &&
                                                        selectedPlayCard != rightHand)
                                                    {
                                                        canPlacesCard = false;
                                                        canTap = false;
                                                        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                        UpdateDeckDisplay();
                                                        // The side string "right" selects the right hand in
                                                        // CoCheckPlayerHand. drop here is always
                                                        // playerRightHandButton, since the branch above
                                                        // compared it.
                                                        StartCoroutine(CoCheckPlayerHand(drop, "right"));



                                                        foreach (var highlight in GameObject.FindGameObjectsWithTag("highlight"))
                                                        {
                                                            StartCoroutine(CoDestroyHighlight(highlight));
                                                        }
                                                        // tutorialStep advances only on an accepted move.
                                                        // Every refused path in this switch leaves it
                                                        // unchanged, so the same step waits for another try.
                                                        tutorialStep = 11;
                                                        StartCoroutine(NextTutorialStep());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                }
                                                else
                                                {
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                break;
                                            #endregion step 2


                                            #region step 3
                                            // Step 11 puts a non-monster card into the empty equip
                                            // slot. This case has no self-drop test like steps 9
                                            // and 10, but a release on the card itself is not the
                                            // equip button, so it still reaches the final return.
                                            case 11:
                                                if (drop == playerEquipHandButton)
                                                {

                                                    if (selectedPlayCard.GetComponent<cardData>().cardType != "M" &&
                                                        equip == null && selectedPlayCard != leftHand&&
                                                        selectedPlayCard != rightHand)
                                                    {
                                                        // Equipping blocks room change until CoCheckEquip
                                                        // completes.
                                                        canGoToNextRoom = false;
                                                        canPlacesCard = false;
                                                        canTap = false;
                                                        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                        UpdateDeckDisplay();
                                                        // CoCheckEquip is started without arguments, unlike
                                                        // CoCheckPlayerHand, which is told the button and
                                                        // the side.
                                                        StartCoroutine(CoCheckEquip());



                                                        foreach (var highlight in GameObject.FindGameObjectsWithTag("highlight"))
                                                        {
                                                            StartCoroutine(CoDestroyHighlight(highlight));
                                                        }
                                                        tutorialStep = 12;
                                                        // From step 11 on, the tutorial bubble is removed
                                                        // before NextTutorialStep starts. Steps 9 and 10 do
                                                        // not call RemoveTutorialBubble.
                                                        RemoveTutorialBubble();
                                                        StartCoroutine(NextTutorialStep());
                                                        
                                                    }
                                                    else
                                                    {
                                                        // Refused: a monster, a full equip slot, or a card
                                                        // already held in a hand.
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                }
                                                else
                                                {
                                                    // Any drop other than the equip button is refused at
                                                    // step 11, including a release on the card itself.
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }

                                                break;
                                            #endregion step 3

                                            #region step 8
                                            case 15:
                                                // Step 15 accepts only the left-hand card dropped on
                                                // the first play card. A sword ("S") on a monster
                                                // ("M") starts the attack.
                                                if (drop == playCards[0] && selectedPlayCard == leftHand)
                                                {
                                                    if (selectedPlayCard.GetComponent<cardData>().cardType == "S")
                                                    {
                                                        // The sword must land on a monster. If the first
                                                        // play card is any other type, the sword goes back.
                                                        if (drop.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            // The attack path clears only canTap. canPlacesCard
                                                            // keeps the value it was given at pickup.
                                                            canTap = false;
                                                            activeSwordHand = selectedPlayCard;
                                                            // activeSwordHand keeps the attacking card, and
                                                            // selectedPlayCard is repointed to the target.
                                                            // CoAttackMonsterWithSword reads both, so this order
                                                            // matters.
                                                            selectedPlayCard = drop;
                                                            StartCoroutine(CoAttackMonsterWithSword());

                                                            foreach (var highlight in GameObject.FindGameObjectsWithTag("highlight"))
                                                            {
                                                                StartCoroutine(CoDestroyHighlight(highlight));
                                                            }
                                                            // The step jumps from 15 to 16. A drop while
                                                            // tutorialStep holds a value with no case here, such
                                                            // as 16, matches nothing in the switch and starts
                                                            // neither a placement nor a return.
                                                            tutorialStep = 16;
                                                            RemoveTutorialBubble();
                                                            StartCoroutine(NextTutorialStep());
                                                            
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Any move other than the left-hand card onto the
                                                    // first play card is refused, including the
                                                    // right-hand card or a drop on a button.
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                break;
                                            #endregion step 8

                                            #region step 9
                                            case 17:
                                                // Step 17 expects the second play card, a monster,
                                                // dropped on a right hand that already holds a "C"
                                                // card.
                                                if (drop == playerRightHandButton && selectedPlayCard == playCards[1])
                                                {
                                                    // The right hand must already hold a card. With it
                                                    // empty, the monster goes back.
                                                    if (rightHand != null)
                                                    {
                                                        // Only a monster is accepted from the second play
                                                        // position at this step.
                                                        if (selectedPlayCard.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            // The card held in the right hand must be of type
                                                            // "C". A "tamed" card, which normal play also
                                                            // accepts against a monster, is refused at this
                                                            // step.
                                                            if (rightHand.GetComponent<cardData>().cardType == "C")
                                                            {
                                                                canPlacesCard = false;
                                                                canTap = false;
                                                                audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                                UpdateDeckDisplay();
                                                                // The monster goes through CoCheckPlayerHand with
                                                                // "right", the same coroutine that places cards,
                                                                // here fed a monster against the held "C" card.
                                                                // Normal play makes the same call for this case.
                                                                StartCoroutine(CoCheckPlayerHand(drop, "right"));

                                                                foreach (var highlight in GameObject.FindGameObjectsWithTag("highlight"))
                                                                {
                                                                    StartCoroutine(CoDestroyHighlight(highlight));
                                                                }
                                                                RemoveTutorialBubble();
                                                                tutorialStep = 18;
                                                                StartCoroutine(NextTutorialStep());
                                                                
                                                            }
                                                            else
                                                            {
                                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                }
                                                else
                                                {
                                                    // Any other pairing of card and target is refused at
                                                    // step 17, and the step stays where it is.
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                break;
                                            #endregion step 9

                                            #region step 10
                                            // Step 18 moves the card now in the equip slot into
                                            // the empty right hand, so the dragged card must be
                                            // equip itself.
                                            case 18:
                                                if (drop == playerRightHandButton && selectedPlayCard == equip)
                                                {
                                                    // The same four placement checks apply. Because the
                                                    // card is the equipped one, the in-hand checks pass,
                                                    // and an equipped monster is still refused by the
                                                    // type check.
                                                    if (selectedPlayCard.GetComponent<cardData>().cardType != "M" &&
                                                        rightHand == null &&
                                                        selectedPlayCard != leftHand &&
                                                        selectedPlayCard != rightHand)
                                                    {
                                                        canPlacesCard = false;
                                                        canTap = false;
                                                        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                        UpdateDeckDisplay();
                                                        StartCoroutine(CoCheckPlayerHand(drop, "right"));

                                                        foreach (var highlight in GameObject.FindGameObjectsWithTag("highlight"))
                                                        {
                                                            StartCoroutine(CoDestroyHighlight(highlight));
                                                        }
                                                        // Step 18 advances to 19 only after the equipped
                                                        // card has been sent to CoCheckPlayerHand.
                                                        tutorialStep = 19;
                                                        RemoveTutorialBubble();
                                                        StartCoroutine(NextTutorialStep());

                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                }
                                                else
                                                {
                                                    // Dragging any card other than the equipped one, or
                                                    // dropping it on anything but the right-hand button,
                                                    // is refused.
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                break;
                                            #endregion step 10

                                            #region step 11
                                            case 19:
                                                // Step 19 accepts the third play card on either the
                                                // left hand or the equip slot. Both must be empty,
                                                // whichever one is chosen.
                                                if (drop == playerLeftHandButton && selectedPlayCard == playCards[2] ||
                                                    drop == playerEquipHandButton && selectedPlayCard == playCards[2])
                                                {
                                                    if (selectedPlayCard.GetComponent<cardData>().cardType != "M" &&
                                                        leftHand == null && equip == null &&
                                                        selectedPlayCard != leftHand &&
                                                        selectedPlayCard != rightHand)
                                                    {
                                                        canPlacesCard = false;
                                                        canTap = false;
                                                        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                        // canGoToNextRoom is cleared for both targets here.
                                                        // Elsewhere in the tutorial, only the equip
                                                        // placement at step 11 clears it.
                                                        canGoToNextRoom = false;
                                                        UpdateDeckDisplay();
                                                        // The drop target decides whether the card is
                                                        // checked as a hand card or as equipment.
                                                        if (drop == playerLeftHandButton)
                                                        {
                                                            StartCoroutine(CoCheckPlayerHand(drop, "left"));
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(CoCheckEquip());
                                                        }

                                                        foreach (var highlight in GameObject.FindGameObjectsWithTag("highlight"))
                                                        {
                                                            StartCoroutine(CoDestroyHighlight(highlight));
                                                        }
                                                        RemoveTutorialBubble();
                                                        tutorialStep = 20;
                                                        StartCoroutine(NextTutorialStep());
                                                        
                                                    }
                                                    else
                                                    {
                                                        // Refused when the card is a monster or already
                                                        // held, or when either the left hand or the equip
                                                        // slot is already filled.
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                }
                                                else
                                                {
                                                    // Only the third play position may be dragged at
                                                    // step 19, and only onto the left-hand or equip
                                                    // button.
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                break;
                                            #endregion step 11

                                            #region step 17
                                            case 28:
                                                // The card must be in cardsAllowedToDrag as well as
                                                // dropped on the discard pile. A card that is only
                                                // cardAllowedToDrag passes the pickup check but is
                                                // refused here.
                                                if (drop == discard && cardsAllowedToDrag.Contains(selectedPlayCard))
                                                {
                                                    // Monsters and cards held in a hand cannot be
                                                    // discarded at this step.
                                                    if (selectedPlayCard.GetComponent<cardData>().cardType != "M" && selectedPlayCard != leftHand && selectedPlayCard != rightHand)
                                                    {
                                                        canPlacesCard = false;
                                                        canTap = false;
                                                        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                        UpdateDeckDisplay();
                                                        // CoCheckDiscard starts for each accepted discard
                                                        // before the counter is checked. The third discard
                                                        // is therefore processed like the first two, and the
                                                        // step advances in the same frame.
                                                        StartCoroutine(CoCheckDiscard());

                                                        // Step 28 needs three discards before advancing.
                                                        // Every accepted discard counts toward the three,
                                                        // and the step moves on exactly when the counter
                                                        // reaches 3.
                                                        discardCounter++;
                                                        if (discardCounter == 3)
                                                        {
                                                            foreach (var highlight in GameObject.FindGameObjectsWithTag("highlight"))
                                                            {
                                                                StartCoroutine(CoDestroyHighlight(highlight));
                                                            }
                                                            RemoveTutorialBubble();
                                                            // discardCounter is not reset here. Once it reaches
                                                            // 3, the step becomes 29, so later discards never
                                                            // reach this case again.
                                                            tutorialStep = 29;
                                                            StartCoroutine(NextTutorialStep());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }

                                                }
                                                else
                                                {
                                                    // A drop off the discard pile, or a card not in
                                                    // cardsAllowedToDrag, is returned without counting.
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                break;
                                            #endregion step 17

                                            #region step 20
                                            // Step 33 places the third play card into the empty
                                            // left hand, with the same checks as step 9.
                                            case 33:
                                                if (drop == playerLeftHandButton && selectedPlayCard == playCards[2])
                                                {
                                                    if (selectedPlayCard.GetComponent<cardData>().cardType != "M" &&
                                                        leftHand == null &&
                                                        selectedPlayCard != leftHand &&
                                                        selectedPlayCard != rightHand)
                                                    {
                                                        canPlacesCard = false;
                                                        canTap = false;
                                                        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                        UpdateDeckDisplay();
                                                        StartCoroutine(CoCheckPlayerHand(drop, "left"));

                                                        foreach (var highlight in GameObject.FindGameObjectsWithTag("highlight"))
                                                        {
                                                            StartCoroutine(CoDestroyHighlight(highlight));
                                                        }
                                                        RemoveTutorialBubble();
                                                        tutorialStep = 34;
                                                        StartCoroutine(NextTutorialStep());

                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                }
                                                else
                                                {
                                                    // Dragging another card, or dropping this one
                                                    // anywhere but the left-hand button, is refused.
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                break;
                                            #endregion

                                            #region step 21
                                            // Step 34 casts the left-hand card on the first play
                                            // card. Neither card's type is checked here, unlike
                                            // the sword attack at step 15, and canTap is not
                                            // cleared on this path.
                                            case 34:
                                                if (drop == playCards[0] && selectedPlayCard == leftHand)
                                                {
                                                    // The left-hand card is used as the spell source for
                                                    // CoSap, and the first play card becomes the target.
                                                    activeMagicHand = selectedPlayCard;
                                                    selectedPlayCard = drop;
                                                    // CoSap is started without abilityCardUsed being
                                                    // set, while the normal-play sap case sets that flag
                                                    // first.
                                                    StartCoroutine(CoSap());

                                                    foreach (var highlight in GameObject.FindGameObjectsWithTag("highlight"))
                                                    {
                                                        StartCoroutine(CoDestroyHighlight(highlight));
                                                    }
                                                    RemoveTutorialBubble();
                                                    tutorialStep = 35;
                                                    StartCoroutine(NextTutorialStep());
                                                }
                                                else
                                                {
                                                    // Any other card or target at step 34 is refused,
                                                    // and the step stays at 34.
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                break;
                                                #endregion
                                        }

                                    }
                                    else
                                    {
                                        // canPlacesCard was false at release, so this tutorial
                                        // drop is refused whatever the step.
                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                    }
                                }
                                else
                                {
                                    // The object under the finger is not a card, a "slot" or the
                                    // "discard" pile, so the card goes back.
                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                }
                            }
                            else
                            {
                                // Released over nothing in the tutorial: the card goes back to its
                                // pickup position.
                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                            }
                        }

                    }
                }
            }
            #endregion normal gameplay
        }
        else if (canTap)
        {
            #region droping gesture
            //Then what we're doing in this moment is a tap started.
            if (gesture.Phase == ContinuousGesturePhase.Started)
            {
                // Grab the card under the finger
                cardTapedOn = gesture.Selection;
                // In normal play any object tagged "card" can be picked up. Tutorial restrictions
                // do not apply here.
                if (cardTapedOn && cardTapedOn.tag == "card")
                {
                    // An open tooltip is closed when a drag starts, so it does not cover the
                    // moving card.
                    if (tooltip)
                    {
                        // The tooltip is closed only when a "card"-tagged object is grabbed.
                        // Touching anything else leaves it open.
                        RemoveToolTip();
                    }
                    // The card is moved to the layer GetNextHighestSortLayer returns. Updated
                    // later reads its tk2dSprite SortingOrder and places the highlights one below
                    // it.
                    cardTapedOn.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());

                    // Same z rule as in the tutorial: a card resting at local z -1 is pushed to
                    // 12, and any other z is left as it is.
                    if (cardTapedOn.transform.localPosition.z == -1)
                    {
                        cardTapedOn.transform.localPosition = new Vector3(cardTapedOn.transform.localPosition.x, cardTapedOn.transform.localPosition.y, 12);

                    }
                    cardTapedOn.GetComponent<cardData>().EnableShadow();
                    offSet = cardTapedOn.transform.position - gameCamera.GetComponent<Camera>().ScreenToWorldPoint(gesture.Position);

                    // The pickup position is overwritten at every grab, so every return in Ended
                    // sends the card to the start of this drag only. A return coroutine still
                    // running from an earlier drag was given its own copies of these floats,
                    // passed by value.
                    playCardOrgPosX = cardTapedOn.transform.localPosition.x;
                    playCardOrgPosY = cardTapedOn.transform.localPosition.y;
                    // In normal play, any "card"-tagged object can be dragged, with no allow list
                    // as in the tutorial. Both flags are set together, so canPlacesCard is true at
                    // the start of every normal drag.
                    canDrag = true;
                    canPlacesCard = true;
                    audioPlayer.PlaySound("cardPickup1");
                    // The deck button's collider is turned off while dragging, so a release over
                    // it cannot also tap the deck. It is turned back on after every release.
                    deckButton.GetComponent<BoxCollider>().enabled = false;
                }
            } //Then what we're doing in this moment is a tap still moving.
            else if (gesture.Phase == ContinuousGesturePhase.Updated)
            {
                // We move only the card if we hold an object
                if (canDrag)
                {
                    //Move the position of the cursor and the position of the card.
                    cursorPos = gameCamera.GetComponent<Camera>().ScreenToWorldPoint(gesture.Position);
                    // As in the tutorial, the pickup offset is added, so the grab point stays
                    // under the finger.
                    cursorPos += offSet;
                    // Each frame closes a fraction 17 * deltaTime of the gap. At 30 fps that is
                    // about 0.57 of the remaining distance. Below 17 fps the factor passes 1, and
                    // Lerp, which clamps it, puts the card straight on the target.
                    cardTapedOn.transform.position = Vector3.Lerp(cardTapedOn.transform.position, new Vector3(cursorPos.x, cursorPos.y, cardTapedOn.transform.position.z), 17 * Time.deltaTime);
                    // Highlights are placed one sort layer below the dragged card, so the card
                    // stays drawn above them.
                    currentSlotLayer = cardTapedOn.GetComponent<tk2dSprite>().SortingOrder - 1;
                    // currentHighlightSlot remembers which card the highlights were built for.
                    // Highlights are created once per drag, not on every Updated frame.
                    if (cardTapedOn.GetComponent<cardData>().cardType == "M" && cardTapedOn != currentHighlightSlot)
                    {
                        
                        // currentHighlightSlot is set before any highlight is made. Later Updated
                        // frames with the same card fail every "!= currentHighlightSlot" test
                        // below and skip the whole chain.
                        currentHighlightSlot = cardTapedOn;
                        // A dragged monster can target the player card and any hand holding a "C"
                        // or "tamed" card.
                        CreateHighlightAt(playerCard, currentSlotLayer);
                        // A hand counts as a target only while it holds a "C" or "tamed" card, the
                        // same pair Ended accepts against a monster. The null tests skip empty
                        // hands before GetComponent is called.
                        if (leftHand != null && leftHand.GetComponent<cardData>().cardType == "C" || leftHand != null && leftHand.GetComponent<cardData>().cardType == "tamed")
                        {
                            CreateHighlightAt(leftHand, currentSlotLayer);
                        }
                        if (rightHand != null && rightHand.GetComponent<cardData>().cardType == "C" || rightHand != null && rightHand.GetComponent<cardData>().cardType == "tamed")
                        {
                            CreateHighlightAt(rightHand, currentSlotLayer);
                        }
                    }
                    else if (
        cardTapedOn.GetComponent<cardData>().cardType == "S" && cardTapedOn != currentHighlightSlot ||
        
        cardTapedOn.GetComponent<cardData>().cardType == "tamed" && cardTapedOn != currentHighlightSlot ||
        cardTapedOn.GetComponent<cardData>().cardType == "poisened" && cardTapedOn != currentHighlightSlot)
                    {
                        currentHighlightSlot = cardTapedOn;
                        // A card still on the table can go to any empty hand or to an empty equip
                        // slot. An equipped card can go only to an empty hand.
                        if (playCards.Contains(cardTapedOn))
                        {
                            // Each empty slot is marked on its button, the object Ended compares
                            // drop against, not on a card.
                            if (leftHand == null)
                            {
                                CreateHighlightAt(playerLeftHandButton, currentSlotLayer);
                            }
                            if (rightHand == null)
                            {
                                CreateHighlightAt(playerRightHandButton, currentSlotLayer);
                            }
                            if (equip == null)
                            {
                                CreateHighlightAt(playerEquipHandButton, currentSlotLayer);
                            }
                        }
                        else if (equip == cardTapedOn)
                        {
                            if (leftHand == null)
                            {
                                CreateHighlightAt(playerLeftHandButton, currentSlotLayer);
                            }
                            if (rightHand == null)
                            {
                                CreateHighlightAt(playerRightHandButton, currentSlotLayer);
                            }
                        }
                        else if (leftHand == cardTapedOn || rightHand == cardTapedOn)
                        {
                            // A sword, "tamed" or "poisened" card held in a hand targets only the
                            // monsters among the play cards.
                            foreach(var startCard in playCards)
                            {
                                // Empty play positions hold the shared `empty` object. They are
                                // skipped so no highlight is placed on a vacant slot.
                                if (startCard != empty && startCard.GetComponent<cardData>().cardType == "M" )
                                {
                                    // A held sword with no monster among the play positions marks
                                    // nothing.
                                    CreateHighlightAt(startCard, currentSlotLayer);
                                }
                            }
                        }
                    }
                    else if (cardTapedOn.GetComponent<cardData>().cardType == "C" && cardTapedOn != currentHighlightSlot)
                    {
                        // A "C" card follows the same slot rules as a sword. When it is held in a
                        // hand, monsters are marked only while bashActive is above 0.
                        currentHighlightSlot = cardTapedOn;
                        if (playCards.Contains(cardTapedOn))
                        {
                            if (leftHand == null)
                            {
                                CreateHighlightAt(playerLeftHandButton, currentSlotLayer);
                            }
                            if (rightHand == null)
                            {
                                CreateHighlightAt(playerRightHandButton, currentSlotLayer);
                            }
                            if (equip == null)
                            {
                                CreateHighlightAt(playerEquipHandButton, currentSlotLayer);
                            }
                        }
                        else if (equip == cardTapedOn)
                        {
                            if (leftHand == null)
                            {
                                CreateHighlightAt(playerLeftHandButton, currentSlotLayer);
                            }
                            if (rightHand == null)
                            {
                                CreateHighlightAt(playerRightHandButton, currentSlotLayer);
                            }
                        }
                        else if (bashActive > 0)
                        {
                            if (leftHand == cardTapedOn || rightHand == cardTapedOn)
                            {
                                // Under bash, every "card"-tagged monster is marked, not only the
                                // play positions, so a monster in a hand or the equip slot is
                                // marked too. Ended accepts the bash attack only on a play card.
                                foreach (var card in GameObject.FindGameObjectsWithTag("card"))
                                {
                                    if (card.GetComponent<cardData>().cardType == "M")
                                    {
                                        CreateHighlightAt(card, currentSlotLayer);
                                    }
                                }
                            }
                        }
                    }
                    else if (cardTapedOn.GetComponent<cardData>().cardType == "H" && cardTapedOn != currentHighlightSlot ||

        cardTapedOn.GetComponent<cardData>().cardType == "D" && cardTapedOn != currentHighlightSlot)
                    {
                        // An "H" or "D" card gets slot highlights only from the table or the equip
                        // slot. Held in a hand it marks nothing, although Ended still lets it be
                        // dropped on playerButton.
                        currentHighlightSlot = cardTapedOn;
                        if (playCards.Contains(cardTapedOn))
                        {
                            if (leftHand == null)
                            {
                                CreateHighlightAt(playerLeftHandButton, currentSlotLayer);
                            }
                            if (rightHand == null)
                            {
                                CreateHighlightAt(playerRightHandButton, currentSlotLayer);
                            }
                            if (equip == null)
                            {
                                CreateHighlightAt(playerEquipHandButton, currentSlotLayer);
                            }
                        }
                        else if (equip == cardTapedOn)
                        {
                            if (leftHand == null)
                            {
                                CreateHighlightAt(playerLeftHandButton, currentSlotLayer);
                            }
                            if (rightHand == null)
                            {
                                CreateHighlightAt(playerRightHandButton, currentSlotLayer);
                            }
                        }
                    }
                    else if (cardTapedOn.GetComponent<cardData>().specialCard && cardTapedOn != currentHighlightSlot)
                    {
                        // Special cards are checked after all the type-based branches. Only a
                        // special card whose cardType is not "M", "S", "C", "H", "D", "tamed" or
                        // "poisened" reaches this branch.
                        currentHighlightSlot = cardTapedOn;
                        if (playCards.Contains(cardTapedOn))
                        {
                            if (leftHand == null)
                            {
                                CreateHighlightAt(playerLeftHandButton, currentSlotLayer);
                            }
                            if (rightHand == null)
                            {
                                CreateHighlightAt(playerRightHandButton, currentSlotLayer);
                            }
                            if (equip == null)
                            {
                                CreateHighlightAt(playerEquipHandButton, currentSlotLayer);
                            }
                        }
                        else if (equip == cardTapedOn)
                        {
                            if (leftHand == null)
                            {
                                CreateHighlightAt(playerLeftHandButton, currentSlotLayer);
                            }
                            if (rightHand == null)
                            {
                                CreateHighlightAt(playerRightHandButton, currentSlotLayer);
                            }
                        }
                        else if (leftHand == cardTapedOn || rightHand == cardTapedOn)
                        {
                            // Some abilities target hand and equipped cards, not only play cards,
                            // so all objects tagged "card" are collected here.
                            allCards = GameObject.FindGameObjectsWithTag("card").ToList();
                            // The held card's cardType names its ability and selects the case
                            // below through the map.
                            string type = cardTapedOn.GetComponent<cardData>().cardType;

                            // Mapping card types to highlight actions
                            var highlightMapping = new Dictionary<string, int>
                            {
                                { "sap", 0 }, { "feast", 1 }, { "bribe", 2 }, { "trap", 3 },
                                { "leech", 4 }, { "poisen", 5 }, { "tame", 6 }, { "tamed", 7 },
                                { "poisened", 8 }, { "sacrifice", 9 }, { "potionMorph", 10 }, { "killingBlow", 11 },
                                { "exchange", 12 }, { "betrayal", 13 }, { "battlecry", 14 }, { "trade", 15 },
                                { "bloodpact", 16 }, { "swap", 17 }, { "morph", 18 }, { "abilityMorph", 19 },
                                { "buff", 20 }, { "duplicate", 21 }, { "midas", 22 }
                            };

                            // The dictionary is rebuilt whenever this branch runs. Its codes serve
                            // only as case labels for the switch below.
                            int actionCode;
                            // A null type, or one missing from the map, becomes -1 and takes the
                            // default case. The player-targeted abilities that Ended starts from
                            // playerButton, such as "steal" or "bash", are not in the map, so they
                            // mark only playerCard.
                            if (type == null || !highlightMapping.TryGetValue(type, out actionCode))
                            {
                                actionCode = -1;
                            }

                            switch (actionCode)
                            {
                                // sap marks every filled play position. Ended's sap case accepts
                                // any play card with no type check, so the marks match what is
                                // accepted.
                                case 0:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;

                                // feast marks filled play positions whose amount is above 0, the
                                // same test Ended makes before CoFeast.
                                case 1:
                                    foreach (var h in playCards)
                                    {
                                        // amount > 0 limits these abilities to cards that still
                                        // have a value.
                                        if (h != empty && h.GetComponent<cardData>().amount > 0)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;

                                // bribe marks any filled play position, matching the unchecked
                                // bribe case in Ended.
                                case 2:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;

                                // trap marks any filled play position, matching the unchecked trap
                                // case in Ended.
                                case 3:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;

                                // leech marks only monsters on the table, as Ended refuses leech
                                // on anything but a monster.
                                case 4:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty && h.GetComponent<cardData>().cardType == "M")
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                case 5:
                                    // Poison targets other cards of type "H" and never the dragged
                                    // card itself.
                                    foreach (var h in allCards)
                                    {
                                        if (h != cardTapedOn && h.GetComponent<cardData>().cardType == "H")
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // tame marks monsters among the play positions, the only targets
                                // Ended passes to CoTame.
                                case 6:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty && h.GetComponent<cardData>().cardType == "M")
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                case 7:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty && h.GetComponent<cardData>().cardType == "M")
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                case 8:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty && h.GetComponent<cardData>().cardType == "M")
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // sacrifice marks monsters on the table, since Ended requires a
                                // monster before CoSacrifice.
                                case 9:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty && h.GetComponent<cardData>().cardType == "M")
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                case 10:
                                    // This ability targets non-special, non-monster cards both in
                                    // hand and on the table.
                                    foreach (var h in allCards)
                                    {
                                        // The first loop walks every "card"-tagged object and the
                                        // second the play positions, both with the same
                                        // non-special, non-monster filter. Ended's potionMorph
                                        // cases apply that filter to hand cards, the equipped card
                                        // and play cards.
                                        if (h != cardTapedOn && h.GetComponent<cardData>().specialCard == false && h.GetComponent<cardData>().cardType != "M")
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty && h.GetComponent<cardData>().cardType != "M" && h.GetComponent<cardData>().specialCard == false)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // killingBlow marks monsters on the table only, as Ended requires
                                // a monster.
                                case 11:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty && h.GetComponent<cardData>().cardType == "M")
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // exchange marks any filled play position, matching the unchecked
                                // exchange case in Ended.
                                case 12:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // betrayal marks monsters on the table only.
                                case 13:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty && h.GetComponent<cardData>().cardType == "M")
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // battlecry marks filled play positions with amount above 0, the
                                // test Ended makes before CoBattlecry.
                                case 14:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty && h.GetComponent<cardData>().amount > 0)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // trade marks every other "card"-tagged non-monster, so hand and
                                // equip cards are marked too. Ended accepts trade on hand cards,
                                // the equipped card and play cards alike.
                                case 15:
                                    foreach (var h in allCards)
                                    {
                                        if (h != cardTapedOn && h.GetComponent<cardData>().cardType != "M")
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // bloodpact marks every other "card"-tagged monster. Each
                                // bloodpact case in Ended checks only that the target is a
                                // monster.
                                case 16:
                                    foreach (var h in allCards)
                                    {
                                        if (h != cardTapedOn && h.GetComponent<cardData>().cardType == "M")
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // swap marks filled play positions with amount above 0. Ended
                                // starts CoSwap only for a play card that passes the same test.
                                case 17:
                                    foreach (var h in playCards)
                                    {
                                        if (h != empty && h.GetComponent<cardData>().amount > 0)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // morph marks every other card that is not special, monsters
                                // included. Ended refuses only special targets.
                                case 18:
                                    foreach (var h in allCards)
                                    {
                                        if (h != cardTapedOn && h.GetComponent<cardData>().specialCard == false)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                        
                                    }
                                    break;
                                // abilityMorph marks every other "card"-tagged object, since Ended
                                // refuses only the caster itself.
                                case 19:
                                    foreach (var h in allCards)
                                    {
                                        if (h != cardTapedOn)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // buff marks every other card, subject to the special-card amount
                                // rule below, which each buff case in Ended repeats.
                                case 20:
                                    foreach (var h in allCards)
                                    {
                                        if (h != cardTapedOn)
                                        {
                                            // Special cards are valid targets only while their
                                            // amount is above zero. Ordinary cards are always
                                            // valid.
                                            if (h.GetComponent<cardData>().specialCard)
                                            {
                                                if (h.GetComponent<cardData>().amount > 0)
                                                {
                                                    CreateHighlightAt(h, currentSlotLayer);
                                                }
                                            }
                                            else
                                            {
                                                CreateHighlightAt(h, currentSlotLayer);
                                            }
                                        }
                                    }
                                    break;
                                // duplicate marks every other "card"-tagged object. Ended refuses
                                // only the caster.
                                case 21:
                                    foreach (var h in allCards)
                                    {
                                        if (h != cardTapedOn)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // midas marks every other card whose amount is above 0, the test
                                // each midas case in Ended makes.
                                case 22:
                                    foreach (var h in allCards)
                                    {
                                        if (h != cardTapedOn && h.GetComponent<cardData>().amount > 0)
                                        {
                                            CreateHighlightAt(h, currentSlotLayer);
                                        }
                                    }
                                    break;
                                // Unmapped types mark playerCard. In Ended, a held special card
                                // whose type is in actionsMap acts when it is dropped on
                                // playerButton.
                                default:
                                    CreateHighlightAt(playerCard, currentSlotLayer);
                                    break;
                            }
                        }
                    }
                }
            } //Then what we're doing in this moment is a tap finished.
            else if (gesture.Phase == ContinuousGesturePhase.Ended)
            {
                // cardTapedOn still holds the object grabbed in Started, which may lack the "card"
                // tag because Started assigns it before that check. cardData is tested before the
                // shadow call for that reason.
                if (cardTapedOn)
                {
                    if (cardTapedOn.GetComponent<cardData>())
                    {
                        cardTapedOn.GetComponent<cardData>().DisableShadow();
                    }
                    audioPlayer.PlaySound("cardDrop1");
                }
                // Highlights are cleared at every release, whatever the result of the drop.
                RemoveAllCardHighlights();

                // From here on the dragged card is read only through selectedPlayCard. On attack
                // and ability paths that field is repointed to the target, and the dragged card is
                // then known only through activeSwordHand or activeMagicHand.
                selectedPlayCard = cardTapedOn;

                // cardTapedOn is cleared on every release, so the next Started always begins from
                // the new Selection.
                cardTapedOn = null;

                // canDrag goes false before anything is judged, so no Updated frame moves the card
                // while a coroutine started below acts on it.
                canDrag = false;
//Drop goes to the position of the drop.
                drop = gesture.Selection;
                // A list copy of playCards is used for the Contains checks further down.
                List<GameObject> playCardList = playCards.ToList();
                // A release with no grabbed object skips all judging, and only the deck collider
                // below is restored.
                if (selectedPlayCard)
                {
                    // A grabbed object without cardData is neither judged nor returned.
                    if (selectedPlayCard.GetComponent<cardData>())
                    {
                        if (drop)
                        {
                            // drop must be a card, a "slot" or the "discard" pile to be judged at
                            // all. Each button compared below therefore needs cardData or one of
                            // those tags to be reached.
                            if (drop.GetComponent<cardData>() || drop.tag == "slot" || drop.tag == "discard")
                            {

                                // canPlacesCard is set at every normal pickup and cleared by each
                                // placement path. When it is false, the drop is refused outright
                                // at the end of this block.
                                if (canPlacesCard)
                                {
                                  //If we didn't move the card, just put it back.
                                    if (drop == selectedPlayCard)
                                    {
                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                    }
                                    else if (!drop && selectedPlayCard)
                                    {
                                    }
//If we moved one monster card to our player card, :
                                    else if (drop == playerButton)
                                    {
                                        // A monster dropped on the player card starts
                                        // CoCheckPlayer.
                                        if (selectedPlayCard.GetComponent<cardData>().cardType == "M")
                                        {
                                            // A monster dropped on the player starts
                                            // CoCheckPlayer, with the card-play sounds and a deck
                                            // refresh, after both flags are cleared.
                                            canPlacesCard = false;
                                            canTap = false;
                                            audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                            UpdateDeckDisplay();
                                            StartCoroutine(CoCheckPlayer());
                                        }
                                        else if (selectedPlayCard.GetComponent<cardData>().specialCard && (selectedPlayCard == leftHand || selectedPlayCard == rightHand))
                                        {
                                            // On this path selectedPlayCard is not repointed, so
                                            // when the coroutine starts it still names the held
                                            // caster, the same object as activeMagicHand.
                                            activeMagicHand = selectedPlayCard;
                                            canTap = false;
                                            // cardType names the ability. It is looked up in the
                                            // map below, and anything not found there goes back.
                                            string type = selectedPlayCard.GetComponent<cardData>().cardType;

                                            // Ability types that act on the player, mapped to
                                            // their coroutines. Each entry sets abilityCardUsed
                                            // before its coroutine starts.
                                            var actionsMap = new Dictionary<string, Action>
                                            {
                                                { "steal", () => { abilityCardUsed = true; StartCoroutine(CoSteal()); } },
                                                { "vanish", () => { abilityCardUsed = true; StartCoroutine(CoVanish()); } },
                                                { "stab", () => { abilityCardUsed = true; StartCoroutine(CoStab()); } },
                                                { "heist", () => { abilityCardUsed = true; StartCoroutine(CoHeist()); } },
                                                { "champion", () => { abilityCardUsed = true; StartCoroutine(CoChampion()); } },
                                                { "faith", () => { abilityCardUsed = true; StartCoroutine(CoFaith()); } },
                                                { "chaos", () => { abilityCardUsed = true; StartCoroutine(CoChaos()); } },
                                                { "doom", () => { abilityCardUsed = true; StartCoroutine(CoDoom()); } },
                                                { "headhunt", () => { abilityCardUsed = true; StartCoroutine(CoHeadhunt()); } },
                                                { "resurrect", () => { abilityCardUsed = true; StartCoroutine(CoResurrect()); } },
                                                { "bleed", () => { abilityCardUsed = true; StartCoroutine(CoBleed()); } },
                                                { "suicide", () => { abilityCardUsed = true; StartCoroutine(CoSuicide()); } },
                                                { "shield", () => { abilityCardUsed = true; StartCoroutine(CoShield()); } },
                                                { "revive", () => { abilityCardUsed = true; StartCoroutine(CoRevive()); } },
                                                { "swipe", () => { abilityCardUsed = true; StartCoroutine(CoSwipe()); } },
                                                { "deadlyShot", () => { abilityCardUsed = true; StartCoroutine(CoDeadlyShot()); } },
                                                { "reflect", () => { abilityCardUsed = true; StartCoroutine(CoReflect()); } },
                                                { "frenzy", () => { abilityCardUsed = true; StartCoroutine(CoFrenzy()); } },
                                                { "bash", () => { abilityCardUsed = true; StartCoroutine(CoBash()); } }
                                            };

                                            // Each entry sets abilityCardUsed before starting its
                                            // coroutine, so the flag is set in the same frame the
                                            // ability begins. For example, a held "stab" card
                                            // dropped on playerButton sets activeMagicHand, clears
                                            // canTap, sets abilityCardUsed and starts CoStab.
                                            Action action;
                                            // An unknown or null type returns the card instead of
                                            // throwing.
                                            if (type != null && actionsMap.TryGetValue(type, out action))
                                            {
                                                action();
                                            }
                                            else
                                            {
                                                // A held special card without an entry, such as
                                                // "buff" or "sap", goes back. canTap stays false
                                                // because it was cleared above.
                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                            }
                                        }
                                        else if (selectedPlayCard.GetComponent<cardData>().cardType == "H" || selectedPlayCard.GetComponent<cardData>().cardType == "D")
                                        {
                                            // Unlike the other placements, this path plays no
                                            // sounds and skips UpdateDeckDisplay. Both flags are
                                            // still cleared first.
                                            canPlacesCard = false;
                                            canTap = false;
                                            // "H" and "D" cards dropped on the player go through
                                            // CoCheckIfHandsAreEmpty, which receives the return
                                            // position as well.
                                            StartCoroutine(CoCheckIfHandsAreEmpty(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                        }
                                        else
                                        {
                                            // Any other card dropped on the player is refused,
                                            // such as a sword, a "C" card or a special card still
                                            // on the table.
                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                        }
                                    }
                                    else if (drop == playerLeftHandButton)
                                    {

                                        // Placing into an empty left hand is allowed only for
                                        // non-monsters not already held in a hand.
                                        if (selectedPlayCard.GetComponent<cardData>().cardType != "M" &&
                                             leftHand == null &&
                                             selectedPlayCard != leftHand &&
                                             selectedPlayCard != rightHand)
                                        {
                                            // A new card enters the empty left hand. canPlacesCard
                                            // and canTap are cleared before the coroutine starts,
                                            // as on every placement below.
                                            canPlacesCard = false;
                                            canTap = false;
                                            audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                            UpdateDeckDisplay();
                                            StartCoroutine(CoCheckPlayerHand(drop, "left"));
                                        }
                                        else if (leftHand != null)
                                        {
                                            // A monster dropped onto an occupied left hand is
                                            // accepted only against a "C" or "tamed" card there.
                                            if (selectedPlayCard.GetComponent<cardData>().cardType == "M" && leftHand.GetComponent<cardData>().cardType == "C" ||
                                                selectedPlayCard.GetComponent<cardData>().cardType == "M" && leftHand.GetComponent<cardData>().cardType == "tamed")
                                            {
                                                // A monster against the card held in the left hand
                                                // goes through CoCheckPlayerHand like a placement,
                                                // with the left-hand button as drop.
                                                canPlacesCard = false;
                                                canTap = false;
                                                audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                UpdateDeckDisplay();
                                                StartCoroutine(CoCheckPlayerHand(drop, "left"));
                                            }
                                            else if (selectedPlayCard.GetComponent<cardData>().specialCard && (selectedPlayCard == leftHand || selectedPlayCard == rightHand))
                                            {
                                                // canTap is cleared before the target is tested, so
                                                // it is also false on the refused paths of this
                                                // switch.
                                                canTap = false;
                                                // The switch compares cardType with the case labels.
                                                // A null type matches no case and takes default.
                                                string type = selectedPlayCard.GetComponent<cardData>().cardType;
                                                // When a held ability card is dropped on the left
                                                // hand, the card in that hand becomes the target.
                                                // activeMagicHand keeps the caster.
                                                switch (type)
                                                {
                                                    #region buff
                                                    case "buff":
                                                        // buff refuses its own card. A caster held in the
                                                        // left hand and dropped on the left-hand button
                                                        // would otherwise target itself.
                                                        if (leftHand != selectedPlayCard)
                                                        {
                                                            // Buff on a special card needs a remaining amount
                                                            // above zero.
                                                            if (leftHand.GetComponent<cardData>().specialCard)
                                                            {
                                                                // A special target must still have amount above 0,
                                                                // while a plain card is buffed whatever its amount.
                                                                // For example, a special left-hand card at amount 0
                                                                // sends the buff card back.
                                                                if (leftHand.GetComponent<cardData>().amount > 0)
                                                                {
                                                                    // The order matters. The caster goes into
                                                                    // activeMagicHand before selectedPlayCard is
                                                                    // repointed to the left-hand card, and then
                                                                    // abilityCardUsed is set and CoBuff started.
                                                                    activeMagicHand = selectedPlayCard;
                                                                    selectedPlayCard = leftHand;
                                                                    abilityCardUsed = true;
                                                                    StartCoroutine(CoBuff());
                                                                }
                                                                else
                                                                {
                                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A plain left-hand card is buffed with the same
                                                                // field order as above.
                                                                activeMagicHand = selectedPlayCard;
                                                                selectedPlayCard = leftHand;
                                                                abilityCardUsed = true;
                                                                StartCoroutine(CoBuff());
                                                            }
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }


                                                        break;
                                                    #endregion buff
                                                    #region poisen
                                                    case "poisen":
                                                        // Poison needs a different target card of type "H".
                                                        if (leftHand != selectedPlayCard && leftHand.GetComponent<cardData>().cardType == "H")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = leftHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoPoisen());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }



                                                        break;
                                                    #endregion poisen
                                                    #region duplicate
                                                    // duplicate refuses only its own card. Any other
                                                    // left-hand card, special or not, is passed to
                                                    // CoDuplicate.
                                                    case "duplicate":
                                                        if (leftHand != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = leftHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoDuplicate());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }



                                                        break;
                                                    #endregion duplicate
                                                    #region potionMorph
                                                    case "potionMorph":
                                                        // potionMorph targets only non-special, non-monster
                                                        // cards.
                                                        if (!leftHand.GetComponent<cardData>().specialCard && leftHand.GetComponent<cardData>().cardType != "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = leftHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoPotionMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion potionMorph
                                                    #region trade
                                                    // trade refuses a monster in the left hand and the
                                                    // caster itself.
                                                    case "trade":
                                                        if (leftHand.GetComponent<cardData>().cardType != "M" && leftHand != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = leftHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoTrade());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion trade
                                                    #region bloodpact
                                                    case "bloodpact":
                                                        // bloodpact targets only monsters.
                                                        if (leftHand.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = leftHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoBloodPact());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion bloodpact
                                                    #region morph
                                                    // morph refuses special targets, which also rules
                                                    // out the caster, since only special cards reach
                                                    // this switch.
                                                    case "morph":
                                                        if (!leftHand.GetComponent<cardData>().specialCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = leftHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion morph
                                                    #region abilityMorph
                                                    // abilityMorph refuses only its own card.
                                                    case "abilityMorph":
                                                        if (leftHand != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = leftHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoAbilityMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion abilityMorph
                                                    #region midas
                                                    case "midas":
                                                        // midas needs a target amount above zero.
                                                        if (leftHand.GetComponent<cardData>().amount > 0)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = leftHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoMidas());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                        #endregion midas
                                                    // Ability types without a case here, such as "sap"
                                                    // or "steal", go back with canTap still cleared.
                                                    default:
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        break;

                                                }
                                            }
                                            else
                                            {
                                                // Refused: a card that is neither a monster against
                                                // a "C" or "tamed" card nor a held special card, for
                                                // example a held sword.
                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                            }

                                        }
                                        else
                                        {
                                            // The left hand is empty but the card failed the
                                            // placement checks, for example a monster or the card
                                            // held in the right hand.
                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                        }
                                    }
                                    else if (drop == playerRightHandButton)
                                    {
                                        // The right hand follows the same placement and ability
                                        // rules as the left hand.
                                        if (selectedPlayCard.GetComponent<cardData>().cardType != "M" &&
                                             rightHand == null &&
                                             selectedPlayCard != leftHand &&
                                             selectedPlayCard != rightHand)
                                        {
                                            canPlacesCard = false;
                                            canTap = false;
                                            audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                            UpdateDeckDisplay();
                                            StartCoroutine(CoCheckPlayerHand(drop, "right"));
                                        }
                                        else if (rightHand != null)
                                        {
                                            // As on the left, a monster is played against a "C" or
                                            // "tamed" card already in the right hand.
                                            if (selectedPlayCard.GetComponent<cardData>().cardType == "M" && rightHand.GetComponent<cardData>().cardType == "C" ||
                                                selectedPlayCard.GetComponent<cardData>().cardType == "M" && rightHand.GetComponent<cardData>().cardType == "tamed")
                                            {
                                                canPlacesCard = false;
                                                canTap = false;
                                                audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                UpdateDeckDisplay();
                                                StartCoroutine(CoCheckPlayerHand(drop, "right"));
                                            }
                                            else if (selectedPlayCard.GetComponent<cardData>().specialCard && (selectedPlayCard == leftHand || selectedPlayCard == rightHand))
                                            {
                                                // canTap is cleared before the cases, as for the
                                                // left hand. The cases match the left hand's in a
                                                // different order, which has no effect in a switch
                                                // on strings.
                                                canTap = false;
                                                string type = selectedPlayCard.GetComponent<cardData>().cardType;
                                                switch (type)
                                                {
                                                    #region buff
                                                    case "buff":
                                                        // buff refuses when the caster is the right-hand
                                                        // card itself. A caster held in the left hand may
                                                        // buff the right-hand card.
                                                        if (rightHand != selectedPlayCard)
                                                        {
                                                            if (rightHand.GetComponent<cardData>().specialCard)
                                                            {
                                                                if (rightHand.GetComponent<cardData>().amount > 0)
                                                                {
                                                                    activeMagicHand = selectedPlayCard;
                                                                    // The right-hand card becomes selectedPlayCard,
                                                                    // while activeMagicHand keeps the caster.
                                                                    selectedPlayCard = rightHand;
                                                                    abilityCardUsed = true;
                                                                    StartCoroutine(CoBuff());
                                                                }
                                                                else
                                                                {
                                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                                }
                                                            }
                                                            else
                                                            {
                                                                activeMagicHand = selectedPlayCard;
                                                                selectedPlayCard = rightHand;
                                                                abilityCardUsed = true;
                                                                StartCoroutine(CoBuff());
                                                            }
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }


                                                        break;
                                                    #endregion buff
                                                    #region duplicate
                                                    case "duplicate":
                                                        // duplicate refuses only the right-hand card itself
                                                        // as its own target.
                                                        if (rightHand != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = rightHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoDuplicate());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }



                                                        break;
                                                    #endregion duplicate
                                                    #region poisen
                                                    case "poisen":
                                                        // poisen needs a right-hand card of type "H" that is
                                                        // not the caster.
                                                        if (rightHand != selectedPlayCard && rightHand.GetComponent<cardData>().cardType == "H")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = rightHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoPoisen());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }



                                                        break;
                                                    #endregion poisen
                                                    #region potionMorph
                                                    case "potionMorph":
                                                        // potionMorph needs a plain, non-monster right-hand
                                                        // card.
                                                        if (!rightHand.GetComponent<cardData>().specialCard && rightHand.GetComponent<cardData>().cardType != "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = rightHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoPotionMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion potionMorph
                                                    #region trade
                                                    case "trade":
                                                        // trade refuses a monster in the right hand and the
                                                        // caster itself.
                                                        if (rightHand.GetComponent<cardData>().cardType != "M" && rightHand != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = rightHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoTrade());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion trade
                                                    #region bloodpact
                                                    case "bloodpact":
                                                        // bloodpact on the right hand needs a monster there.
                                                        if (rightHand.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = rightHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoBloodPact());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion bloodpact
                                                    #region morph
                                                    case "morph":
                                                        // morph refuses special right-hand cards, the caster
                                                        // among them.
                                                        if (!rightHand.GetComponent<cardData>().specialCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = rightHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion morph
                                                    #region abilityMorph
                                                    case "abilityMorph":
                                                        // abilityMorph passes any right-hand card except the
                                                        // caster.
                                                        if (rightHand != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = rightHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoAbilityMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion abilityMorph
                                                    #region midas
                                                    case "midas":
                                                        // midas needs the right-hand card's amount to be
                                                        // above 0.
                                                        if (rightHand.GetComponent<cardData>().amount > 0)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = rightHand;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoMidas());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                        #endregion midas
                                                    // Types without a right-hand case go back, with
                                                    // canTap staying false.
                                                    default:
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        break;

                                                }
                                            }
                                            else
                                            {
                                                // A held sword, or a table card that is not a
                                                // monster, is refused against an occupied right
                                                // hand.
                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                            }
                                        }
                                        else
                                        {
                                            // The right hand is empty but the card failed the
                                            // placement checks, for example the left-hand card or
                                            // a monster.
                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                        }
                                    }
                                    else if (drop == discard)
                                    {
                                        // Cards held in a hand cannot be discarded. Only
                                        // non-monster cards reach CoCheckDiscard through the first
                                        // branch.
                                        if (selectedPlayCard != leftHand && selectedPlayCard != rightHand)
                                        {
                                            // Non-monsters from the table or the equip slot are
                                            // discarded through CoCheckDiscard, after the usual
                                            // sounds and deck refresh.
                                            if (selectedPlayCard.GetComponent<cardData>().cardType != "M")
                                            {
                                                canPlacesCard = false;
                                                canTap = false;
                                                audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                UpdateDeckDisplay();
                                                StartCoroutine(CoCheckDiscard());
                                            }
                                            else if (selectedPlayCard == equip)
                                            {
                                                // Reached only by a monster sitting in the equip
                                                // slot, which may be discarded even though a monster
                                                // from the table may not.
                                                canPlacesCard = false;
                                                canTap = false;
                                                audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                UpdateDeckDisplay();
                                                StartCoroutine(CoCheckDiscard());
                                            }
                                            else
                                            {
                                                // A monster from the table cannot be discarded.
                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                            }
                                        }
                                        else
                                        {
                                            // A card held in either hand is refused by the discard
                                            // pile.
                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                        }

                                    }
                                    else if (drop == playerEquipHandButton)
                                    {
                                        // Equipping needs an empty equip slot, a non-monster card,
                                        // and a card not held in a hand.
                                        if (selectedPlayCard.GetComponent<cardData>().cardType != "M" &&
                                              equip == null && selectedPlayCard != leftHand &&
                                              selectedPlayCard != rightHand)
                                        {
                                            // Placement clears both flags and plays the sounds
                                            // like a hand placement, but CoCheckEquip is started
                                            // without the button or a side.
                                            canPlacesCard = false;
                                            canTap = false;
                                            audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                            UpdateDeckDisplay();
                                            StartCoroutine(CoCheckEquip());

                                        }
                                        else if (equip != null)
                                        {
                                            // Dropping the equipped card back onto the equip slot
                                            // just returns it.
                                            if (selectedPlayCard == equip)
                                            {
                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                            }
                                            else if (selectedPlayCard.GetComponent<cardData>().specialCard && (selectedPlayCard == leftHand || selectedPlayCard == rightHand))
                                            {
                                                // With the slot filled, a held special card is cast
                                                // on the equipped card through the same cases as for
                                                // the hands, with equip as the target.
                                                canTap = false;
                                                string type = selectedPlayCard.GetComponent<cardData>().cardType;
                                                switch (type)
                                                {
                                                    #region buff
                                                    case "buff":
                                                        // buff refuses when the equipped card is the caster,
                                                        // then applies the special-card amount rule to it.
                                                        if (equip != selectedPlayCard)
                                                        {
                                                            if (equip.GetComponent<cardData>().specialCard)
                                                            {
                                                                if (equip.GetComponent<cardData>().amount > 0)
                                                                {
                                                                    activeMagicHand = selectedPlayCard;
                                                                    // The equipped card becomes the target in
                                                                    // selectedPlayCard, while the caster stays in
                                                                    // activeMagicHand.
                                                                    selectedPlayCard = equip;
                                                                    abilityCardUsed = true;
                                                                    StartCoroutine(CoBuff());
                                                                }
                                                                else
                                                                {
                                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                                }
                                                            }
                                                            else
                                                            {
                                                                activeMagicHand = selectedPlayCard;
                                                                selectedPlayCard = equip;
                                                                abilityCardUsed = true;
                                                                StartCoroutine(CoBuff());
                                                            }
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }


                                                        break;
                                                    #endregion buff
                                                    #region duplicate
                                                    case "duplicate":
                                                        // duplicate refuses only when equip is the caster.
                                                        if (equip != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = equip;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoDuplicate());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }



                                                        break;
                                                    #endregion duplicate
                                                    #region poisen
                                                    case "poisen":
                                                        // poisen needs an equipped card of type "H".
                                                        if (equip != selectedPlayCard && equip.GetComponent<cardData>().cardType == "H")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = equip;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoPoisen());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }



                                                        break;
                                                    #endregion poisen
                                                    #region potionMorph
                                                    case "potionMorph":
                                                        // potionMorph needs a plain, non-monster equipped
                                                        // card.
                                                        if (!equip.GetComponent<cardData>().specialCard && equip.GetComponent<cardData>().cardType != "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = equip;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoPotionMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion potionMorph
                                                    #region trade
                                                    case "trade":
                                                        // trade refuses an equipped monster and the caster.
                                                        if (equip.GetComponent<cardData>().cardType != "M" && equip != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = equip;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoTrade());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion trade
                                                    #region bloodpact
                                                    case "bloodpact":
                                                        // bloodpact on the equip card needs a monster there.
                                                        if (equip.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = equip;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoBloodPact());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion bloodpact
                                                    #region morph
                                                    case "morph":
                                                        // morph refuses a special equipped card.
                                                        if (!equip.GetComponent<cardData>().specialCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = equip;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion morph
                                                    #region abilityMorph
                                                    case "abilityMorph":
                                                        // abilityMorph passes any equipped card other than
                                                        // the caster.
                                                        if (equip != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = equip;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoAbilityMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion abilityMorph
                                                    #region midas
                                                    case "midas":
                                                        // midas needs the equipped card's amount to be above
                                                        // 0.
                                                        if (equip.GetComponent<cardData>().amount > 0)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = equip;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoMidas());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                        #endregion midas
                                                    // Other types, such as "sap" or "tame", have no
                                                    // equip case and go back.
                                                    default:
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        break;

                                                }
                                            }
                                            else
                                            {
                                                // Through the equip button only held special cards
                                                // act. A held sword must be dropped on the equipped
                                                // card itself, which the drop == equip branch below
                                                // handles.
                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                            }
                                        }
                                        else
                                        {
                                            // The slot is empty but the card failed the checks,
                                            // because it is a monster or a card held in a hand.
                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                        }
                                    }
                                    else if (drop == leftHand || drop == rightHand)
                                    {
                                        // Here drop is the hand card itself rather than its
                                        // button. A held special card runs the same ability cases,
                                        // with drop as the target.
                                        if (selectedPlayCard.GetComponent<cardData>().specialCard && (selectedPlayCard == leftHand || selectedPlayCard == rightHand))
                                        {
                                            canTap = false;
                                            string type = selectedPlayCard.GetComponent<cardData>().cardType;
                                            switch (type)
                                            {
                                                #region buff
                                                case "buff":
                                                    // buff refuses a drop on the caster's own card. This
                                                    // also covers a held card released over itself.
                                                    if (drop != selectedPlayCard)
                                                    {
                                                        if (drop.GetComponent<cardData>().specialCard)
                                                        {
                                                            if (drop.GetComponent<cardData>().amount > 0)
                                                            {
                                                                activeMagicHand = selectedPlayCard;
                                                                selectedPlayCard = drop;
                                                                abilityCardUsed = true;
                                                                StartCoroutine(CoBuff());
                                                            }
                                                            else
                                                            {
                                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoBuff());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }


                                                    break;
                                                #endregion buff
                                                #region duplicate
                                                case "duplicate":
                                                    // duplicate refuses the caster's own card, so the
                                                    // other hand's card is a valid target.
                                                    if (drop != selectedPlayCard)
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoDuplicate());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }



                                                    break;
                                                #endregion duplicate
                                                #region poisen
                                                case "poisen":
                                                    // poisen needs the card dropped on to be of type
                                                    // "H".
                                                    if (drop != selectedPlayCard && drop.GetComponent<cardData>().cardType == "H")
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoPoisen());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }



                                                    break;
                                                #endregion poisen
                                                #region potionMorph
                                                case "potionMorph":
                                                    // potionMorph needs a plain, non-monster hand card.
                                                    if (!drop.GetComponent<cardData>().specialCard && drop.GetComponent<cardData>().cardType != "M")
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoPotionMorph());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                #endregion potionMorph
                                                #region trade
                                                case "trade":
                                                    // trade refuses a monster and the caster's own card.
                                                    if (drop.GetComponent<cardData>().cardType != "M" && drop != selectedPlayCard)
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoTrade());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                #endregion trade
                                                #region bloodpact
                                                case "bloodpact":
                                                    // bloodpact needs a monster in the hand dropped on.
                                                    if (drop.GetComponent<cardData>().cardType == "M")
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoBloodPact());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                #endregion bloodpact
                                                #region morph
                                                case "morph":
                                                    // morph refuses special hand cards, which include
                                                    // the caster.
                                                    if (!drop.GetComponent<cardData>().specialCard)
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoMorph());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                #endregion morph
                                                #region abilityMorph
                                                case "abilityMorph":
                                                    // abilityMorph passes any hand card but the caster.
                                                    if (drop != selectedPlayCard)
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoAbilityMorph());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                #endregion abilityMorph
                                                #region midas
                                                case "midas":
                                                    // midas needs amount above 0 on the hand card.
                                                    if (drop.GetComponent<cardData>().amount > 0)
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoMidas());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                    #endregion midas
                                                // Other types go back with canTap still cleared.
                                                default:
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    break;

                                            }
                                        }
                                        else if (selectedPlayCard.GetComponent<cardData>().cardType == "S" && (selectedPlayCard == leftHand || selectedPlayCard == rightHand))
                                        {
                                            // A held sword attacks a monster lying in the other
                                            // hand, through the same coroutine as an attack on the
                                            // table. Here canTap is not cleared before the
                                            // coroutine starts.
                                            if (drop.GetComponent<cardData>().cardType == "M")
                                            {
                                                activeSwordHand = selectedPlayCard;
                                                selectedPlayCard = drop;
                                                StartCoroutine(CoAttackMonsterWithSword());
                                            }
                                            else
                                            {
                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                            }
                                        }
                                        else if (selectedPlayCard.GetComponent<cardData>().cardType == "M")
                                        {
                                            // The drop target decides whether the left or right
                                            // hand is checked.
                                            if (drop.GetComponent<cardData>().cardType == "C" || drop.GetComponent<cardData>().cardType == "tamed")
                                            {
                                                // A monster from the table or the equip slot is
                                                // played against a held "C" or "tamed" card. Unlike
                                                // the button paths, CoCheckPlayerHand here receives
                                                // the hand card itself as drop.
                                                canPlacesCard = false;
                                                canTap = false;
                                                audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
                                                UpdateDeckDisplay();
                                                if (drop == leftHand)
                                                {
                                                    StartCoroutine(CoCheckPlayerHand(drop, "left"));
                                                }
                                                else if (drop == rightHand)
                                                {
                                                    StartCoroutine(CoCheckPlayerHand(drop, "right"));
                                                }
                                            }
                                            else if (drop.GetComponent<cardData>().cardType == "S")
                                            {
                                                // A monster dropped onto a sword goes to
                                                // MoveSwordOnMonster, except when the monster came
                                                // from the equip slot.
                                                if (selectedPlayCard == equip)
                                                {
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                                else
                                                {
                                                    // Both flags are cleared before MoveSwordOnMonster
                                                    // starts, as for a placement.
                                                    canPlacesCard = false;
                                                    canTap = false;
                                                    // MoveSwordOnMonster receives the return position,
                                                    // so it can send the card back itself.
                                                    StartCoroutine(MoveSwordOnMonster(selectedPlayCard, drop, playCardOrgPosX, playCardOrgPosY));
                                                }

                                            }
                                            else
                                            {
                                                // A monster dropped on a hand card of any other type
                                                // goes back.
                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                            }
                                        }
                                        else
                                        {
                                            // Any other card dropped on a hand card goes back, for
                                            // example a non-special card from the table.
                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                        }
                                    }
                                    else if (drop == equip)
                                    {
                                        // Drop on the equipped card itself: a held special card
                                        // casts on it, and a held sword attacks it when it is a
                                        // monster.
                                        if (selectedPlayCard.GetComponent<cardData>().specialCard && (selectedPlayCard == leftHand || selectedPlayCard == rightHand))
                                        {
                                            canTap = false;
                                            string type = selectedPlayCard.GetComponent<cardData>().cardType;
                                            switch (type)
                                            {
                                                #region buff
                                                case "buff":
                                                    // buff refuses the caster's own card, then applies
                                                    // the special-card amount rule to the equipped card.
                                                    if (drop != selectedPlayCard)
                                                    {
                                                        if (drop.GetComponent<cardData>().specialCard)
                                                        {
                                                            if (drop.GetComponent<cardData>().amount > 0)
                                                            {
                                                                activeMagicHand = selectedPlayCard;
                                                                selectedPlayCard = drop;
                                                                abilityCardUsed = true;
                                                                StartCoroutine(CoBuff());
                                                            }
                                                            else
                                                            {
                                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoBuff());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }


                                                    break;
                                                #endregion buff
                                                #region duplicate
                                                case "duplicate":
                                                    // duplicate accepts the equipped card whenever it is
                                                    // not the caster.
                                                    if (drop != selectedPlayCard)
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoDuplicate());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }



                                                    break;
                                                #endregion duplicate
                                                #region poisen
                                                case "poisen":
                                                    // poisen on the equipped card needs type "H", as it
                                                    // does through the equip button.
                                                    if (drop != selectedPlayCard && drop.GetComponent<cardData>().cardType == "H")
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoPoisen());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }



                                                    break;
                                                #endregion poisen
                                                #region potionMorph
                                                case "potionMorph":
                                                    if (!drop.GetComponent<cardData>().specialCard && drop.GetComponent<cardData>().cardType != "M")
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoPotionMorph());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                #endregion potionMorph
                                                #region trade
                                                case "trade":
                                                    if (drop.GetComponent<cardData>().cardType != "M" && drop != selectedPlayCard)
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoTrade());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                #endregion trade
                                                #region bloodpact
                                                case "bloodpact":
                                                    // bloodpact needs an equipped monster.
                                                    if (drop.GetComponent<cardData>().cardType == "M")
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoBloodPact());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                #endregion bloodpact
                                                #region morph
                                                case "morph":
                                                    if (!drop.GetComponent<cardData>().specialCard)
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoMorph());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                #endregion morph
                                                #region abilityMorph
                                                case "abilityMorph":
                                                    if (drop != selectedPlayCard)
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoAbilityMorph());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                #endregion abilityMorph
                                                #region midas
                                                case "midas":
                                                    // midas needs the equipped card's amount above 0,
                                                    // the same test as through the equip button.
                                                    if (drop.GetComponent<cardData>().amount > 0)
                                                    {
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoMidas());
                                                    }
                                                    else
                                                    {
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    }
                                                    break;
                                                    #endregion midas
                                                // Other types go back with canTap cleared.
                                                default:
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                    break;

                                            }
                                        }
                                        else if (selectedPlayCard.GetComponent<cardData>().cardType == "S" && (selectedPlayCard == leftHand || selectedPlayCard == rightHand))
                                        {
                                            // A held sword attacks a monster sitting in the equip
                                            // slot, with activeSwordHand and selectedPlayCard set
                                            // as for any sword attack.
                                            if (drop.GetComponent<cardData>().cardType == "M")
                                            {
                                                activeSwordHand = selectedPlayCard;
                                                selectedPlayCard = drop;
                                                StartCoroutine(CoAttackMonsterWithSword());
                                            }
                                            else
                                            {
                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                            }
                                        }
                                        else
                                        {
                                            // Any other card dropped on the equipped card is
                                            // refused.
                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                        }
                                    }
                                    else if (playCardList.Contains(drop))
                                    {
                                        
//All this commands here are for casting spells or attack cards on monster.
                                        if (playCardList.Contains(drop) && selectedPlayCard == leftHand || selectedPlayCard == rightHand)
                                        {
                                            // Only a card held in a hand gets here, since the
                                            // outer test already made drop a play card. A held
                                            // sword attacks a play card only when that card is a
                                            // monster.
                                            if (selectedPlayCard.GetComponent<cardData>().cardType == "S")
                                            {
                                                if (drop.GetComponent<cardData>().cardType == "M")
                                                {
                                                    // canTap is cleared before this attack, which the
                                                    // sword attacks on hand and equip cards above do not
                                                    // do.
                                                    canTap = false;
                                                    activeSwordHand = selectedPlayCard;
                                                    selectedPlayCard = drop;
                                                    StartCoroutine(CoAttackMonsterWithSword());
                                                }
                                                else
                                                {
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                            }
                                            else if (selectedPlayCard.GetComponent<cardData>().cardType == "C" && bashActive > 0)
                                            {
                                                // While bashActive is above 0, a held "C" card
                                                // attacks a monster like a sword and is stored in
                                                // activeSwordHand. With bashActive at 0, a held "C"
                                                // card falls to the checks below and, unless it is
                                                // special, is refused.
                                                if (drop.GetComponent<cardData>().cardType == "M")
                                                {
                                                    canTap = false;
                                                    activeSwordHand = selectedPlayCard;
                                                    selectedPlayCard = drop;
                                                    StartCoroutine(CoAttackMonsterWithSword());
                                                }
                                                else
                                                {
                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                }
                                            }
                                            else if (selectedPlayCard.GetComponent<cardData>().specialCard ||
                                                selectedPlayCard.GetComponent<cardData>().cardType == "tamed" ||
                                                selectedPlayCard.GetComponent<cardData>().cardType == "poisened")
                                            {
                                                // Special, "tamed" and "poisened" cards share one
                                                // switch on cardType. canTap is cleared before any
                                                // case is tested, so refused cases leave it false.
                                                canTap = false;
                                                string type = selectedPlayCard.GetComponent<cardData>().cardType;
                                                switch (type)
                                                {
                                                    #region sap
                                                    case "sap":
                                                        // sap, bribe, trap and exchange accept any table
                                                        // card with no type check.
                                                        activeMagicHand = selectedPlayCard;
                                                        // sap, bribe, trap and exchange set the same three
                                                        // fields in the same order: the caster into
                                                        // activeMagicHand, the target into selectedPlayCard,
                                                        // then abilityCardUsed.
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoSap());



                                                        break;
                                                    #endregion sap
                                                    #region bribe
                                                    case "bribe":
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoBribe());



                                                        break;
                                                    #endregion bribe
                                                    #region trap
                                                    case "trap":
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoTrap());



                                                        break;
                                                    #endregion trap
                                                    #region exchange
                                                    case "exchange":
                                                        activeMagicHand = selectedPlayCard;
                                                        selectedPlayCard = drop;
                                                        abilityCardUsed = true;
                                                        StartCoroutine(CoExchange());



                                                        break;
                                                    #endregion exchange
                                                    #region morph
                                                    case "morph":
                                                        // morph refuses a special play card.
                                                        if (!drop.GetComponent<cardData>().specialCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }



                                                        break;
                                                    #endregion morph
                                                    #region abilityMorph
                                                    case "abilityMorph":
                                                        // abilityMorph accepts every play card except the
                                                        // caster itself.
                                                        if (drop != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoAbilityMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion abilityMorph
                                                    #region swap
                                                    case "swap":
                                                        // swap needs amount above 0 on the play card, the
                                                        // same test its highlight uses.
                                                        if (drop.GetComponent<cardData>().amount > 0)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoSwap());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion swap
                                                    #region leech
                                                    case "leech":
                                                        // leech needs a monster, and tame, betrayal,
                                                        // killingBlow, sacrifice and bloodpact below test
                                                        // the same.
                                                        if (drop.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoLeech());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }



                                                        break;
                                                    #endregion leech
                                                    #region tame
                                                    case "tame":

                                                        if (drop.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoTame());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }


                                                        break;
                                                    #endregion tame
                                                    #region tamed
                                                    case "tamed":
                                                        if (drop.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            // A "tamed" card attacks through the sword
                                                            // coroutine, so activeSwordHand is set and not
                                                            // activeMagicHand.
                                                            activeSwordHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            // The tamed card attacks like a sword, and
                                                            // abilityCardUsed is not set on this path.
                                                            StartCoroutine(CoAttackMonsterWithSword());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }



                                                        break;
                                                    #endregion tamed
                                                    #region poisened
                                                    case "poisened":
                                                        if (drop.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            // "poisened" sets activeMagicHand but never sets
                                                            // abilityCardUsed.
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            StartCoroutine(CoPoisened());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion poisened
                                                    #region potionMorph
                                                    case "potionMorph":
                                                        // potionMorph refuses monsters and special cards on
                                                        // the table.
                                                        if (drop.GetComponent<cardData>().cardType != "M" && !drop.GetComponent<cardData>().specialCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoPotionMorph());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion potionMorph
                                                    #region buff
                                                    case "buff":
                                                        // buff on a play card follows the same amount rule
                                                        // as on the hands and the equipped card.
                                                        if (drop != selectedPlayCard)
                                                        {
                                                            if (drop.GetComponent<cardData>().specialCard)
                                                            {
                                                                if (drop.GetComponent<cardData>().amount > 0)
                                                                {
                                                                    activeMagicHand = selectedPlayCard;
                                                                    selectedPlayCard = drop;
                                                                    abilityCardUsed = true;
                                                                    StartCoroutine(CoBuff());
                                                                }
                                                                else
                                                                {
                                                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                                }
                                                            }
                                                            else
                                                            {
                                                                activeMagicHand = selectedPlayCard;
                                                                selectedPlayCard = drop;
                                                                abilityCardUsed = true;
                                                                StartCoroutine(CoBuff());
                                                            }
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }


                                                        break;
                                                    #endregion buff
                                                    #region duplicate
                                                    case "duplicate":
                                                        // duplicate refuses only the caster.
                                                        if (drop != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoDuplicate());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }



                                                        break;
                                                    #endregion duplicate
                                                    #region poisen
                                                    case "poisen":
                                                        // poisen needs a play card of type "H". The poisen
                                                        // highlight marks such cards among all "card"-tagged
                                                        // objects.
                                                        if (drop != selectedPlayCard && drop.GetComponent<cardData>().cardType == "H")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoPoisen());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }



                                                        break;
                                                    #endregion poisen

                                                    #region betrayal
                                                    case "betrayal":
                                                        if (drop.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoBetrayal());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion betrayal
                                                    #region battlecry
                                                    case "battlecry":
                                                        // battlecry needs amount above 0 on the play card,
                                                        // matching its highlight.
                                                        if (drop.GetComponent<cardData>().amount > 0)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoBattlecry());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion battlecry
                                                    #region feast
                                                    case "feast":
                                                        // feast needs amount above 0, as its highlight
                                                        // shows.
                                                        if (drop.GetComponent<cardData>().amount > 0)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoFeast());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion feast
                                                    #region killingBlow
                                                    case "killingBlow":
                                                        if (drop.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoKillingBlow());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion killingBlow
                                                    #region sacrifice
                                                    case "sacrifice":
                                                        if (drop.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoSacrifice());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion sacrifice

                                                    #region midas
                                                    case "midas":
                                                        if (drop.GetComponent<cardData>().amount > 0)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoMidas());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion midas
                                                    #region trade
                                                    case "trade":
                                                        if (drop.GetComponent<cardData>().cardType != "M" && drop != selectedPlayCard)
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoTrade());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                    #endregion trade
                                                    #region bloodpact
                                                    case "bloodpact":
                                                        if (drop.GetComponent<cardData>().cardType == "M")
                                                        {
                                                            activeMagicHand = selectedPlayCard;
                                                            selectedPlayCard = drop;
                                                            abilityCardUsed = true;
                                                            StartCoroutine(CoBloodPact());
                                                        }
                                                        else
                                                        {
                                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        }
                                                        break;
                                                        #endregion bloodpact
                                                    // Types with no case here, such as the
                                                    // player-targeted "steal" or "bash", go back with
                                                    // canTap still cleared.
                                                    default:
                                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                // A held card that is not a sword, a bashing "C"
                                                // card, or a special, "tamed" or "poisened" card is
                                                // refused.
                                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                            }
                                        }
                                        else
                                        {
                                            // A card from the table or the equip slot dropped on a
                                            // play card is refused.
                                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                        }
                                    }
                                    else
                                    {
                                        //If it shouldn't be anything of this, return the card back to his original place.
                                        StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                    }
                                }
                                else
                                {
                                    // canPlacesCard was already false, so the drop is refused
                                    // whatever its target.
                                    StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                                }
                            }
                            else
                            {
                                // The object under the finger is not a card, a "slot" or the
                                // "discard" pile.
                                StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                            }
                        }
                        else
                        {
                            // Released over nothing: the card goes back to this drag's pickup
                            // position.
                            StartCoroutine(MoveCardToOrgPosition(selectedPlayCard, playCardOrgPosX, playCardOrgPosY));
                        }
                    }

                }
                // The deck button collider is restored after every release in normal play, whether
                // the drop was accepted or not.
                deckButton.GetComponent<BoxCollider>().enabled = true;

            }
            #endregion Drop Gestures
        }
    }
    #endregion
}
