/*
 * Six coroutines play out a magic-hand ability that was dropped on a play card: duplicate, buff,
 * swap, poisoned, battlecry and betrayal. Each one reads the shared fields activeMagicHand and
 * selectedPlayCard, so both must be set before it starts. Each one first raises the hand's sort
 * layer, moves it 100 local units below the target and waits 0.5 s. The neighbour-based abilities
 * scan playCards for the selected card and treat the `empty` entry as no card. Each one ends by
 * despawning the hand into the "Pool" pool, clearing leftHand or rightHand if the hand came from
 * that slot, nulling both shared fields, refreshing the deck display and starting
 * CoCheckIfRoomIsComplete without waiting for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PathologicalGames;

public partial class gameController : MonoBehaviour {

    /// <summary>
    /// Duplicate: writes the selected card's code into the deck at a random index. It then shows a
    /// temporary pooled card that bounces in, turns hidden, shrinks and flies to the deck. The
    /// visual card is despawned afterwards, so only the code string stays in the deck.
    /// </summary>
    IEnumerator CoDuplicate()
    {
        // Only this ability blocks pausing, for its whole animation; EnablePauseButton near the
        // end undoes it.
        DisablePauseButton();

        // The hand is put on the next highest sort layer so it draws above the table cards while
        // it moves.
        activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
        // The tween takes 0.3 s, and the 0.5 s wait below lets it finish before the effect starts.
        iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100.0f, "islocal", true, "time", 0.3f));
        yield return new WaitForSeconds(0.5f);
        // ActivateSpecialCard runs alongside this coroutine and is not awaited.
        StartCoroutine(ActivateSpecialCard(activeMagicHand));

        // The floater text is the localized name looked up under "cardtype." plus the hand's own
        // cardType.
        CreateFloaterAtCard(selectedPlayCard, LanguageManager.GetText("cardtype." + activeMagicHand.GetComponent<cardData>().cardType));
        audioPlayer.PlaySound("ability/duplicate");

        // The preview card spawns at a tenth of full size, 100 units above the selected card,
        // under tableObj, at z -1.
        GameObject card = PoolManager.Pools["Pool"].Spawn("card").gameObject;
        card.transform.parent = tableObj.transform;
        card.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        card.transform.localPosition = new Vector3(selectedPlayCard.transform.localPosition.x, selectedPlayCard.transform.localPosition.y + 100.0f, -1.0f);

        // The code is read from the selected card, so the copy has the same card code as the
        // original.
        string cardCode = GetCardCodeForCard(selectedPlayCard);

        // Random.Range with int bounds excludes the upper bound. With 5 deck entries the index is
        // 0 to 4, so the copy is never appended after the last entry. With an empty deck
        // Range(0,0) gives 0 and the copy becomes the only entry.
        deck.Insert(Random.Range(0, deck.Count), cardCode);

        // Rules to create particular card based on card type string
        // A code without '/' always gets the special particle; with '/', only when the part before
        // the first '/' is longer than one character. The full code, not the prefix, is assigned
        // as the card type below.
        string[] cardDetails = cardCode.Split(new char[] { '/' });
        // Worked cases for the rule above: "A/3" has a one-character prefix and gets no particle,
        // "AB/3" gets one, and "H" with no slash gets one.
        if (cardDetails.Length > 1)
        {
            if (cardDetails[0].Length > 1)
            {
                card.GetComponent<cardData>().specialParticle = true;
            }
        }
        else
        {
            card.GetComponent<cardData>().specialParticle = true;
        }

        card.GetComponent<cardData>().cardType = cardCode;
        card.GetComponent<cardData>().SetupCard(string.Empty);


        // The deck display is refreshed right after the insert, so the new count shows while the
        // preview animates; it is refreshed again after cleanup.
        UpdateDeckDisplay();

        card.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
        card.GetComponent<cardData>().EnableShadow();
        // The card grows from 0.1 to full scale over 0.5 s with a bounce. The rotation tween gives
        // it a small random integer tilt at the same time.
        iTween.ScaleTo(card, iTween.Hash(
            "x", 1,
            "y", 1,
            "z", 1,
            "islocal", true,
            "easeType", "easeOutBounce",
            "time", 0.5f));
        iTween.RotateTo(card, iTween.Hash("z", UnityEngine.Random.Range(3, -3), "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));
        // The card stays face-up for 2 s. The 0.6 s after HideCard passes before the shadow goes
        // and it shrinks to 0.3 scale.
        yield return new WaitForSeconds(2.0f);
        card.GetComponent<cardData>().HideCard();
        yield return new WaitForSeconds(0.6f);
        card.GetComponent<cardData>().DisableShadow();
        iTween.ScaleTo(card, iTween.Hash("x", 0.3f, "y", 0.3f, "z", 0.3f, "islocal", true, "easeType", "easeOutQuad", "time", 0.3f));

        // The flight ends at the deck button unless activeDealer is 1, in which case it ends at
        // the deal anchor.
        GameObject target = deckButton;
        if (activeDealer == 1)
        {
            target = dealAnchorObj;
        }

        // This move uses world coordinates ("islocal" false) because the target's position is read
        // in world space, not under tableObj.
        iTween.MoveTo(card, iTween.Hash("x", target.transform.position.x, "y", target.transform.position.y, "islocal", false, "easeType", "easeOutQuad", "time", 0.3f));
        yield return new WaitForSeconds(0.3f);
        // The preview card goes back to the pool under scalerObj as soon as its 0.3 s flight ends.
        PoolManager.Pools["Pool"].Despawn(card.transform, scalerObj.transform);

        // The hand's collider is switched off before the final 0.5 s wait, so it cannot be clicked
        // again while it waits to be despawned.
        activeMagicHand.GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);

        // The slot is freed only if the hand came from it; a hand held in neither slot leaves both
        // untouched.
        if (activeMagicHand == leftHand)
        {
            leftHand = null;
        }
        else if (activeMagicHand == rightHand)
        {
            rightHand = null;
        }

        // Clearing both shared fields ends the ability; the next ability relies on them being set
        // again.
        selectedPlayCard = null;
        activeMagicHand = null;

        UpdateDeckDisplay();

        EnablePauseButton();
        StartCoroutine(CoCheckIfRoomIsComplete());
    }

    /// <summary>
    /// Buff: adds the hand's amount to the selected card and raises maxAmount when the new amount
    /// goes past it. A boosted "H" card held in a hand slot then goes into health at once, and a
    /// "D" card in a hand or equip slot goes into coins at once.
    /// </summary>
    IEnumerator CoBuff()
    {
        activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
        iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100.0f, "islocal", true, "time", 0.3f));
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(ActivateSpecialCard(activeMagicHand));

        // The floater shows the hand's amount and ability name, for example "+3" followed by the
        // localized type.
        CreateFloaterAtCard(selectedPlayCard, "+" + activeMagicHand.GetComponent<cardData>().amount + " " + LanguageManager.GetText("cardtype." + activeMagicHand.GetComponent<cardData>().cardType));
        audioPlayer.PlaySound("ability/buff");

        // Example: a card with amount 4 and maxAmount 5 buffed by 3 becomes 7. The check below
        // then lifts maxAmount to 7 so the amount never exceeds its maximum.
        selectedPlayCard.GetComponent<cardData>().amount += activeMagicHand.GetComponent<cardData>().amount;
        if (selectedPlayCard.GetComponent<cardData>().amount > selectedPlayCard.GetComponent<cardData>().maxAmount)
        {
            selectedPlayCard.GetComponent<cardData>().maxAmount = selectedPlayCard.GetComponent<cardData>().amount;
        }
        selectedPlayCard.GetComponent<cardData>().DisplayValues();
        // Hit plays the card's hit reaction; the 0.5 s wait after it lets that show before the
        // hand is disabled.
        selectedPlayCard.GetComponent<cardData>().Hit();

        yield return new WaitForSeconds(0.5f);
        activeMagicHand.GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        // The hand is despawned here, before the H and D follow-ups, so those run without it on
        // the table.
        PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);

        // An "H" card only heals when it sits in leftHand or rightHand; on the table it just keeps
        // the higher amount.
        if (selectedPlayCard.GetComponent<cardData>().cardType == "H" && (selectedPlayCard == leftHand || selectedPlayCard == rightHand))
        {
            CreateFloaterAtCard(playerCard, "+" + selectedPlayCard.GetComponent<cardData>().amount);
            audioPlayer.PlaySound("equipPotion");
            selectedPlayCard.GetComponent<cardData>().DeactivateCard();
            // CheckPlayerHp gets the uncapped total. Example: health 8, maxHealth 10 and amount 5
            // passes (8, 13), while the branch below stores 10.
            playerCard.GetComponent<playerCardController>().CheckPlayerHp(health, health + selectedPlayCard.GetComponent<cardData>().amount);
            if (health + selectedPlayCard.GetComponent<cardData>().amount >= maxHealth)
            {
                health = maxHealth;
            }
            else {
                health += selectedPlayCard.GetComponent<cardData>().amount;
            }
            // The card is emptied after its amount went into health, so it cannot be used a second
            // time.
            selectedPlayCard.GetComponent<cardData>().amount = 0;
            selectedPlayCard.GetComponent<cardData>().DisplayValues();
            UpdateMainDisplay();
        }

        // A "D" card converts when it is in either hand slot or in equip; each slot passes its own
        // name to the coin floater.
        if (selectedPlayCard.GetComponent<cardData>().cardType == "D" && (selectedPlayCard == leftHand || selectedPlayCard == rightHand || selectedPlayCard == equip))
        {
            selectedPlayCard.GetComponent<cardData>().DeactivateCard();
            CreateFloaterAtCard(selectedPlayCard, "$+" + selectedPlayCard.GetComponent<cardData>().amount);
            audioPlayer.PlaySound("equipCoin");
            StartCoroutine(CreateCoinParticleAt(selectedPlayCard));
            if (selectedPlayCard == leftHand)
            {
                // The amount is passed by value when the coroutine is started, so zeroing the card
                // afterwards does not change the floater.
                StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "leftHand"));
            }
            else if (selectedPlayCard == rightHand)
            {
                StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "rightHand"));
            }
            else if (selectedPlayCard == equip)
            {
                StartCoroutine(CreateMovingCoinFloater(selectedPlayCard.GetComponent<cardData>().amount, "equip"));
            }
            // The amount is zeroed only after every coin floater has been started with the old
            // value.
            selectedPlayCard.GetComponent<cardData>().amount = 0;
            selectedPlayCard.GetComponent<cardData>().DisplayValues();
        }

        if (activeMagicHand == leftHand)
        {
            leftHand = null;
        }
        else if (activeMagicHand == rightHand)
        {
            rightHand = null;
        }

        selectedPlayCard = null;
        activeMagicHand = null;

        UpdateDeckDisplay();
        StartCoroutine(CoCheckIfRoomIsComplete());
    }

    /// <summary>
    /// Swap: exchanges amounts between the selected card and one neighbour in playCards. If neither
    /// neighbour qualifies, it shows "game.cantswap" and changes nothing.
    /// </summary>
    IEnumerator CoSwap()
    {
        activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
        iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100.0f, "islocal", true, "time", 0.3f));
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(ActivateSpecialCard(activeMagicHand));

        GameObject cardLeft = null;
        GameObject cardRight = null;
        GameObject swapCard = null;

        // The bounds checks keep the first and last slots from indexing outside the array. A
        // neighbour qualifies only if it is not the `empty` entry and its amount is not 0, so
        // negative amounts still qualify.
        for (int i = 0; i < playCards.Length; i++)
        {
            if (playCards[i] == selectedPlayCard)
            {

                if ((i - 1 >= 0) && (playCards[i - 1] != empty && playCards[i - 1].GetComponent<cardData>().amount != 0))
                {
                    cardLeft = playCards[i - 1];
                }

                if ((i + 1 < playCards.Length) && (playCards[i + 1] != empty && playCards[i + 1].GetComponent<cardData>().amount != 0))
                {
                    cardRight = playCards[i + 1];
                }
            }
        }

        // When nothing qualifies, the 0.5 s effect wait is skipped and the coroutine goes straight
        // to cleanup.
        if (cardLeft == null && cardRight == null)
        {
            CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("game.cantswap"));
        }
        else
        {

            // With one candidate it is taken directly; with two, the branch below picks one at
            // random.
            if (cardLeft == null && cardRight != null || cardLeft != null && cardRight == null)
            {
                if (cardLeft != null)
                {
                    swapCard = cardLeft;
                }
                else if (cardRight != null)
                {
                    swapCard = cardRight;
                }
            }
            else if (cardLeft != null && cardRight != null)
            {
                GameObject[] cards = new GameObject[] { cardLeft, cardRight };
                // Random.Range(0, 2) returns 0 or 1, so each neighbour has an equal chance.
                swapCard = cards[Random.Range(0, cards.Length)];
            }

            audioPlayer.PlaySound("ability/swap");
            CreateFloaterAtCard(selectedPlayCard, LanguageManager.GetText("cardtype." + activeMagicHand.GetComponent<cardData>().cardType));
            CreateFloaterAtCard(swapCard, LanguageManager.GetText("cardtype." + activeMagicHand.GetComponent<cardData>().cardType));

            // Both amounts are copied into locals before either card is written, so the second
            // write does not see the first.
            int amountSelected = selectedPlayCard.GetComponent<cardData>().amount;
            int amountSwap = swapCard.GetComponent<cardData>().amount;

            selectedPlayCard.GetComponent<cardData>().amount = amountSwap;
            swapCard.GetComponent<cardData>().amount = amountSelected;

            // maxAmount is only ever raised. Example: selected 2 (max 3) and neighbour 6 (max 6)
            // become 6 (max 6) and 2 (max stays 6).
            if (selectedPlayCard.GetComponent<cardData>().amount > selectedPlayCard.GetComponent<cardData>().maxAmount)
            {
                selectedPlayCard.GetComponent<cardData>().maxAmount = selectedPlayCard.GetComponent<cardData>().amount;
            }
            if (swapCard.GetComponent<cardData>().amount > swapCard.GetComponent<cardData>().maxAmount)
            {
                swapCard.GetComponent<cardData>().maxAmount = swapCard.GetComponent<cardData>().amount;
            }

            selectedPlayCard.GetComponent<cardData>().DisplayValues();
            swapCard.GetComponent<cardData>().DisplayValues();

            yield return new WaitForSeconds(0.5f);
        }

        activeMagicHand.GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);

        if (activeMagicHand == leftHand)
        {
            leftHand = null;
        }
        else if (activeMagicHand == rightHand)
        {
            rightHand = null;
        }

        selectedPlayCard = null;
        activeMagicHand = null;

        UpdateDeckDisplay();
        StartCoroutine(CoCheckIfRoomIsComplete());
    }

    /// <summary>
    /// Poisoned: deals the hand's amount to the selected card and half of it to each non-empty
    /// neighbour. Unlike the other abilities, the hand is not passed to ActivateSpecialCard; it is
    /// recorded as removed and faded straight away.
    /// </summary>
    IEnumerator CoPoisened()
    {
        activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
        iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100.0f, "islocal", true, "time", 0.3f));
        yield return new WaitForSeconds(0.5f);

        audioPlayer.PlaySound("poisen_glass");

        // The hand is disabled, recorded as removed and faded before any damage. Its despawn still
        // waits until the end.
        activeMagicHand.GetComponent<BoxCollider>().enabled = false;
        AddCardToRemovedCards(activeMagicHand);
        activeMagicHand.GetComponent<cardData>().FadeOut(true);

        GameObject cardLeft = null;
        GameObject cardRight = null;

        // Neighbours are collected before any damage, so they stay known even if the selected card
        // is removed and despawned below.
        for (int i = 0; i < playCards.Length; i++)
        {
            if (playCards[i] == selectedPlayCard)
            {

                if ((i - 1 >= 0) && (playCards[i - 1] != empty))
                {
                    cardLeft = playCards[i - 1];
                }

                if ((i + 1 < playCards.Length) && (playCards[i + 1] != empty))
                {
                    cardRight = playCards[i + 1];
                }
            }
        }

        cardData selectedData = selectedPlayCard.GetComponent<cardData>();

        int damage = activeMagicHand.GetComponent<cardData>().amount;
        // damage / 2 is already integer division, so Mathf.Floor gets a whole number. Damage 5
        // gives splash 2, and damage 1 gives splash 0.
        int splashDamage = (int)Mathf.Floor(damage / 2);

        // canSkip is cleared whether the poison hits or misses.
        canSkip = false;

        // A hand amount of 0 or less counts as a miss; neither the target nor its neighbours are
        // touched.
        if (damage > 0)
        {
            CreateFloaterAtCard(selectedPlayCard, "-" + damage.ToString());
            StartCoroutine(CreateAttackParticleAt(selectedPlayCard));
            StartCoroutine(Shake(8, 0.3f));
            selectedPlayCard.GetComponent<cardData>().Hit();

            audioPlayer.PlaySounds(new string[] { "monsterHit1", "monsterHit2" });
            audioPlayer.PlaySound("ability/poisen");

            // Damage equal to the amount also kills. Example: amount 3 with damage 3 or 5 clamps
            // to 0, fades, leaves playCards, is recorded as removed and returns to the pool.
            if (selectedData.amount - damage <= 0)
            {
                selectedData.amount = 0;
                selectedData.DisplayValues();
                yield return new WaitForSeconds(0.4f);
                selectedPlayCard.GetComponent<cardData>().FadeOut(true);
                yield return new WaitForSeconds(0.5f);
                selectedPlayCard.GetComponent<BoxCollider>().enabled = false;

                PlayCardsRemove(selectedPlayCard);
                AddCardToRemovedCards(selectedPlayCard);
                PoolManager.Pools["Pool"].Despawn(selectedPlayCard.transform, scalerObj.transform);
            }
            else {
                selectedData.amount -= damage;
                selectedData.DisplayValues();
                yield return new WaitForSeconds(0.5f);
            }

            // Neighbours are handled left then right, one after the other; each removal adds 0.9 s
            // of waiting before the next neighbour starts.
            if (cardLeft != null || cardRight != null)
            {
                GameObject[] targets = new GameObject[] { cardLeft, cardRight };
                foreach (GameObject target in targets)
                {
                    if (target != null)
                    {
                        cardData targetData = target.GetComponent<cardData>();
                        // The splash floater and hit effects play even when splash is 0, which
                        // shows "-0".
                        CreateFloaterAtCard(target, "-" + splashDamage.ToString());
                        StartCoroutine(CreateAttackParticleAt(target));
                        StartCoroutine(Shake(8, 0.3f));
                        target.GetComponent<cardData>().Hit();

                        audioPlayer.PlaySounds(new string[] { "monsterHit1", "monsterHit2" });

                        // A neighbour that already had 0 or less is removed whatever the splash. A
                        // positive neighbour is removed only if the splash brings it to 0 or
                        // below. Example: amount 2 with splash 2 is removed, while amount 5 with
                        // splash 2 drops to 3.
                        if (targetData.amount > 0)
                        {
                            if (targetData.amount - splashDamage <= 0)
                            {
                                targetData.amount = 0;
                                targetData.DisplayValues();
                                yield return new WaitForSeconds(0.4f);
                                target.GetComponent<cardData>().FadeOut(true);
                                yield return new WaitForSeconds(0.5f);
                                target.GetComponent<BoxCollider>().enabled = false;

                                PlayCardsRemove(target);
                                AddCardToRemovedCards(target);
                                PoolManager.Pools["Pool"].Despawn(target.transform, scalerObj.transform);
                            }
                            else {
                                targetData.amount -= splashDamage;
                                targetData.DisplayValues();
                            }
                        }
                        else {
                            yield return new WaitForSeconds(0.4f);
                            target.GetComponent<cardData>().FadeOut(true);
                            yield return new WaitForSeconds(0.5f);
                            target.GetComponent<BoxCollider>().enabled = false;

                            PlayCardsRemove(target);
                            AddCardToRemovedCards(target);
                            PoolManager.Pools["Pool"].Despawn(target.transform, scalerObj.transform);
                        }
                    }
                }
            }
        }
        else {
            CreateFloaterAtCard(selectedPlayCard, LanguageManager.GetText("game.missed"));
        }

        yield return new WaitForSeconds(0.5f);
        // The 0.5 s wait before this despawn also covers the hand's fade, which was started near
        // the top of the coroutine.
        PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);

        if (activeMagicHand == leftHand)
        {
            leftHand = null;
        }
        else if (activeMagicHand == rightHand)
        {
            rightHand = null;
        }

        selectedPlayCard = null;
        activeMagicHand = null;

        UpdateDeckDisplay();
        StartCoroutine(CoCheckIfRoomIsComplete());
    }

    /// <summary>
    /// Battlecry: sets every non-empty neighbour's amount to the selected card's amount. A
    /// special-card neighbour changes only if its amount is above 0; otherwise it shows
    /// "game.missed".
    /// </summary>
    IEnumerator CoBattlecry()
    {
        activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
        iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100.0f, "islocal", true, "time", 0.3f));
        yield return new WaitForSeconds(0.5f);
        // The sound played is "ability/equalize", which matches what this coroutine does to the
        // neighbours.
        StartCoroutine(ActivateSpecialCard(activeMagicHand));

        audioPlayer.PlaySound("ability/equalize");

        GameObject cardLeft = null;
        GameObject cardRight = null;

        for (int i = 0; i < playCards.Length; i++)
        {
            if (playCards[i] == selectedPlayCard)
            {

                if ((i - 1 >= 0) && (playCards[i - 1] != empty))
                {
                    cardLeft = playCards[i - 1];
                }

                if ((i + 1 < playCards.Length) && (playCards[i + 1] != empty))
                {
                    cardRight = playCards[i + 1];
                }
            }
        }

        // With no neighbours the miss floater is shown at the hand and canSkip is left as it was.
        if (cardLeft == null && cardRight == null)
        {
            CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("game.missed"));
        }
        else {
            GameObject[] targets = new GameObject[] { cardLeft, cardRight };

            foreach (GameObject target in targets)
            {
                if (target != null)
                {
                    // Special neighbours with 0 or less are not revived; they only show
                    // "game.missed".
                    if (target.GetComponent<cardData>().specialCard)
                    {
                        if (target.GetComponent<cardData>().amount > 0)
                        {
                            // canSkip is cleared only in branches where a neighbour's amount is
                            // changed.
                            canSkip = false;
                            // This can lower as well as raise a neighbour. Example: selected 4
                            // turns a 9 into 4 and leaves maxAmount at 9, but turns a 2 with max 2
                            // into 4 and lifts its max to 4.
                            target.GetComponent<cardData>().amount = selectedPlayCard.GetComponent<cardData>().amount;
                            if (target.GetComponent<cardData>().amount > target.GetComponent<cardData>().maxAmount)
                            {
                                target.GetComponent<cardData>().maxAmount = target.GetComponent<cardData>().amount;
                            }
                            target.GetComponent<cardData>().DisplayValues();
                            StartCoroutine(Shake(8, 0.3f));
                            target.GetComponent<cardData>().Hit();
                            // The floater shows the new value without a sign, because the amount
                            // was replaced, not added to.
                            CreateFloaterAtCard(target, "" + selectedPlayCard.GetComponent<cardData>().amount);
                        }
                        else {
                            CreateFloaterAtCard(target, LanguageManager.GetText("game.missed"));
                        }
                    }
                    else {
                        canSkip = false;
                        target.GetComponent<cardData>().amount = selectedPlayCard.GetComponent<cardData>().amount;
                        if (target.GetComponent<cardData>().amount > target.GetComponent<cardData>().maxAmount)
                        {
                            target.GetComponent<cardData>().maxAmount = target.GetComponent<cardData>().amount;
                        }
                        target.GetComponent<cardData>().DisplayValues();
                        StartCoroutine(Shake(8, 0.3f));
                        target.GetComponent<cardData>().Hit();
                        CreateFloaterAtCard(target, "" + selectedPlayCard.GetComponent<cardData>().amount);
                    }
                }
            }
        }

        activeMagicHand.GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);

        if (activeMagicHand == leftHand)
        {
            leftHand = null;
        }
        else if (activeMagicHand == rightHand)
        {
            rightHand = null;
        }

        selectedPlayCard = null;
        activeMagicHand = null;

        UpdateDeckDisplay();
        StartCoroutine(CoCheckIfRoomIsComplete());
    }

    /// <summary>
    /// Betrayal: the selected card hits each non-empty neighbour with its own amount. A
    /// special-card neighbour is removed outright. Other neighbours are removed when their amount
    /// is at or below the attacker's, and reduced otherwise. The selected card itself is never
    /// changed.
    /// </summary>
    IEnumerator CoBetrayal()
    {
        activeMagicHand.GetComponent<cardData>().MoveCardToLayer(GetNextHighestSortLayer());
        audioPlayer.PlaySounds(new string[] { "cardHoerniPlay1", "cardHoerniPlay3" });
        iTween.MoveTo(activeMagicHand, iTween.Hash("x", selectedPlayCard.transform.localPosition.x, "y", selectedPlayCard.transform.localPosition.y - 100.0f, "islocal", true, "time", 0.3f));
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(ActivateSpecialCard(activeMagicHand));

        GameObject cardLeft = null;
        GameObject cardRight = null;

        for (int i = 0; i < playCards.Length; i++)
        {
            if (playCards[i] == selectedPlayCard)
            {
                if ((i - 1 >= 0) && (playCards[i - 1] != empty))
                {
                    cardLeft = playCards[i - 1];
                }

                if ((i + 1 < playCards.Length) && (playCards[i + 1] != empty))
                {
                    cardRight = playCards[i + 1];
                }
            }
        }

        if (cardLeft == null && cardRight == null)
        {
            // With no neighbours the hand shows "game.missed" and nothing else happens before
            // cleanup.
            CreateFloaterAtCard(activeMagicHand, LanguageManager.GetText("game.missed"));
        }
        else {
            GameObject[] targets = new GameObject[] { cardLeft, cardRight };

            foreach (GameObject target in targets)
            {
                if (target != null)
                {
                    // This flag is set for every found neighbour and is not reset anywhere in this
                    // coroutine.
                    displayMonsterAttackFx = true;
                    // Special cards are removed whatever their amount. Each removal waits 0.9 s
                    // before the next neighbour, so left and right play in turn.
                    if (target.GetComponent<cardData>().specialCard)
                    {
                        canSkip = false;
                        CreateFloaterAtCard(target, LanguageManager.GetText("game.remove"));
                        audioPlayer.PlaySound("ability/betrayal");
                        StartCoroutine(CreateAttackParticleAt(target));
                        StartCoroutine(Shake(8, 0.3f));
                        target.GetComponent<cardData>().Hit();
                        yield return new WaitForSeconds(0.4f);
                        target.GetComponent<cardData>().FadeOut(true);
                        AddCardToRemovedCards(target);
                        yield return new WaitForSeconds(0.5f);
                        target.GetComponent<BoxCollider>().enabled = false;
                        PlayCardsRemove(target);
                        PoolManager.Pools["Pool"].Despawn(target.transform, scalerObj.transform);
                    }
                    else if (selectedPlayCard.GetComponent<cardData>().amount >= target.GetComponent<cardData>().amount)
                    {
                        canSkip = false;
                        CreateFloaterAtCard(target, "-" + selectedPlayCard.GetComponent<cardData>().amount);
                        audioPlayer.PlaySound("ability/betrayal");
                        StartCoroutine(Shake(8, 0.3f));
                        StartCoroutine(CreateAttackParticleAt(target));
                        target.GetComponent<cardData>().Hit();
                        target.GetComponent<cardData>().amount = 0;
                        target.GetComponent<cardData>().DisplayValues();
                        yield return new WaitForSeconds(0.4f);
                        target.GetComponent<cardData>().FadeOut(true);
                        AddCardToRemovedCards(target);
                        yield return new WaitForSeconds(0.5f);
                        target.GetComponent<BoxCollider>().enabled = false;
                        PlayCardsRemove(target);
                        PoolManager.Pools["Pool"].Despawn(target.transform, scalerObj.transform);
                    }
                    else {
                        CreateFloaterAtCard(target, "-" + selectedPlayCard.GetComponent<cardData>().amount);
                        audioPlayer.PlaySound("ability/betrayal");
                        StartCoroutine(Shake(8, 0.3f));
                        StartCoroutine(CreateAttackParticleAt(target));
                        target.GetComponent<cardData>().Hit();
                        target.GetComponent<cardData>().amount -= selectedPlayCard.GetComponent<cardData>().amount;
                        target.GetComponent<cardData>().DisplayValues();
                    }
                }
            }
        }

        // The hand's collider is switched off only after all neighbour effects, including the
        // removal waits, have finished.
        activeMagicHand.GetComponent<BoxCollider>().enabled = false;
        yield return new WaitForSeconds(0.5f);
        PoolManager.Pools["Pool"].Despawn(activeMagicHand.transform, scalerObj.transform);

        if (activeMagicHand == leftHand)
        {
            leftHand = null;
        }
        else if (activeMagicHand == rightHand)
        {
            rightHand = null;
        }

        selectedPlayCard = null;
        activeMagicHand = null;

        UpdateDeckDisplay();
        StartCoroutine(CoCheckIfRoomIsComplete());
    }
}
