/*
 * Drives the dealer's MovieClip animations at the table and keeps a card-stack clip showing the
 * number of cards in the game controller's deck. With energySave off, Start resolves the full
 * keeper clip and the active dealer. With energySave on, only a deck clip is used, and
 * PlayAnimation skips the dealer animations but still updates or resets the stack. PlayAnimation
 * picks a child clip by animation name, plays it, and records that clip's KEEPER_DECK child as the
 * stack driven by UpdateCardStack and CoResetStack. In full mode, a PlayAnimation call must
 * therefore come before either of them.
 */
using System.Linq;
using UnityEngine;
using pumpkin.display;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class keeperAnimationController : MonoBehaviour {

	MovieClip cardStack;
	MovieClip keeper;
    MovieClip deck;
	gameController GC;
    public bool resetSchaum = false;
    public bool isDummy;
    int activeDealer;

    // Use this for initialization
    void Start() {
        GC = GameObject.Find("GameController").GetComponent<gameController>();
        if (!ObscuredPrefs.GetBool("energySave")) {
            keeper = this.gameObject.GetComponent<MovieClipBehaviour>().movieClip;

            activeDealer = ObscuredPrefs.GetInt("activeDealer");
            // unlockedDealers is a comma list of flags, and dealer 0 is used when the entry at
            // activeDealer is not "1". For "1,0,1" with activeDealer 1, the result is 0.
            List<string> unlockedDealers = ObscuredPrefs.GetString("unlockedDealers").Split(',').ToList();
            if (unlockedDealers[activeDealer] != "1") {
                activeDealer = 0;
            }
        } else {
            deck = this.gameObject.GetComponent<MovieClipBehaviour>().movieClip;
        }
    }
    public void RaiseUndead() {
        if (!ObscuredPrefs.GetBool("energySave")) {
            keeper.gotoAndStop("evilstare");
            MovieClip stareClip = keeper.getChildByName<MovieClip>("KEEPER_STARE");
            stareClip.gotoAndPlay("raise");
        }
    }
    public void PlayAnimation(string anim) {
        if (!ObscuredPrefs.GetBool("energySave")) {
            keeper.gotoAndStop(anim);
            MovieClip clip = null;
            switch (anim) {
                case "idle":
                clip = keeper.getChildByName<MovieClip>("KEEPER_IDLE");
                break;
                case "draw":
                // Dealer 1 has no separate draw clip: its idle clip stays up while the right hand
                // inside KEEPER_DECK plays its deal frames.
                if (activeDealer != 1) {
                    clip = keeper.getChildByName<MovieClip>("KEEPER_DRAW");
                    // resetSchaum acts once: when set, it restarts the schaum clip on the next
                    // draw and is then cleared.
                    if (this.resetSchaum) {
                        this.resetSchaum = false;
                        MovieClip schaum = keeper.getChildByName<MovieClip>("schaum");
                        schaum.gotoAndPlay(1);
                    }
                } else if (activeDealer == 1) {
                    clip = keeper.getChildByName<MovieClip>("KEEPER_IDLE");
                    MovieClip keeperDeck = clip.getChildByName<MovieClip>("KEEPER_DECK");

                    MovieClip handContainer = keeperDeck.getChildByName<MovieClip>("A_HANDR");
                    MovieClip handR = handContainer.getChildByName<MovieClip>("A_HANDR");

                    handR.gotoAndStop("deal");
                    MovieClip handDeal = handR.getChildByName<MovieClip>("hand_deal");
                    handDeal.gotoAndPlay(1);
                }
                break;
                case "shuffle":
                clip = keeper.getChildByName<MovieClip>("KEEPER_SHUFFLE");
                break;
                case "shuffleStart":
                clip = keeper.getChildByName<MovieClip>("KEEPER_SHUFFLE");
                break;
                case "evilstare":
                clip = keeper.getChildByName<MovieClip>("KEEPER_STARE");
                // Only dealer 0 adds a delayed table hit and screen shake to the stare.
                if (activeDealer == 0) {
                    StartCoroutine(CoShake());
                }
                break;
                case "drink":
                clip = keeper.getChildByName<MovieClip>("KEEPER_DRINK");
                if (activeDealer == 1 && ObscuredPrefs.GetBool("sound")) {
                    GameObject.Find("alchiJoyLoop").GetComponent<sharedAudio>().FadeOut();
                }
                break;
                case "joy":
                clip = keeper.getChildByName<MovieClip>("KEEPER_JOY");
                if (activeDealer == 1) {
                    MovieClip deckStack = clip.getChildByName<MovieClip>("KEEPER_DECK");
                    deckStack.gotoAndPlay(1);
                    if (ObscuredPrefs.GetBool("sound")) {
                        GameObject.Find("alchiJoyLoop").GetComponent<sharedAudio>().FadeIn();
                    }
                }
                break;
                case "gnomi_refill":
                clip = keeper.getChildByName<MovieClip>("GNOMI_REFILL");
                break;
            }
            // For dealer 0 and Raner, gnomi_refill starts at frame 3 instead of frame 1; every
            // other case starts at frame 1.
            if (activeDealer == 0 || activeDealer == (int)Dealers.Raner) {
                if (anim == "gnomi_refill") {
                    clip.gotoAndPlay(3);
                } else {
                    clip.gotoAndPlay(1);
                }
            } else {
                clip.gotoAndPlay(1);
            }
            cardStack = clip.getChildByName<MovieClip>("KEEPER_DECK");
            // Stare, drink, joy and refill leave the stack alone. Shuffles restart it from empty,
            // except for dealer 1. All other animations set it to the current deck size.
            if (anim != "evilstare" && anim != "drink" && anim != "joy" && anim != "gnomi_refill") {
                if (anim != "shuffle" && anim != "shuffleStart") {
                    UpdateCardStack();
                } else {
                    if (activeDealer != 1) {
                        StartCoroutine(CoResetStack());
                    }
                }
            }
        } else {
            if (anim != "evilstare" && anim != "drink" && anim != "joy" && anim != "gnomi_refill") {
                if (anim != "shuffle" && anim != "shuffleStart") {
                    UpdateCardStack();
                } else {
                    StartCoroutine(CoResetStack());
                }
            }
        }
    }
    public void UpdateCardStack() {
        if (!ObscuredPrefs.GetBool("energySave")) {
            // Frame labels are card counts, capped at "54": a deck of 30 cards shows label "30",
            // and a deck of 60 shows "54".
            if (GC.deck.Count <= 54) {
                cardStack.gotoAndStop(GC.deck.Count.ToString());
            } else {
                cardStack.gotoAndStop("54");
            }
        } else {
            MovieClip stack = deck.getChildByName<MovieClip>("KEEPER_DECK");
            if (GC.deck.Count <= 54) {
                stack.gotoAndStop(GC.deck.Count.ToString());
            } else {
                stack.gotoAndStop("54");
            }
        }       
    }



    IEnumerator CoResetStack() {
        if (!ObscuredPrefs.GetBool("energySave")) {
            // The stack shows frame "0" for 0.2 seconds, then plays onward from label "1"; in
            // energy-save mode it plays from "1" at once.
            cardStack.gotoAndStop("0");
            yield return new WaitForSeconds(0.2f);
            cardStack.gotoAndPlay("1");
        } else {
            MovieClip stack = deck.getChildByName<MovieClip>("KEEPER_DECK");
            stack.gotoAndPlay("1");
        }
    }

    IEnumerator CoShake() {
        if (!ObscuredPrefs.GetBool("energySave")) {
            // The 0.3-second delay places the hitTable sound and a shake (strength 10, lasting 0.4
            // seconds) after the stare starts.
            yield return new WaitForSeconds(0.3f);
            GC.GetComponent<audioController>().PlaySound("hitTable");
            GC.ShakeScreen(10, 0.4f);
        }
    }
}
