/*
 * Runs a computer opponent that chooses and rolls dice, lays two of its own cards on the left and
 * right fields, and keeps guesses of the card types in its own slots (mySlot0Type/mySlot1Type) and
 * in the player's (playerSlot0Type/playerSlot1Type). CardCheck and CardOn revise those guesses
 * whenever cards are seen, flipped or exchanged. A contradiction clears faith and can expose the
 * player's compass, clock or glass, which the ganpa popup announces. Poster countdowns in
 * usedPCPoster, set and spent by FeedBackRollTheDice, steer dice choice and compass use.
 * SetReadyStage resets each set through Starting, and CardReadyStage fills putedCard, which
 * CardChangeStage and CardOn later read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MCommonEnemy : MEnemy
{
    /// <summary>
    /// Clock cooldown: UseClockSkill sets it to 2 and each SetOver lowers it by one, so the clock
    /// is usable again after two SetOver calls. SetReadyStage only tries the clock at 0, and Awake
    /// starts it at 0 or 1.
    /// </summary>
    private int clockCoolTime = 0;
    /// <summary>
    /// Compass cooldown, handled the same way: UseCompassSkill sets it to 2 and refuses to run
    /// unless it is 0. SetOver counts it down, floored at 0.
    /// </summary>
    private int compassCoolTime = 0;
    /// <summary>
    /// Items the opponent holds, each checked with Contains for Poster, Compass, Clock or Glass.
    /// Awake fills it only on stage 12, and it holds no duplicates.
    /// </summary>
    public List<EStaff> havedStaff = new List<EStaff>();
    /// <summary>
    /// Set by UseCompassSkill and cleared at the start of SetReadyStage. SetReadyStage reads it so
    /// that a set with a compass use gets no clock use.
    /// </summary>
    public bool compassUsedThisSet;
    /// <summary>
    /// Set by UseClockSkill and cleared by SetReadyStage and Starting. While set, UseCompassSkill
    /// returns at once. NoticeClock acts only while it is set.
    /// </summary>
    public bool clockUsedThisSet;
    /// <summary>
    /// Types the opponent laid in CardReadyStage, with index 0 for the left field and 1 for the
    /// right. CardChangeStage restores the own guesses from it. CardOn uses it as the player's
    /// guess after an unnoticed player compass.
    /// </summary>
    public ECardType[] putedCard = new ECardType[2];
    /// <summary>
    /// Copy of putedCard, taken only when UseCompassSkill runs without ignore. While both entries
    /// are known, CardOn counts a seen player card that matches neither entry as a change.
    /// </summary>
    public ECardType[] putedCardShoot = new ECardType[2];
    /// <summary>
    /// Two poster countdowns, chosen by isKnownMyPosition. PCPosPosterSetter sets one to 3, and
    /// each FeedBackRollTheDice lowers them by one, floored at 0. The two getters map the entries
    /// to the enemy side and the player side.
    /// </summary>
    private int[] usedPCPoster = new int[2] { 0, 0 };
    /// <summary>
    /// Face-up state of the opponent's own slots as last recorded. CardOn compares it with the live
    /// state, and a flip since the last record counts as a change.
    /// </summary>
    private bool[] mycardOpened = new bool[2] { false, false };
    /// <summary>
    /// Face-up state of the player's slots as last recorded. CardOn and the free-talk handlers
    /// resync it from player.GetSlot.
    /// </summary>
    private bool[] pccardOpened = new bool[2] { false, false };
    /// <summary>
    /// Set by CheckCompass when it finds a position mismatch in a set where the player used the
    /// compass. It names the compass in the detection popup, and it stops CardOn from treating
    /// later changes as a fresh compass.
    /// </summary>
    private bool usedPCCompassNow;
    private bool usedPCCompassBefore;
    /// <summary>
    /// Set by NoticeClock. It adds the watch to the popup, cancels faith in
    /// CatchPlayerCardExchange, and makes ChangeOrNoted swap when both player guesses are Unknown.
    /// </summary>
    public bool usedPCClockNow;
    /// <summary>
    /// Set by NoticeGlass. It makes CardReadyStage force the opponent's cards over once player
    /// cards have been shown, and it makes ChangeOrNoted ask for a swap.
    /// </summary>
    private bool usedPCGlassNow;
    /// <summary>
    /// Belief about the position, compared against isMyPostion. UseCompassSkill flips both
    /// together, so a difference arises only when isMyPostion is changed outside this class.
    /// CheckCompass reads such a difference as the player's compass and resyncs the two. The flag
    /// also selects which usedPCPoster entry belongs to which side.
    /// </summary>
    private bool isKnownMyPosition = true;
    public bool isMyPostion = true;
    /// <summary>
    /// Set by PCPosPosterSetter. UsedPosterByPC shows the poster notice once and then clears it.
    /// </summary>
    public bool usedPosterThisSet = false;
    /// <summary>
    /// Re-armed in Starting each set. Cleared once a compass notice has been shown, so
    /// UsedPosterByPC names the compass at most once per set.
    /// </summary>
    private bool ganpadCompass = false;
    /// <summary>
    /// Popup object for detection notices. Its child at index 2 carries the MLocalText message. It
    /// is shown for 2.5 seconds with the Detection animation and then hidden.
    /// </summary>
    public GameObject ganpa;
    /// <summary>
    /// While true, ClockedSeen0/1 are copied into the player guesses as if certain. Any seen card
    /// that contradicts a guess clears it.
    /// </summary>
    public bool faith = false;
    /// <summary>
    /// Set when the player rolls a 1 on a crow die. The next SetReadyStage reads it for its compass
    /// decision and then clears it.
    /// </summary>
    private bool usedCrowPClastTurn = false;
    /// <summary>
    /// Starts a player-side poster countdown of 3. With isKnownMyPosition false it writes entry 0,
    /// otherwise entry 1. These are the same entries UsedPCPosPosterGetter reads when the opponent
    /// holds no Poster.
    /// </summary>
    private void PCPosPosterSetter()
    {
        usedPosterThisSet = true;
        if (!isKnownMyPosition) { usedPCPoster[0] = 3; }
        else { usedPCPoster[1] = 3; }
    }

    /// <summary>
    /// On stage 12, draws the held items at random before base.Awake runs, then rolls the starting
    /// cooldowns.
    /// </summary>
    protected override void Awake()
    {
        if(StageNum == 12)
        {
            // Random.Range with ints excludes the upper bound, so 0 to 3 items are drawn from the
            // four values 0..3. With at most three drawn, the retry loop always finds an unused
            // value and ends.
            int randlimit = Random.Range(0, 4);
            for (int i = 0; i < randlimit; i++)
            {
                EStaff randedStaff = (EStaff)Random.Range(0, 4);
                while (havedStaff.Contains(randedStaff))
                {
                    randedStaff = (EStaff)Random.Range(0, 4);
                }
                havedStaff.Add(randedStaff);
            }
        }
        base.Awake();

        // Each cooldown starts at 0 or 1, so an item is usable in the first set or only after one
        // SetOver.
        clockCoolTime = Random.Range(0, 2);
        compassCoolTime = Random.Range(0, 2);
    }

    /// <summary>
    /// Stores the given types as the ClockedSeen guesses. These become the player guesses while
    /// faith is true.
    /// </summary>
    public override void ThinkPlayerSlotType(ECardType A, ECardType B)
    {
        ClockedSeen0 = A;
        ClockedSeen1 = B;
    }

    /// <summary>
    /// Resyncs isKnownMyPosition when it differs from isMyPostion. If the player used the compass
    /// this set, the mismatch is booked as a compass seen now; otherwise it is booked as a compass
    /// from an earlier turn. If the two flags already agree, nothing changes.
    /// </summary>
    private void CheckCompass()
    {
        if (isKnownMyPosition != isMyPostion && player.compassUsedThisSet)
        {
            isKnownMyPosition = isMyPostion;
            usedPCCompassNow = true;
            Debug.Log("현재 턴에 사용한 나침반을 눈치챔");
        }
        else if (isKnownMyPosition != isMyPostion)
        {
            isKnownMyPosition = isMyPostion;
            usedPCCompassBefore = true;
            Debug.Log("언젠가의 턴에 사용한 나침반을 눈치챔");
        }
    }

    /// <summary>
    /// Returns the enemy-side poster count. It is a fixed 4 while the opponent holds a Poster and
    /// isKnownMyPosition is true, and the matching decrement leaves that 4 alone. Without a Poster
    /// and with a known position it returns entry 0. In all other cases it returns entry 1.
    /// </summary>
    private int UsedEnemyPosPosterGetter()
    {
        if (havedStaff.Contains(EStaff.Poster) && isKnownMyPosition) { return 4; }
        else if (!havedStaff.Contains(EStaff.Poster) && isKnownMyPosition) { return usedPCPoster[0]; }
        else { return usedPCPoster[1]; }
    }
    /// <summary>
    /// Mirror of the enemy-side getter for the player side. It is a fixed 4 with a Poster and
    /// isKnownMyPosition false. Without a Poster and with the position not known it returns entry
    /// 0. In all other cases it returns entry 1.
    /// </summary>
    private int UsedPCPosPosterGetter()
    {
        if (havedStaff.Contains(EStaff.Poster) && !isKnownMyPosition) { return 4; }
        else if (!havedStaff.Contains(EStaff.Poster) && !isKnownMyPosition) { return usedPCPoster[0]; }
        else { return usedPCPoster[1]; }
    }
    /// <summary>
    /// Lowers the entry the enemy-side getter reads, floored at 0. It does nothing when that getter
    /// returns its fixed 4. For example, entry 0 at 1 drops to 0 and then stays at 0.
    /// </summary>
    private void UsedEnemyPosPosterDec()
    {
        if (havedStaff.Contains(EStaff.Poster) && isKnownMyPosition) { return; }
        else if (!havedStaff.Contains(EStaff.Poster) && isKnownMyPosition) 
        {
            usedPCPoster[0]--;
            if (usedPCPoster[0] < 0)
            {
                usedPCPoster[0] = 0;
            }
        }
        else 
        {
            usedPCPoster[1]--;
            if (usedPCPoster[1] < 0)
            {
                usedPCPoster[1] = 0;
            }
        }
    }
    /// <summary>
    /// Same as the enemy-side decrement, but for the entry the player-side getter reads. It skips
    /// the fixed-4 case.
    /// </summary>
    private void UsedPCPosPosterDec()
    {
        if (havedStaff.Contains(EStaff.Poster) && !isKnownMyPosition) { return; }
        else if (!havedStaff.Contains(EStaff.Poster) && !isKnownMyPosition)
        {
            usedPCPoster[0]--;
            if (usedPCPoster[0] < 0)
            {
                usedPCPoster[0] = 0;
            }
        }
        else
        {
            usedPCPoster[1]--;
            if (usedPCPoster[1] < 0)
            {
                usedPCPoster[1] = 0;
            }
        }
    }


    /// <summary>
    /// Records that the player's glass was noticed. CardReadyStage, ChangeOrNoted and the
    /// CardChangeStage popup read the flag.
    /// </summary>
    public void NoticeGlass()
    {
        usedPCGlassNow = true;
    }
    /// <summary>
    /// Acts only while the opponent's own clock is active this set (noteNotChecked and
    /// clockUsedThisSet both set). The player's clock counts as noticed when the player used it in
    /// the same set.
    /// </summary>
    public void NoticeClock()
    {
        if (!noteNotChecked)
        {
            return;
        }
        if (!clockUsedThisSet)
        {
            return;
        }
        // The earlier value is kept so the reaction runs only on the false-to-true change. It
        // drops faith, refreshes the memos and rechecks the cards, and repeated calls within a set
        // do nothing more.
        bool stay = usedPCClockNow;
        usedPCClockNow = clockUsedThisSet && player.clockUsedThisSet;
        if (!stay && usedPCClockNow)
        {
            faith = false;
            frame0.SeetheMemo();
            frame1.SeetheMemo();
            sculpture0.SeetheMemo();
            sculpture1.SeetheMemo();
            Debug.Log("적이 나의 회중시계 사용을 눈치챔");
            CardCheck();
        }

    }

    /// <summary>
    /// Sets currentSelectedDice. Special dice come before normal ones, so each Find returns a
    /// special die first when one fits.
    /// </summary>
    public override void StartDiceSelection()
    {
        List<MDice> dice = GetPocket().GetSpecialDices();
        dice.AddRange(GetPocket().GetNormalDices());
        // The five types that RolltheDice shows with its six material when a poster forces a 6.
        List<MDice.EDiceType> notHave6 = new List<MDice.EDiceType>();
        notHave6.Add(MDice.EDiceType.SpecialCrow);
        notHave6.Add(MDice.EDiceType.SpecialMonkey);
        notHave6.Add(MDice.EDiceType.SpecialFox);
        notHave6.Add(MDice.EDiceType.SpecialWolf);
        notHave6.Add(MDice.EDiceType.SpecialDog);
        List<MDice.EDiceType> notHave1 = new List<MDice.EDiceType>();
        notHave1.Add(MDice.EDiceType.SpecialSwallow);
        notHave1.Add(MDice.EDiceType.SpecialGorilla);
        notHave1.Add(MDice.EDiceType.SpecialCat);
        notHave1.Add(MDice.EDiceType.SpecialPelican);
        notHave1.Add(MDice.EDiceType.SpecialDog);
        notHave1.Add(MDice.EDiceType.SpecialLizard);
        // With an enemy-side poster active, the first die outside notHave6 is taken.
        if (UsedEnemyPosPosterGetter() > 0)
        {
            if(dice.FindIndex(x=> !notHave6.Contains(x.Type)) != -1)
            {
                currentSelectedDice = dice.Find(x => !notHave6.Contains(x.Type));
                return;
            }
        }
        else if (UsedPCPosPosterGetter() > 0)
        {
            // With a player-side poster active, a crow is preferred, then a fox, monkey or snake,
            // then any die outside notHave1.
            if (dice.FindIndex(x => x.Type == MDice.EDiceType.SpecialCrow) != -1)
            {
                currentSelectedDice = dice.Find(x => x.Type == MDice.EDiceType.SpecialCrow);
                return;
            }
            if (dice.FindIndex(x => x.Type == MDice.EDiceType.SpecialFox || x.Type == MDice.EDiceType.SpecialMonkey || x.Type == MDice.EDiceType.SpecialSnake) != -1)
            {
                currentSelectedDice = dice.Find(x => x.Type == MDice.EDiceType.SpecialFox || x.Type == MDice.EDiceType.SpecialMonkey || x.Type == MDice.EDiceType.SpecialSnake);
                return;
            }
            if (dice.FindIndex(x => !notHave1.Contains(x.Type)) != -1)
            {
                currentSelectedDice = dice.Find(x => !notHave1.Contains(x.Type));
                return;
            }
        }
        // Random pick over all dice. It is used when no poster count is active or when the
        // preferred searches above find nothing.
        currentSelectedDice = dice[Random.Range(0, dice.Count)];
    }

    /// <summary>
    /// Adds two special dice by stage. Stages 6 to 11 get fixed pairs, and every other stage gets a
    /// type cast from id. Every branch except stage 7 adds a crow.
    /// </summary>
    public override void StartSpecialDiceSelection(MCharacter character)
    {
        // Random.Range(1, 7) gives 1 to 6, so id is one of 2, 4, 6, 8, 10 or 12. It is used only
        // in the default branch.
        int id = Random.Range(1, 7) * 2;
        switch (StageNum)
        {
            case 6:
                _pocket.Insert(MDice.EDiceType.SpecialSnake);
                _pocket.Insert(MDice.EDiceType.SpecialCrow);
                return;
            case 7:
                _pocket.Insert(MDice.EDiceType.SpecialPelican);
                _pocket.Insert(MDice.EDiceType.SpecialCat);
                return;
            case 8:
                _pocket.Insert(MDice.EDiceType.SpecialPelican);
                _pocket.Insert(MDice.EDiceType.SpecialCrow);
                return;
            case 9:
                _pocket.Insert(MDice.EDiceType.SpecialDog);
                _pocket.Insert(MDice.EDiceType.SpecialCrow);
                return;
            case 10:
                _pocket.Insert(MDice.EDiceType.SpecialGorilla);
                _pocket.Insert(MDice.EDiceType.SpecialCrow);
                return;
            case 11:
                _pocket.Insert(MDice.EDiceType.SpecialLizard);
                _pocket.Insert(MDice.EDiceType.SpecialCrow);
                return;
            default:
                _pocket.Insert((MDice.EDiceType)id);
                _pocket.Insert(MDice.EDiceType.SpecialCrow);
                return;
        }
    }
    /// <summary>
    /// Updates poster state after both dice are rolled. It decides from local copies of the counts,
    /// and the stored counters change only through PCPosPosterSetter and the two decrements at the
    /// end.
    /// </summary>
    public void FeedBackRollTheDice(MDice dicePlayer, MDice dice, int dicePlayerCount, int diceCount)
    {
        List<MDice.EDiceType> notHave6 = new List<MDice.EDiceType>();
        notHave6.Add(MDice.EDiceType.SpecialCrow);
        notHave6.Add(MDice.EDiceType.SpecialMonkey);
        notHave6.Add(MDice.EDiceType.SpecialFox);
        notHave6.Add(MDice.EDiceType.SpecialWolf);
        notHave6.Add(MDice.EDiceType.SpecialDog);
        // The 3 taken off these copies only shapes this call's decisions. For example, an
        // enemy-side count of 4 with a non-6 enemy roll becomes 1 here.
        int countAE = UsedEnemyPosPosterGetter();
        int countAP = UsedPCPosPosterGetter();
        // With both sides active, the enemy side is charged when the enemy die is not a 6.
        // Otherwise the player side is charged when the player die is not a 6. At most one side is
        // reduced.
        if(countAE > 0 && countAP > 0)
        {
            if(diceCount != 6) { countAE -= 3; }
            else if(dicePlayerCount != 6) { countAP -= 3; }
        }
        else
        {
            if( countAE > 0 && diceCount != 6)  { countAE -= 3; }
            else if (countAP > 0 && dicePlayerCount != 6) { countAP -= 3; }
        }
        // EnemyP6 means the enemy side has no count left after the reduction and the enemy rolled
        // a 6 on one of the notHave6 types. PCP6 is the same test for the player.
        bool EnemyP6 = (countAE == 0 && diceCount == 6 && notHave6.Contains(dice.Type));
        bool PCP6 = (countAP == 0 && dicePlayerCount == 6 && notHave6.Contains(dicePlayer.Type));
        // The first matching branch alone runs. CheckCompass looks for a player compass, and
        // PCPosPosterSetter starts a player-side countdown. Trace: with no counts, a player 6 on a
        // crow makes PCP6 true and reaches the PCP6-only branch, which sets a countdown of 3.
        if(countAE > 0 && countAP > 0 && diceCount != 6) { CheckCompass(); }
        else if(countAE > 0 && countAP > 0 && dicePlayerCount != 6) { CheckCompass(); }
        else if(countAP > 0 && dicePlayerCount != 6 && countAE == 0) { CheckCompass(); }
        else if(countAE > 0 && diceCount != 6 && countAP == 0) { CheckCompass(); }
        else if(EnemyP6 && countAP > 0) { CheckCompass(); }
        else if(PCP6 && countAE > 0) { if(diceCount != 6) { CheckCompass(); } else { PCPosPosterSetter(); } }
        else if(PCP6) { PCPosPosterSetter(); }
        else if (EnemyP6) { CheckCompass(); PCPosPosterSetter(); }
        // The decrements run after the decision. With no Poster held, a countdown set in this call
        // is the entry the player-side decrement lowers, so it leaves this call at 2.
        UsedPCPosPosterDec();
        UsedEnemyPosPosterDec();
        // Remembered for the compass test in the next SetReadyStage.
        if (dicePlayer.Type == MDice.EDiceType.SpecialCrow && dicePlayerCount == 1) { usedCrowPClastTurn = true; }
    }
    /// <summary>
    /// Shows at most one notice per call, tried in this order: poster with compass, poster alone,
    /// compass alone. Each waits for the Detection conversation first, but only the first time it
    /// is needed.
    /// </summary>
    public IEnumerator UsedPosterByPC()
    {
        // Needs a poster used this set and a poster still left to the player on either side.
        if(usedPosterThisSet && (player.posterLeft[1] > 0 || player.posterLeft[0] > 0))
        {
            if (ganpadCompass && usedPCCompassNow)
            {
                // Talks only while the Detection conversation has not yet been counted.
                if (talker.GetConvCount(EConvType.Detection) < 1)
                {
                    yield return StartCoroutine(talker.Talk(EConvType.Detection));
                }
                usedPosterThisSet = false;
                ganpadCompass = false;
                if (MLocalText.currentLocation == MLocalText.ELocal.kr)
                {
                    ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("상대 플레이어가 '" + MSaver.GetKey("Compass") + "' '" + MSaver.GetKey("Poster") + "' 사용을 의심합니다.");
                }
                if (MLocalText.currentLocation == MLocalText.ELocal.en)
                {
                    ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("Your opponent suspects you of using the '" + MSaver.GetKey("Compass") + "' '" + MSaver.GetKey("Poster") + "'.");
                }
                if (MLocalText.currentLocation == MLocalText.ELocal.ja)
                {
                    ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("相手プレイヤーが'" + MSaver.GetKey("Compass") + "' '" + MSaver.GetKey("Poster") + "'の使用を疑っています。");
                }
                if (MLocalText.currentLocation == MLocalText.ELocal.cn_s)
                {
                    ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("对手怀疑你在使用'" + MSaver.GetKey("Compass") + "' '" + MSaver.GetKey("Poster") + "'。");
                }
                if (MLocalText.currentLocation == MLocalText.ELocal.cn_t)
                {
                    ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("對手懷疑你在使用'" + MSaver.GetKey("Compass") + "' '" + MSaver.GetKey("Poster") + "'。");
                }
                ganpa.SetActive(true);
                ganpa.GetComponent<Animator>().Play("Detection", 0, 0f);

                // The popup stays for 2.5 seconds and is then hidden. yield break ends the call,
                // so any other notice waits for a later call.
                yield return new WaitForSeconds(2.5f);
                ganpa.SetActive(false);
                yield break;
            }
        }

        // Reached when the combined notice did not apply. ganpadCompass is left as it is here, so
        // the compass can still be named later.
        if (usedPosterThisSet && (player.posterLeft[1] > 0 || player.posterLeft[0] > 0))
        {
            if (talker.GetConvCount(EConvType.Detection) < 1)
            {
                yield return StartCoroutine(talker.Talk(EConvType.Detection));
            }
            usedPosterThisSet = false;
            if (MLocalText.currentLocation == MLocalText.ELocal.kr)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("상대 플레이어가 '" + MSaver.GetKey("Poster") + "' 사용을 의심합니다.");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.en)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("Your opponent suspects you of using the '" + MSaver.GetKey("Poster") + "'.");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.ja)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("相手プレイヤーが '" + MSaver.GetKey("Poster") + "'の使用を疑っています。");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.cn_s)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("对手怀疑你在使用'" + MSaver.GetKey("Poster") + "'。");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.cn_t)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("對手懷疑你在使用'" + MSaver.GetKey("Poster") + "'。");
            }
            ganpa.SetActive(true);
            ganpa.GetComponent<Animator>().Play("Detection", 0, 0f);

            yield return new WaitForSeconds(2.5f);
            ganpa.SetActive(false);
            yield break;
        }

        // Compass alone. Clearing ganpadCompass stops it being named again this set.
        if (ganpadCompass && usedPCCompassNow)
        {
            if (talker.GetConvCount(EConvType.Detection) < 1)
            {
                yield return StartCoroutine(talker.Talk(EConvType.Detection));
            }
            ganpadCompass = false;
            if (MLocalText.currentLocation == MLocalText.ELocal.kr)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("상대 플레이어가 '" + MSaver.GetKey("Compass") + "' 사용을 의심합니다.");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.en)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("Your opponent suspects you of using the '" + MSaver.GetKey("Compass") + "'.");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.ja)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("相手プレイヤーが '" + MSaver.GetKey("Compass") + "'の使用を疑っています。");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.cn_s)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("对手怀疑你在使用'" + MSaver.GetKey("Compass") + "'。");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.cn_t)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("對手懷疑你在使用'" + MSaver.GetKey("Compass") + "'。");
            }
            ganpa.SetActive(true);
            ganpa.GetComponent<Animator>().Play("Detection", 0, 0f);

            yield return new WaitForSeconds(2.5f);
            ganpa.SetActive(false);
            yield break;
        }

    }

    /// <summary>
    /// Sets the dice visual and returns the rolled value.
    /// </summary>
    public override int RolltheDice()
    {
        bool isSpecialCards = currentSelectedDice.Type == MDice.EDiceType.SpecialCrow || currentSelectedDice.Type == MDice.EDiceType.SpecialMonkey || currentSelectedDice.Type == MDice.EDiceType.SpecialFox || currentSelectedDice.Type == MDice.EDiceType.SpecialWolf || currentSelectedDice.Type == MDice.EDiceType.SpecialDog;
        // && binds tighter than ||. The result is true when the player has a poster left on the
        // side matching isMyPostion (index 0 when true, 1 when false), or when the opponent holds
        // a Poster and isMyPostion is true.
        bool isHave6 = (isMyPostion && player.posterLeft[0] > 0 || !isMyPostion && player.posterLeft[1] > 0 || (isMyPostion && havedStaff.Contains(EStaff.Poster)));
        bool P6 = isSpecialCards && isHave6;
        if (P6)
        {
            phyDice.ExchangeNormalMaterial(6);
        }
        else
        {
            phyDice.SetPhyDiceMaterial(currentSelectedDice);
        }
        // Under a poster the result is a forced 6 whatever the die. The six material is shown only
        // for the five special types; other dice keep their own material while still returning 6.
        if (isHave6)
        {
            return 6;
        }

        return currentSelectedDice.Roll();
    }
    /// <summary>
    /// Per-set reset of beliefs, opened states and noticed-item flags. ganpadCompass is re-armed so
    /// a compass notice can show again this set. It ends by seeding a fresh guess with MakeBelieve.
    /// </summary>
    private void Starting()
    {
        usedPosterThisSet = false;

        // Clearing noteNotChecked keeps NoticeClock and the faith-driven MakeBelieve calls idle
        // until UseClockSkill sets it again.
        noteNotChecked = false;
        mySlot0Type = ECardType.Unknown;
        mySlot1Type = ECardType.Unknown;
        mycardOpened[0] = false;
        mycardOpened[1] = false;
        ganpadCompass = true;
        pccardOpened[0] = false;
        pccardOpened[1] = false;
        putedCard[0] = ECardType.Unknown;
        putedCard[1] = ECardType.Unknown;
        putedCardShoot[0] = ECardType.Unknown;
        putedCardShoot[1] = ECardType.Unknown;
        // Clearing wasFront makes CardChangeStage treat the player's cards as not shown yet this
        // set.
        player.SetWasFront(false);
        ClockedSeen0 = ECardType.Unknown;
        ClockedSeen1 = ECardType.Unknown;
        clockUsedThisSet = false;
        usedPCCompassNow = false;
        usedPCCompassBefore = false;
        usedPCClockNow = false;
        usedPCGlassNow = false;
        faith = false;

        frame0.SeetheMemo();
        frame1.SeetheMemo();
        sculpture0.SeetheMemo();
        sculpture1.SeetheMemo();

        playerSlot0Type = ECardType.Unknown;
        playerSlot1Type = ECardType.Unknown;
        MakeBelieve();
    }
    /// <summary>
    /// Starts a set. It may use the compass, then resets through Starting, then may use the clock.
    /// It finishes without waiting.
    /// </summary>
    public IEnumerator SetReadyStage()
    {
        // The counts are read before Starting runs. Starting does not touch usedPCPoster.
        compassUsedThisSet = false;
        clockUsedThisSet = false;
        int countAE = UsedEnemyPosPosterGetter();
        int countAP = UsedPCPosPosterGetter();

        List<MDice.EDiceType> notHave1 = new List<MDice.EDiceType>();
        notHave1.Add(MDice.EDiceType.SpecialSwallow);
        notHave1.Add(MDice.EDiceType.SpecialGorilla);
        notHave1.Add(MDice.EDiceType.SpecialCat);
        notHave1.Add(MDice.EDiceType.SpecialPelican);
        notHave1.Add(MDice.EDiceType.SpecialDog);
        notHave1.Add(MDice.EDiceType.SpecialLizard);
        // Compass with ignore set, so there is no dice-count gate and no putedCardShoot copy. The
        // first case needs an enemy-side count only, a player crow roll of 1 last turn, a die
        // outside notHave1, and a held Compass. The second case needs a player-side count only and
        // a held Compass.
        if (countAE > 0 && countAP == 0 && usedCrowPClastTurn && _pocket.GetAllDices().FindIndex(x=> !notHave1.Contains(x.Type)) != -1 && havedStaff.Contains(EStaff.Compass))
        {
            UseCompassSkill(true);
        }
        else if (countAE == 0 && countAP > 0 && havedStaff.Contains(EStaff.Compass))
        {
            UseCompassSkill(true);
        }

        // Starting runs after a possible compass, so it wipes the guesses that UseCompassSkill
        // swapped and reseeds them with MakeBelieve. compassUsedThisSet survives and is still read
        // below.
        Starting();
        // A player holding two cards of the same type must have that type in both slots.
        if (player.playerHadThisTurn.Count == 2 && player.playerHadThisTurn[0].GetCardType() == player.playerHadThisTurn[1].GetCardType())
        {
            playerSlot0Type = player.playerHadThisTurn[0].GetCardType();
            playerSlot1Type = player.playerHadThisTurn[1].GetCardType();
        }
        // The clock is used only at cooldown 0, when held, and with no compass this set.
        // UseCompassSkill in turn refuses after a clock use, so at most one of the two runs per
        // set.
        if (clockCoolTime == 0 && havedStaff.Contains(EStaff.Clock) && !compassUsedThisSet) { UseClockSkill(); }
        usedCrowPClastTurn = false;
        yield break;
    }
    /// <summary>
    /// Chooses which two hand cards go on the fields, places them, may force them over, then waits
    /// and may use the compass.
    /// </summary>
    public IEnumerator CardReadyStage()
    {
        // With its own clock active and faith set, the opponent reads the player's real slot types
        // into ClockedSeen.
        if (clockUsedThisSet && noteNotChecked && faith)
        {
            ThinkPlayerSlotType(player.GetSlot(0).GetCardData().GetCardType(), player.GetSlot(1).GetCardData().GetCardType());
        }

        if (player.GetSlot(0).GetIsFront() || player.GetSlot(1).GetIsFront())
        {
            player.SetWasFront(true);

        }
        pccardOpened[0] = player.GetSlot(0).GetIsFront();
        pccardOpened[1] = player.GetSlot(1).GetIsFront();
        CardCheck();

        // The guesses come from ClockedSeen under faith and from the tracked player guesses
        // otherwise.
        ECardType enemyThink0 = faith ? ClockedSeen0 : playerSlot0Type;
        ECardType enemyThink1 = faith ? ClockedSeen1 : playerSlot1Type;
        MHandCard rightSlot = null;
        MHandCard leftSlot = null;
        // Hand not of two cards: the right field is chosen against the guess for player slot 0 and
        // the left against slot 1. Each prefers the type one step after the guess in 0..2 order,
        // then the same type, then two steps after. Example: with guess 0 of 0, the right field
        // tries 1, then 0, then 2.
        if (enemyThink0 != ECardType.Unknown && enemyThink1 != ECardType.Unknown && playerHadThisTurn.Count != 2)
        {
            rightSlot = playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink0 + 1)%3));
            leftSlot = playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink1 + 1) % 3) && x != rightSlot && (rightSlot == null || x.GetCardType() != rightSlot.GetCardType()));


            // Each later pass fills only a field still null. A field never takes the other field's
            // card, nor one of the same type.
            rightSlot = rightSlot != null ? rightSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == enemyThink0 && x != leftSlot && (leftSlot == null || x.GetCardType() != leftSlot.GetCardType()));
            leftSlot = leftSlot != null ? leftSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == enemyThink1 && x != rightSlot && (rightSlot == null || x.GetCardType() != rightSlot.GetCardType()));


            rightSlot = rightSlot != null ? rightSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink0 + 2) % 3) && x != leftSlot && (leftSlot == null || x.GetCardType() != leftSlot.GetCardType()));
            leftSlot = leftSlot != null ? leftSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink1 + 2) % 3) && x != rightSlot && (rightSlot == null || x.GetCardType() != rightSlot.GetCardType()));
        }
        else if(enemyThink0 != ECardType.Unknown && enemyThink1 != ECardType.Unknown && playerHadThisTurn.Count == 2)
        {
            // Two-card hand: same preference order, but only the other field's card itself is
            // excluded, so both fields may hold the same type.
            rightSlot = playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink0 + 1) % 3));
            leftSlot = playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink1 + 1) % 3) && x != rightSlot);

            rightSlot = rightSlot != null ? rightSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == enemyThink0 && x != leftSlot);
            leftSlot = leftSlot != null ? leftSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == enemyThink1 && x != rightSlot);

            rightSlot = rightSlot != null ? rightSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink0 + 2) % 3) && x != leftSlot);
            leftSlot = leftSlot != null ? leftSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink1 + 2) % 3) && x != rightSlot);
        }
        else if (enemyThink0 != ECardType.Unknown && playerHadThisTurn.Count == 2)
        {
            // Only the slot-0 guess is known: the right field follows the preferences and the left
            // takes the other card.
            rightSlot = playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink0 + 1) % 3));
            rightSlot = rightSlot != null ? rightSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == enemyThink0);
            rightSlot = rightSlot != null ? rightSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink0 + 2) % 3));
            leftSlot = playerHadThisTurn.FirstOrDefault(x => x != rightSlot);
        }
        else if(enemyThink0 != ECardType.Unknown && playerHadThisTurn.Count != 2)
        {
            // Larger hand with only the slot-0 guess: the left field must differ in type from the
            // right.
            rightSlot = playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink0 + 1) % 3));
            rightSlot = rightSlot != null ? rightSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == enemyThink0);
            rightSlot = rightSlot != null ? rightSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink0 + 2) % 3));
            leftSlot = playerHadThisTurn.FirstOrDefault(x => x.GetCardType() != rightSlot.GetCardType());
        }
        else if (enemyThink1 != ECardType.Unknown && playerHadThisTurn.Count == 2)
        {
            // Only the slot-1 guess is known: the left field follows the preferences and the right
            // takes the other card.
            leftSlot = playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink1 + 1) % 3));
            leftSlot = leftSlot != null ? leftSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == enemyThink1);
            leftSlot = leftSlot != null ? leftSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink1 + 2) % 3));
            rightSlot = playerHadThisTurn.FirstOrDefault(x => x !=  leftSlot);
        }
        else if (enemyThink1 != ECardType.Unknown && playerHadThisTurn.Count != 2)
        {
            // Larger hand with only the slot-1 guess: the right field must differ in type from the
            // left.
            leftSlot = playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink1 + 1) % 3));
            leftSlot = leftSlot != null ? leftSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == enemyThink1);
            leftSlot = leftSlot != null ? leftSlot : playerHadThisTurn.FirstOrDefault(x => x.GetCardType() == (ECardType)(((int)enemyThink1 + 2) % 3));
            rightSlot = playerHadThisTurn.FirstOrDefault(x => x.GetCardType() != leftSlot.GetCardType());
        }
        else if(enemyThink0 == ECardType.Unknown && enemyThink1 == ECardType.Unknown && playerHadThisTurn.Count == 2)
        {
            // No guesses and two cards: they go out in a random order.
            int randed = Random.Range(0, 2);
            leftSlot = playerHadThisTurn[randed];
            rightSlot = playerHadThisTurn[1- randed];
        }
        else if(enemyThink0 == ECardType.Unknown && enemyThink1 == ECardType.Unknown && playerHadThisTurn.Count != 2)
        {
            // Adding 1 or 2 mod 3 always gives a different type. For example, 2 plus 2 is 4, which
            // mod 3 gives 1.
            int randing = Random.Range(0, 3);
            int randing2 = (randing + Random.Range(1, 3))%3;
            leftSlot = playerHadThisTurn.FirstOrDefault(x => (int)x.GetCardType() == randing);
            rightSlot = playerHadThisTurn.FirstOrDefault(x => (int)x.GetCardType() == randing2);
            // A hand without one of the drawn types gives a card of another type in its place.
            leftSlot = leftSlot != null ? leftSlot : playerHadThisTurn.FirstOrDefault(x => x != rightSlot && (rightSlot == null || x.GetCardType() != rightSlot.GetCardType()));
            rightSlot = rightSlot != null ? rightSlot : playerHadThisTurn.FirstOrDefault(x => x != leftSlot && x.GetCardType() != leftSlot.GetCardType());
        }
        // True when both guesses are known and each placed card is one step before its guess,
        // which is the last-resort preference. Example: guesses 0 and 1 with the right card of
        // type 2 and the left of type 0.
        bool ReadyForCompass = enemyThink0 != ECardType.Unknown && enemyThink1 != ECardType.Unknown && (int)enemyThink0 == ((int)rightSlot.GetCardType() + 1)%3 && (int)enemyThink1 == ((int)leftSlot.GetCardType() + 1) % 3;

        _field.GetRightField().SetCardData(rightSlot, _hand);
        _field.GetLeftField().SetCardData(leftSlot, _hand);
        _field.GetLeftField().SetCardObject();
        _field.GetRightField().SetCardObject();

        // putedCard keeps left at index 0 and right at index 1. The own guesses start from these
        // placed types.
        putedCard[0] = leftSlot.GetCardType();
        putedCard[1] = rightSlot.GetCardType();

        mySlot0Type = putedCard[0];
        mySlot1Type = putedCard[1];

        _field.GetLeftField().GetCardData().SetAlphaMaterial(false);
        _field.GetRightField().GetCardData().SetAlphaMaterial(false);
        // Once the player's glass is noticed and the player's cards have been face up this set,
        // both of the opponent's cards are forced over.
        if (usedPCGlassNow && player.GetWasFront())
        {
            _field.GetLeftField().ReverseForce(this);
            _field.GetRightField().ReverseForce(this);
        }
        // The face state is recorded after any forced flip, so CardOn does not count that flip as
        // a later change.
        mycardOpened[0] = GetSlot(0).GetIsFront();
        mycardOpened[1] = GetSlot(1).GetIsFront();

        SetMyCard(leftSlot.GetCardType(), rightSlot.GetCardType());

        yield return new WaitForSeconds(2f);
        // UseCompassSkill(false) still checks the clock, cooldown and dice-count gates, and copies
        // putedCard into putedCardShoot.
        if (ReadyForCompass && havedStaff.Contains(EStaff.Compass))
        {
            UseCompassSkill(false); 
        }
    }

    /// <summary>
    /// May peek at its own slots, revise guesses, use the compass, announce noticed items, swap its
    /// cards, and finally turn its cards up.
    /// </summary>
    public IEnumerator CardChangeStage()
    {
        // If the player's cards were never face up, the guesses are simply rechecked.
        if (!player.GetWasFront())
        {
            CardCheck();
        }

        if (player.GetWasFront())
        {
            // With Glass, CardOn treats face-down cards as seen, so the peek runs when either own
            // card is face up. The branch without Glass runs it when either card is face down.
            if (havedStaff.Contains(EStaff.Glass))
            {
                if(GetSlot(0).GetIsFront() || GetSlot(1).GetIsFront())
                {
                    GetSlot(0).ReverseAnimOnly(false);
                    GetSlot(1).ReverseAnimOnly(false);
                    yield return new WaitForSeconds(1f);
                    GetSlot(0).ReverseAnimOnly(true);
                    GetSlot(1).ReverseAnimOnly(true);
                    yield return new WaitForSeconds(1f);
                    bool changedCompass = false;
                    // Own slots now hold types other than the guesses, and no player compass has
                    // been noticed. The cards in the own slots become the player guesses, and the
                    // own guesses return to putedCard. changedCompass tells CardOn this change is
                    // already explained.
                    if (GetSlot(0).GetCardData().GetCardType() != mySlot0Type || GetSlot(1).GetCardData().GetCardType() != mySlot1Type)
                    {
                        if (!usedPCCompassNow)
                        {
                            playerSlot0Type = GetSlot(0).GetCardData().GetCardType();
                            playerSlot1Type = GetSlot(1).GetCardData().GetCardType();
                            mySlot0Type = putedCard[0];
                            mySlot1Type = putedCard[1];
                            changedCompass = true;
                        }
                    }
                    // forceView makes CardOn treat both own slots as seen during the recheck.
                    CardCheck(-1, true, changedCompass);
                }
                else
                {
                    CardCheck();
                }
            }
            else if (!havedStaff.Contains(EStaff.Glass))
            {
                if (!GetSlot(0).GetIsFront() || !GetSlot(1).GetIsFront())
                {
                    GetSlot(0).ReverseAnimOnly(false);
                    GetSlot(1).ReverseAnimOnly(false);
                    yield return new WaitForSeconds(1f);
                    GetSlot(0).ReverseAnimOnly(true);
                    GetSlot(1).ReverseAnimOnly(true);
                    yield return new WaitForSeconds(1f);
                    bool changedCompass = false;
                    if (GetSlot(0).GetCardData().GetCardType() != mySlot0Type || GetSlot(1).GetCardData().GetCardType() != mySlot1Type)
                    {
                        if (!usedPCCompassNow)
                        {
                            playerSlot0Type = GetSlot(0).GetCardData().GetCardType();
                            playerSlot1Type = GetSlot(1).GetCardData().GetCardType();
                            mySlot0Type = putedCard[0];
                            mySlot1Type = putedCard[1];
                            changedCompass = true;
                        }
                    }
                    CardCheck(-1, true, changedCompass);
                }
                else
                {
                    CardCheck();
                }
            }
        }

        // Decides whether to try the compass, using the flag named poster.
        bool poster = false;

        List<ECardType> aList = new List<ECardType>();
        List<ECardType> slotSame = new List<ECardType>();
        List<ECardType> slotAlphaSame = new List<ECardType>();
        // Under faith, the ClockedSeen guesses are taken as the player's types.
        if (faith)
        {
            playerSlot0Type = ClockedSeen0;
            playerSlot1Type = ClockedSeen1;
        }
        if(playerSlot0Type == ECardType.Unknown && playerSlot1Type == ECardType.Unknown && GetHand().ActiveHandSlots().Length == 0)
        {
            aList.Add(mySlot1Type);
            aList.Add(mySlot0Type);
            slotAlphaSame = aList.FindAll(x => (int)x == ((int)playerSlot0Type+1)%3 || (int)x == ((int)playerSlot1Type + 1) % 3);
            slotSame = aList.FindAll(x => (int)x == (int)playerSlot0Type % 3 || (int)x == (int)playerSlot1Type % 3);
        }
        else if(playerSlot0Type != ECardType.Unknown || playerSlot1Type != ECardType.Unknown)
        {
            // slotAlphaSame gathers own types one step after a known player type, and slotSame
            // gathers own types equal to one. With one player guess Unknown, only the own slot
            // with the same index as the known guess is compared.
            if (playerSlot0Type == ECardType.Unknown)
            {
                if (mySlot1Type != ECardType.Unknown)
                {
                    aList.Add(mySlot1Type);
                }
                slotAlphaSame = aList.FindAll(x => (int)x == ((int)playerSlot1Type + 1) % 3);
                slotSame = aList.FindAll(x => (int)x == (int)playerSlot1Type % 3);
            }
            else if(playerSlot1Type == ECardType.Unknown)
            {
                if (mySlot0Type != ECardType.Unknown)
                {
                    aList.Add(mySlot0Type);
                }
                slotAlphaSame = aList.FindAll(x => (int)x == ((int)playerSlot0Type + 1) % 3);
                slotSame = aList.FindAll(x => (int)x == (int)playerSlot0Type % 3);
            }
            else
            {
                if (mySlot1Type != ECardType.Unknown)
                {
                    aList.Add(mySlot1Type);
                }
                if (mySlot0Type != ECardType.Unknown)
                {
                    aList.Add(mySlot0Type);
                }
                slotAlphaSame = aList.FindAll(x => (int)x == ((int)playerSlot0Type + 1) % 3 || (int)x == ((int)playerSlot1Type + 1) % 3);
                slotSame = aList.FindAll(x => (int)x == (int)playerSlot0Type % 3 || (int)x == (int)playerSlot1Type % 3);
            }
        }

        // Two one-step matches mean no compass. One match leaves it to CalculatePoster. No matches
        // give CalculatePoster when both own types equal player types, and otherwise a compass
        // try. Empty lists also lead to the compass try.
        if (slotAlphaSame.Count != 2)
        {
            if(slotAlphaSame.Count == 1)
            {
                poster = CalculatePoster();
            }
            else
            {
                if(slotSame.Count == 2)
                {
                    poster = CalculatePoster();
                }
                else
                {
                    poster = true;
                }
            }
        }
        // Tries the compass only when the decision says so and the Compass is held. The gates
        // inside UseCompassSkill still apply.
        if(poster && havedStaff.Contains(EStaff.Compass)) { UseCompassSkill(false); }

        if (usedPCCompassNow || usedPCClockNow || usedPCGlassNow)
        {
            // itemNames collects each noticed item, taken from MSaver.GetKey and quoted, each with
            // a leading space.
            string itemNames = "";
            if(usedPCCompassNow)
            {
                // Naming the compass here clears ganpadCompass, so UsedPosterByPC will not name it
                // again this set.
                ganpadCompass = false;
                itemNames += " '" + MSaver.GetKey("Compass") + "'";
            }
            if (usedPCClockNow)
            {
                itemNames += " '" + MSaver.GetKey("Watch") + "'";
            }
            if (usedPCGlassNow)
            {
                itemNames += " '" + MSaver.GetKey("Glass") + "'";
            }
            if (talker.GetConvCount(EConvType.Detection) < 1)
            {
                yield return StartCoroutine(talker.Talk(EConvType.Detection));
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.kr)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("상대 플레이어가 " + itemNames + " 사용을 의심합니다.");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.en)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("Your opponent suspects you of using the " + itemNames + ".");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.ja)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("相手プレイヤーが " + itemNames + "の使用を疑っています。");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.cn_s)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("对手怀疑你在使用" + itemNames + "。");
            }
            if (MLocalText.currentLocation == MLocalText.ELocal.cn_t)
            {
                ganpa.transform.GetChild(2).GetComponent<MLocalText>().SetTextWithText("對手懷疑你在使用" + itemNames + "。");
            }
            ganpa.SetActive(true);
            ganpa.GetComponent<Animator>().Play("Detection", 0, 0f);

            yield return new WaitForSeconds(2.5f);
            ganpa.SetActive(false);
        }

        // When ChangeOrNoted says swap, the own guesses are swapped along with ChangeSlot, so they
        // keep following the cards.
        if (ChangeOrNoted())
        {
            (mySlot0Type, mySlot1Type) = (mySlot1Type, mySlot0Type);
            ChangeSlot();
            yield return new WaitForSeconds(1f);
        }
        // If any player card is or was face up, the opponent turns up whichever of its own cards
        // is still face down.
        if (player.GetSlot(0).GetIsFront() || player.GetSlot(1).GetIsFront() || player.GetWasFront())
        {
            if (!GetSlot(0).GetIsFront())
            {
                GetSlot(0).Reverse(false);
            }
            if (!GetSlot(1).GetIsFront())
            {
                GetSlot(1).Reverse(false);
            }
        }
    }

    /// <summary>
    /// Seeds the ClockedSeen guesses from what is known of the player's slots. It keeps existing
    /// guesses only when nothing is known and a guess is already set.
    /// </summary>
    public void MakeBelieve()
    {
        // When both player slots hold card data, the real types are used directly.
        if(player.GetSlot(0).GetCardData() != null && player.GetSlot(1).GetCardData() != null)
        {
            ClockedSeen0 = player.GetSlot(0).GetCardData().GetCardType();
            ClockedSeen1 = player.GetSlot(1).GetCardData().GetCardType();
            return;
        }
        if (player.GetSlot(0).GetFieldCardData().type != ECardType.Unknown && player.GetSlot(1).GetFieldCardData().type != ECardType.Unknown)
        {
            ClockedSeen0 = player.GetSlot(0).GetCardData().GetCardType();
            ClockedSeen1 = player.GetSlot(1).GetCardData().GetCardType();
            return;
        }

        // With one field type known, the other comes from the player's two-card hand: the card
        // that did not match. Otherwise it is a random other type. Example: slot 0 shows type 1
        // and the hand holds 1 and 2, so slot 1 is guessed as 2.
        if (player.GetSlot(0).GetFieldCardData().type != ECardType.Unknown)
        {
            ClockedSeen0 = player.GetSlot(0).GetFieldCardData().type;
            if (player.playerHadThisTurn.Count == 2 && ClockedSeen0 == player.playerHadThisTurn[0].GetCardType())
            {
                ClockedSeen1 = player.playerHadThisTurn[1].GetCardType();
            }
            else if (player.playerHadThisTurn.Count == 2 && ClockedSeen0 == player.playerHadThisTurn[1].GetCardType())
            {
                ClockedSeen1 = player.playerHadThisTurn[0].GetCardType();
            }
            else
            {
                ClockedSeen1 = (ECardType)(((int)ClockedSeen0 + Random.Range(1, 3))%3);
            }
        }
        else if(player.GetSlot(1).GetFieldCardData().type != ECardType.Unknown)
        {
            ClockedSeen1 = player.GetSlot(1).GetFieldCardData().type;
            if (player.playerHadThisTurn.Count == 2 && ClockedSeen1 == player.playerHadThisTurn[1].GetCardType())
            {
                ClockedSeen0 = player.playerHadThisTurn[0].GetCardType();
            }
            else if (player.playerHadThisTurn.Count == 2 && ClockedSeen1 == player.playerHadThisTurn[0].GetCardType())
            {
                ClockedSeen0 = player.playerHadThisTurn[1].GetCardType();
            }
            else
            {
                ClockedSeen0 = (ECardType)(((int)ClockedSeen1 + Random.Range(1, 3)) % 3);
            }
        }
        else
        {
            // With nothing known and no guess yet, the two-card hand is used in random order, or
            // two random distinct types are chosen.
            if(ClockedSeen1 == ECardType.Unknown && ClockedSeen0 == ECardType.Unknown)
            {
                if(player.playerHadThisTurn.Count == 2)
                {
                    int random = Random.Range(0, 2);
                    ClockedSeen0 = player.playerHadThisTurn[random].GetCardType();
                    ClockedSeen1 = player.playerHadThisTurn[1-random].GetCardType();
                }
                else
                {
                    ClockedSeen0 = (ECardType)Random.Range(0, 3);
                    ClockedSeen1 = (ECardType)(((int)ClockedSeen0 + Random.Range(1, 3)) % 3);
                }
            }
        }
    }
    /// <summary>
    /// Refreshes the faith guesses, then runs CardOn three times, then records its own face state
    /// for the next comparison.
    /// </summary>
    public void CardCheck(int slotIndex = -1, bool forceView = false, bool changedCompass = false)
    {
        // While its own clock is active, the guesses are reseeded before each check.
        if (faith && noteNotChecked)
        {
            MakeBelieve();
        }
        if (faith)
        {
            playerSlot0Type = ClockedSeen0;
            playerSlot1Type = ClockedSeen1;
        }

        // Three passes, so that flags changed in one pass (faith, opened states) feed the next; a
        // single pass may not settle.
        for (int i = 0; i < 3; i++)
        {
            CardOn(slotIndex, forceView, changedCompass);
        }

        mycardOpened[0] = GetSlot(0).GetIsFront();
        mycardOpened[1] = GetSlot(1).GetIsFront();
    }
    /// <summary>
    /// One pass that compares seen cards with the guesses and may change faith, booking a change
    /// and calling CheckCompass. slotIndex 0 or 1 forces one slot pair to be read, forceView marks
    /// both own slots as seen, and changedCompass starts the pass with a change already booked.
    /// </summary>
    public void CardOn(int slotIndex = -1, bool forceView = false, bool changedCompass = false)
    {
        // With a slot index, the opponent's other slot and the player's slot with the same index
        // are refreshed. With -1, nothing is refreshed here.
        if(slotIndex == 0) { mycardOpened[1] = GetSlot(1).GetIsFront(); pccardOpened[0] = player.GetSlot(0).GetIsFront(); }
        if (slotIndex == 1) { mycardOpened[0] = GetSlot(0).GetIsFront(); pccardOpened[1] = player.GetSlot(1).GetIsFront(); }
        // Syncs the player's face state for the slots not named by slotIndex. Toggling on a
        // mismatch gives the same result as copying the current state.
        if (slotIndex != 0)
        {
            if (pccardOpened[0] != player.GetSlot(0).GetIsFront())
            {
                pccardOpened[0] = !pccardOpened[0];
            }
        }
        if (slotIndex != 1)
        {
            if (pccardOpened[1] != player.GetSlot(1).GetIsFront())
            {
                pccardOpened[1] = !pccardOpened[1];
            }
        }

        bool aText = false;
        bool bText = false;

        bool changing = changedCompass;



        // Stops before any guess work when a player slot has no card data. The face-state syncs
        // above still apply.
        if(player.GetSlot(0).GetCardData() == null || player.GetSlot(1).GetCardData() == null)
        {
            return;
        }
            if (player.GetSlot(0).GetIsFront() || player.GetSlot(1).GetIsFront())
            {
                player.SetWasFront(true);
            }


        // With its own clock active and faith set, the player's real types become the guesses.
        if (clockUsedThisSet && noteNotChecked && faith)
        {
            playerSlot0Type = player.GetSlot(0).GetCardData().GetCardType();
            playerSlot1Type = player.GetSlot(1).GetCardData().GetCardType();
        }

        bool looking0 = player.GetSlot(0).GetIsFront();
        bool looking1 = player.GetSlot(1).GetIsFront();
        bool looking2 = GetSlot(0).GetIsFront();
        bool looking3 = GetSlot(1).GetIsFront();

        // With Glass, all four flags flip, so face-down cards count as seen.
        if (havedStaff.Contains(EStaff.Glass))
        {
            looking0 = !looking0;
            looking1 = !looking1;
            looking2 = !looking2;
            looking3 = !looking3;
        }
        if (forceView)
        {
            looking2 = forceView;
            looking3 = forceView;
        }
        // Faith at the start of the pass, compared after the checks below.
        bool exSituation = faith;

        ECardType[] looking2src = new ECardType[2] {mySlot0Type, mySlot1Type};
        ECardType[] looking0src = new ECardType[2] { playerSlot0Type, playerSlot1Type };
        ECardType[] slotsbf2 = new ECardType[2] { mySlot0Type, mySlot1Type };
        ECardType[] slotsbf = new ECardType[2] { playerSlot0Type, playerSlot1Type };

        // A seen player card, or one forced by slotIndex, is checked against putedCardShoot and
        // the guess. A type outside the copy is booked as a change, and any mismatch drops faith.
        if ((looking0 && player.GetSlot(0).GetCardData() != null) || slotIndex == 0)
        {
            looking0src[0] = player.GetSlot(0).GetCardData().GetCardType();
            if(putedCardShoot[0] != ECardType.Unknown && putedCardShoot[1] != ECardType.Unknown && putedCardShoot[0] != looking0src[0] && putedCardShoot[1] != looking0src[0])
            {
                faith = false;
                frame0.SeetheMemo();
                frame1.SeetheMemo();
                sculpture0.SeetheMemo();
                sculpture1.SeetheMemo();
                changing = true;
            }
            if (slotsbf[0] != looking0src[0])
            {
                faith = false;
                frame0.SeetheMemo();
                frame1.SeetheMemo();
                sculpture0.SeetheMemo();
                sculpture1.SeetheMemo();
            }
        }
        if ((looking1 && player.GetSlot(1).GetCardData() != null) || slotIndex == 1)
        {
            looking0src[1] = player.GetSlot(1).GetCardData().GetCardType();
            if (putedCardShoot[0] != ECardType.Unknown && putedCardShoot[1] != ECardType.Unknown && putedCardShoot[0] != looking0src[1] && putedCardShoot[1] != looking0src[1])
            {
                faith = false;
                frame0.SeetheMemo();
                frame1.SeetheMemo();
                sculpture0.SeetheMemo();
                sculpture1.SeetheMemo();
                changing = true;
            }
            if (slotsbf[1] != looking0src[1])
            {
                faith = false;
                frame0.SeetheMemo();
                frame1.SeetheMemo();
                sculpture0.SeetheMemo();
                sculpture1.SeetheMemo();
            }
        }
        // Own slot 0 is read when seen or when slotIndex is 1, and own slot 1 when seen or when
        // slotIndex is 0. Contradicting a known guess drops faith, and it counts as a change only
        // while putedCardShoot is empty.
        if ((looking2 && GetSlot(0).GetCardData() != null) || slotIndex == 1)
        {
            looking2src[0] = GetSlot(0).GetCardData().GetCardType();
            if (slotsbf2[0] != looking2src[0] && slotsbf2[0] != ECardType.Unknown )
            {
                faith = false;
                frame0.SeetheMemo();
                frame1.SeetheMemo();
                sculpture0.SeetheMemo();
                sculpture1.SeetheMemo();
                if(putedCardShoot[0] == ECardType.Unknown && putedCardShoot[1] == ECardType.Unknown)
                {
                    changing = true;
                }
            }
        }
        if ((looking3 && GetSlot(1).GetCardData() != null) || slotIndex == 0)
        {
            looking2src[1] = GetSlot(1).GetCardData().GetCardType();
            if (slotsbf2[1] != looking2src[1] && slotsbf2[1] != ECardType.Unknown)
            {
                faith = false;
                frame0.SeetheMemo();
                frame1.SeetheMemo();
                sculpture0.SeetheMemo();
                sculpture1.SeetheMemo();
                if (putedCardShoot[0] == ECardType.Unknown && putedCardShoot[1] == ECardType.Unknown)
                {
                    changing = true;
                }
            }
        }
        // If faith dropped in this pass, all four guesses are wiped to Unknown. The following
        // passes of CardCheck then rebuild from seen cards only.
        if(exSituation != faith)
        {
            mySlot0Type = ECardType.Unknown;
            mySlot1Type = ECardType.Unknown;
            playerSlot0Type = ECardType.Unknown;
            playerSlot1Type = ECardType.Unknown;
        }

        // slotSrcRight and looking0New are the guesses overlaid with seen types. The Alpha arrays
        // hold seen types only. The Orgin arrays keep the guesses from before.
        ECardType[] slotSrcRight = new ECardType[2] { mySlot0Type, mySlot1Type };
        ECardType[] looking0New = new ECardType[2] { playerSlot0Type, playerSlot1Type };
        ECardType[] slotOrginRight = new ECardType[2] { mySlot0Type, mySlot1Type };
        ECardType[] slotOrginLeft = new ECardType[2] { playerSlot0Type, playerSlot1Type };

        ECardType[] looking0AlphaNew = new ECardType[2] { ECardType.Unknown, ECardType.Unknown };
        ECardType[] looking2AlphaNew = new ECardType[2] { ECardType.Unknown, ECardType.Unknown };
        if ((looking0 && player.GetSlot(0).GetCardData() != null) || slotIndex == 0)
        {
            looking0New[0] = player.GetSlot(0).GetCardData().GetCardType();
            looking0AlphaNew[0] = player.GetSlot(0).GetCardData().GetCardType();
        }
        if ((looking1 && player.GetSlot(1).GetCardData() != null) || slotIndex == 1)
        {
            looking0New[1] = player.GetSlot(1).GetCardData().GetCardType();
            looking0AlphaNew[1] = player.GetSlot(1).GetCardData().GetCardType();
        }
        if ((looking2 && GetSlot(0).GetCardData() != null) || slotIndex == 1)
        {
            slotSrcRight[0] = GetSlot(0).GetCardData().GetCardType();
            looking2AlphaNew[0] = GetSlot(0).GetCardData().GetCardType();
        }
        if ((looking3 && GetSlot(1).GetCardData() != null) || slotIndex == 0)
        {
            slotSrcRight[1] = GetSlot(1).GetCardData().GetCardType();
            looking2AlphaNew[1] = GetSlot(1).GetCardData().GetCardType();
        }
        ECardType[] SlotsbfRaw = new ECardType[2] { mySlot0Type, mySlot1Type };
        ECardType[] slotsbfAlpha = new ECardType[2] { playerSlot0Type, playerSlot1Type };
        ECardType[] slotsbfAlphaRaw = new ECardType[2] { mySlot0Type, mySlot1Type };
        ECardType[] slotsbfAlpha2 = new ECardType[2] { playerSlot0Type, playerSlot1Type };

        List<ECardType> slotList = new List<ECardType>();
        List<ECardType> slotSrcList = new List<ECardType>();

        // Distinct types in the player's hand when it holds exactly two cards, and all three types
        // otherwise.
        if (player.playerHadThisTurn.Count == 2)
        {
            slotList.Add(player.playerHadThisTurn[0].GetCardType());
            if (player.playerHadThisTurn[0].GetCardType() != player.playerHadThisTurn[1].GetCardType())
            {
                slotList.Add(player.playerHadThisTurn[1].GetCardType());
            }
        }
        else
        {
            slotList.Add(ECardType.Plant);
            slotList.Add(ECardType.Herbivore);
            slotList.Add(ECardType.Carnivore);
        }
        // The same list, built from the opponent's own hand.
        if (playerHadThisTurn.Count == 2)
        {
            slotSrcList.Add(playerHadThisTurn[0].GetCardType());
            if(playerHadThisTurn[0].GetCardType() != playerHadThisTurn[1].GetCardType())
            {
                slotSrcList.Add(playerHadThisTurn[1].GetCardType());
            }
        }
        else
        {
            slotSrcList.Add(ECardType.Plant);
            slotSrcList.Add(ECardType.Herbivore);
            slotSrcList.Add(ECardType.Carnivore);
        }

        bool isItEnough = slotList.Contains(looking0New[0]) && slotList.Contains(looking0New[1]);
        bool isItEnoughSrc = slotSrcList.Contains(looking0New[0]) && slotSrcList.Contains(looking0New[1]);
        bool isItEnoughSrc2 = slotSrcList.Contains(slotSrcRight[0]) && slotSrcList.Contains(slotSrcRight[1]);
        bool isItEnough2 = slotList.Contains(slotSrcRight[0]) && slotList.Contains(slotSrcRight[1]);

        // A change is booked when the sides look swapped: player-side types fit only the
        // opponent's hand and own-side types fit only the player's hand, with a two-card own hand.
        if(!isItEnough && !isItEnoughSrc2 && isItEnough2 && isItEnoughSrc && playerHadThisTurn.Count == 2)
        {
            changing = true;
        }

        // An own card flipped since the last record counts as a change, unless the call targets a
        // single slot.
        if (mycardOpened[0] != GetSlot(0).GetIsFront() || mycardOpened[1] != GetSlot(1).GetIsFront())
        {
            if(slotIndex == -1)
            {
                changing = true;
            }
        }
        bool onlySrcIsSame = slotOrginRight[0] == slotSrcRight[0] && slotOrginRight[1] == slotSrcRight[1];

        bool isLookedSame = slotOrginLeft[0] == looking0AlphaNew[0] && slotOrginLeft[1] == looking0AlphaNew[1];


        bool isLookedSame2 = slotOrginLeft[0] == looking0AlphaNew[1] && slotOrginLeft[1] == looking0AlphaNew[0];
        // A change is booked when a known own guess is contradicted by a known seen type.
        if (slotOrginRight[0] != ECardType.Unknown && slotSrcRight[0] != ECardType.Unknown && slotOrginRight[0] != slotSrcRight[0])
        {
            changing = true;
        }
        if (slotOrginRight[1] != ECardType.Unknown && slotSrcRight[1] != ECardType.Unknown && slotOrginRight[1] != slotSrcRight[1])
        {
            changing = true;
        }
        // A change is also booked when both own guesses were known and either of them differs now.
        if(!onlySrcIsSame && slotOrginRight[0] != ECardType.Unknown && slotOrginRight[1]!= ECardType.Unknown)
        {
            changing = true;
        }
        // Both old player guesses and both seen player types are known, but they match neither in
        // order nor swapped.
        if (!isLookedSame2 && !isLookedSame && slotOrginLeft[0] != ECardType.Unknown && slotOrginLeft[1] != ECardType.Unknown && looking0AlphaNew[0] != ECardType.Unknown && looking0AlphaNew[1] != ECardType.Unknown)
        {
            changing = true;
        }
        // A change, a position mismatch, a player compass this set and no notice yet: the guesses
        // swap sides as UseCompassSkill does. Without a putedCardShoot copy, the player side takes
        // putedCard instead.
        if (changing && isKnownMyPosition != isMyPostion && player.compassUsedThisSet && !usedPCCompassNow)
        {
            if(putedCardShoot[0] != ECardType.Unknown && putedCardShoot[1] != ECardType.Unknown)
            {
                (SlotsbfRaw[0], slotsbfAlpha[0]) = (slotOrginLeft[0], slotOrginRight[0]);
                (SlotsbfRaw[1], slotsbfAlpha[1]) = (slotOrginLeft[1], slotOrginRight[1]);
            }
            else
            {
                (SlotsbfRaw[0], slotsbfAlpha[0]) = (slotOrginLeft[0], slotOrginRight[0]);
                (SlotsbfRaw[1], slotsbfAlpha[1]) = (slotOrginLeft[1], slotOrginRight[1]);
                slotsbfAlpha[0] = putedCard[0];
                slotsbfAlpha[1] = putedCard[1];
            }
        }
        slotsbfAlphaRaw[0] = SlotsbfRaw[0];
        slotsbfAlphaRaw[1] = SlotsbfRaw[1];
        slotsbfAlpha2[0] = slotsbfAlpha[0];
        slotsbfAlpha2[1] = slotsbfAlpha[1];

        // With a change, own guess 0 Unknown, guess 1 known and the crossed player guess Unknown,
        // the own guesses are swapped. The next check is the same for the other slot.
        if ( changing && SlotsbfRaw[0] == slotOrginLeft[1] && SlotsbfRaw[0] == ECardType.Unknown && SlotsbfRaw[0] != SlotsbfRaw[1])
        {
            aText = true;
        }


        if (changing && SlotsbfRaw[1] == slotOrginLeft[0] && SlotsbfRaw[1] == ECardType.Unknown && SlotsbfRaw[1] != SlotsbfRaw[0])
        {
            aText = true;
        }

        // With no change, two different seen player types that match the old guesses crosswise
        // make the player guesses swap.
        if (!changing && looking0New[0] != looking0New[1] && looking0New[1] != ECardType.Unknown && looking0New[0] != ECardType.Unknown)
        {
            if(looking0New[1] == slotOrginLeft[0] || looking0New[0] == slotOrginLeft[1])
            {
                bText = true;
            }
        }
        if (!changing && slotsbfAlpha[0] != slotsbfAlpha[1] && slotsbfAlpha[1] != ECardType.Unknown && slotsbfAlpha[0] != ECardType.Unknown)
        {
            if (slotsbfAlpha[1] == slotOrginLeft[0] || slotsbfAlpha[0] == slotOrginLeft[1])
            {
                bText = true;
            }
        }
        if (slotsbfAlpha[0] == slotsbfAlpha[1]  && playerHadThisTurn.Count > 2)
        {
            bText = true;
        }
        if (bText) { (slotsbfAlpha2[0], slotsbfAlpha2[1]) = (slotsbfAlpha[1], slotsbfAlpha[0]); }
        if (aText) { (slotsbfAlphaRaw[0], slotsbfAlphaRaw[1]) = (SlotsbfRaw[1], SlotsbfRaw[0]); }

        // CheckCompass runs when aText is set, or on a change while no compass is noticed yet. It
        // may set usedPCCompassNow.
        if (aText)
        {
            CheckCompass();
        }
        else if (changing && !usedPCCompassNow)
        {
            CheckCompass();
        }
        // The resolved guesses are written back. Seen types then override them, and seen player
        // types also fill player guesses that are still Unknown.
        mySlot0Type = slotsbfAlphaRaw[0];
        mySlot1Type = slotsbfAlphaRaw[1];
        playerSlot0Type = slotsbfAlpha2[0];
        playerSlot1Type = slotsbfAlpha2[1];

        if (looking0AlphaNew[0] != ECardType.Unknown) { playerSlot0Type = looking0AlphaNew[0]; }
        else if (playerSlot0Type == ECardType.Unknown)
        {
            playerSlot0Type = looking0New[0];
        }
        if (looking0AlphaNew[1] != ECardType.Unknown) { playerSlot1Type = looking0AlphaNew[1]; }
        else if (playerSlot1Type == ECardType.Unknown)
        {
            playerSlot1Type = looking0New[1];
        }
        if(looking2AlphaNew[0] != ECardType.Unknown)
        {
            mySlot0Type = looking2AlphaNew[0];
        }
        if (looking2AlphaNew[1] != ECardType.Unknown)
        {
            mySlot1Type = looking2AlphaNew[1];
        }
        // Equal player guesses, including both Unknown, are reset to the overlaid values.
        if(playerSlot0Type == playerSlot1Type)
        {
            playerSlot0Type = looking0New[0];
            playerSlot1Type = looking0New[1];
        }
    }



    /// <summary>
    /// Returns whether to swap the opponent's two cards. Rules run in order, first match wins, and
    /// the Debug tags number them. Cross pairs (own slot 1 with player 0, own 0 with player 1) one
    /// step ahead mean keep. Straight pairs one step ahead mean swap. Cross pairs equal mean keep,
    /// straight pairs equal mean swap. A noticed clock with both guesses Unknown means swap, a
    /// noticed glass means swap, and otherwise keep. Example: player 0 and 2, own 1 and 0, gives
    /// swap.
    /// </summary>
    public bool ChangeOrNoted()
    {
        if (playerSlot0Type != ECardType.Unknown && (int)mySlot1Type == (((int)playerSlot0Type + 1) % 3))
        {
            Debug.Log("1");
            Debug.Log("11");
            return false;
        }
        if (playerSlot1Type != ECardType.Unknown && (int)mySlot0Type == (((int)playerSlot1Type + 1) % 3))
        {
            Debug.Log("2");
            Debug.Log("11");
            return false;
        }
        if (playerSlot0Type != ECardType.Unknown && (int)mySlot0Type == ((int)playerSlot0Type + 1) % 3)
        {
            Debug.Log("3");
            return true;
        }
        if (playerSlot1Type != ECardType.Unknown && (int)mySlot1Type == ((int)playerSlot1Type + 1) % 3)
        {
            Debug.Log("4");
            return true;
        }
        if(playerSlot0Type != ECardType.Unknown && (int)mySlot1Type == ((int)playerSlot0Type) % 3 )
        {
            Debug.Log("5");
            Debug.Log("11");
            return false;
        }
        if(playerSlot1Type != ECardType.Unknown && (int)mySlot0Type == ((int)playerSlot1Type) % 3)
        {
            Debug.Log("6");
            Debug.Log("11");
            return false;
        }
        if (playerSlot0Type != ECardType.Unknown && (int)mySlot0Type == ((int)playerSlot0Type) % 3)
        {
            Debug.Log("7");
            return true;
        }
        if(playerSlot1Type != ECardType.Unknown && (int)mySlot1Type == ((int)playerSlot1Type) % 3)
        {
            Debug.Log("8");
            return true;
        }
        if (playerSlot0Type == ECardType.Unknown && playerSlot1Type == ECardType.Unknown && usedPCClockNow)
        {
            Debug.Log("9");
            return true;
        }
        if (usedPCGlassNow)
        {
            Debug.Log("10");
            return true;
        }
        Debug.Log("11");
        return false;
    }

    /// <summary>
    /// Decides a compass try from the active poster side and who owns a crow.
    /// </summary>
    private bool CalculatePoster()
    {
        // AE is the held-poster case of the enemy side. AEP is the counter case, using the same
        // entry the enemy-side getter reads. AM and AMP mirror these for the player side.
        bool AE = havedStaff.Contains(EStaff.Poster) && isKnownMyPosition;
        bool AEP = !havedStaff.Contains(EStaff.Poster) && ( (!isKnownMyPosition && usedPCPoster[1] > 0) || (isKnownMyPosition && usedPCPoster[0] > 0));

        bool AM = havedStaff.Contains(EStaff.Poster) && !isKnownMyPosition;
        bool AMP = !havedStaff.Contains(EStaff.Poster) && ((isKnownMyPosition && usedPCPoster[1] > 0) || (!isKnownMyPosition && usedPCPoster[0] > 0));
        bool enemyHasCrow = !(GetPocket().GetSpecialDices().FindIndex(x => x.Type == MDice.EDiceType.SpecialCrow) == -1);
        bool playerHasCrow = !(player.GetPocket().GetSpecialDices().FindIndex(x => x.Type == MDice.EDiceType.SpecialCrow) == -1);

        // Checked in order AE, AM, AEP, AMP. With the enemy side active, the compass is tried only
        // if the player has a crow. With the player side active, it is tried only if the opponent
        // lacks one. With no poster active, it returns true.
        if (AE && !playerHasCrow) { return false; }
        else if (AE && playerHasCrow) { return true; }

        if (AM && enemyHasCrow) { return false; }
        else if (AM && !enemyHasCrow) { return true; }

        if (AEP && !playerHasCrow) { return false; }
        else if (AEP && playerHasCrow) { return true; }

        if (AMP && enemyHasCrow) { return false; }
        else if (AMP && !enemyHasCrow) { return true; }


        return true;
    }

    /// <summary>
    /// Needs card data in both own slots. It then records the player's face state and rechecks the
    /// cards.
    /// </summary>
    public void StartFreeTalking()
    {
        if (GetSlot(0).GetCardData() == null || GetSlot(1).GetCardData() == null)
        {
            return;
        }
        pccardOpened[0] = player.GetSlot(0).GetIsFront();
        pccardOpened[1] = player.GetSlot(1).GetIsFront();
        CardCheck();
    }

    /// <summary>
    /// Rechecks the cards first, then records the player's face state for the next comparison.
    /// </summary>
    public override void EndFreeTalking()
    {
        if (GetSlot(0).GetCardData() == null || GetSlot(1).GetCardData() == null)
        {
            return;
        }
        CardCheck();
        pccardOpened[0] = player.GetSlot(0).GetIsFront();
        pccardOpened[1] = player.GetSlot(1).GetIsFront();
    }

    /// <summary>
    /// Ignored during free talk. Otherwise it rechecks the cards, and StartFreeTalking then runs a
    /// second check.
    /// </summary>
    public override void CatchPlayerCardReverse()
    {
        if (freeTalking) { return; }
        CardCheck();
        StartFreeTalking();
    }
    /// <summary>
    /// Reacts to the player exchanging cards outside free talk.
    /// </summary>
    public override void CatchPlayerCardExchange()
    {
        if (freeTalking) { return; }
        // Faith survives only if neither the player's clock nor the compass has been noticed.
        faith = !(usedPCClockNow) && !(usedPCCompassNow) && faith;
        ECardType oldSlot0Type = playerSlot0Type;
        ECardType oldSlot1Type = playerSlot1Type;
        // Without faith, the player guesses swap to follow the exchange.
        if (!faith)
        {
            ECardType placeHolder = playerSlot1Type;
            ECardType placeHolder2 = playerSlot0Type;
            playerSlot0Type = placeHolder;
            playerSlot1Type = placeHolder2;
            frame0.SeetheMemo();
            frame1.SeetheMemo();
            sculpture0.SeetheMemo();
            sculpture1.SeetheMemo();
        }
        CardCheck();
        // Compares the guesses with their values before the swap. Any difference drops faith,
        // which catches revisions made by CardCheck while faith held.
        if (oldSlot0Type != playerSlot0Type || oldSlot1Type != playerSlot1Type)
        {
            faith = false;
            frame0.SeetheMemo();
            frame1.SeetheMemo();
            sculpture0.SeetheMemo();
            sculpture1.SeetheMemo();
        }
        StartFreeTalking();
    }
    /// <summary>
    /// Swaps positions with the player. With ignore false it also checks the dice count and copies
    /// putedCard.
    /// </summary>
    public void UseCompassSkill(bool ignore)
    {
        // No compass in a set where the clock was used, and none while on cooldown.
        if (clockUsedThisSet) { return; }
        if (compassCoolTime != 0) { return; }
        if (!ignore)
        {
            // Without ignore, it refuses when the opponent holds 3 to 8 dice. A count of 2 or 9
            // passes.
            if(_pocket.GetAllDices().Count > 2 && _pocket.GetAllDices().Count < 9)
            {
                return;
            }
            putedCardShoot[0] = putedCard[0];
            putedCardShoot[1] = putedCard[1];
        }

        if (isMyPostion && player.glassSetCheckCount > 0)
        {
            frame0.SetMemoData("MapFrame");
            frame1.SetMemoData("MapFrame2");
        }
        else if(player.glassSetCheckCount > 0)
        {
            frame0.SetMemoData("MapFrame");
            frame1.SetMemoData("MapFrame2");
        }
        else
        {
            frame0.SetMemoData("MapFrame");
            frame1.SetMemoData("MapFrame");
        }
        frame0.SeetheMemo();
        frame1.SeetheMemo();
        sculpture0.SeetheMemo();
        sculpture1.SeetheMemo();

        compassUsedThisSet = true;
        // The player's active clock drops faith.
        if (player.clockUsedThisSet) { faith = false; }

        // Swaps the memo data and every listed field between the two sculptures and between the
        // two frames.
        string sculpture0Memo = sculpture0.GetMemoData();
        string sculpture1Memo = sculpture1.GetMemoData();
        string frame0Memo = frame0.GetMemoData();
        string frame1Memo = frame1.GetMemoData();

        sculpture0.SetMemoData(sculpture1Memo);
        sculpture1.SetMemoData(sculpture0Memo);
        frame0.SetMemoData(frame1Memo);
        frame1.SetMemoData(frame0Memo);

        (sculpture0.enemy, sculpture1.enemy) = (sculpture1.enemy, sculpture0.enemy);
        (sculpture0.player, sculpture1.player) = (sculpture1.player, sculpture0.player);
        (sculpture0.position, sculpture1.position) = (sculpture1.position, sculpture0.position);
        (sculpture0.position2, sculpture1.position2) = (sculpture1.position2, sculpture0.position2);
        (sculpture0.ChangedBySkill, sculpture1.ChangedBySkill) = (sculpture1.ChangedBySkill, sculpture0.ChangedBySkill);
        (sculpture0.ChangedByUserSkill, sculpture1.ChangedByUserSkill) = (sculpture1.ChangedByUserSkill, sculpture0.ChangedByUserSkill);
        (sculpture0._leftCard_1, sculpture1._leftCard_1) = (sculpture1._leftCard_1, sculpture0._leftCard_1);
        (sculpture0._leftCard_2, sculpture1._leftCard_2) = (sculpture1._leftCard_2, sculpture0._leftCard_2);
        (sculpture0._rightCard_1, sculpture1._rightCard_1) = (sculpture1._rightCard_1, sculpture0._rightCard_1);
        (sculpture0._rightCard_2, sculpture1._rightCard_2) = (sculpture1._rightCard_2, sculpture0._rightCard_2);
        (sculpture0.Checked, sculpture1.Checked) = (sculpture1.Checked, sculpture0.Checked);
        (frame0.enemy, frame1.enemy) = (frame1.enemy, frame0.enemy);
        (frame0.player, frame1.player) = (frame1.player, frame0.player);
        (frame0.position, frame1.position) = (frame1.position, frame0.position);
        (frame0.position2, frame1.position2) = (frame1.position2, frame0.position2);
        (frame0.ChangedBySkill, frame1.ChangedBySkill) = (frame1.ChangedBySkill, frame0.ChangedBySkill);
        (frame0.ChangedByUserSkill, frame1.ChangedByUserSkill) = (frame1.ChangedByUserSkill, frame0.ChangedByUserSkill);
        (frame0._leftCard_1, frame1._leftCard_1) = (frame1._leftCard_1, frame0._leftCard_1);
        (frame0._leftCard_2, frame1._leftCard_2) = (frame1._leftCard_2, frame0._leftCard_2);
        (frame0._rightCard_1, frame1._rightCard_1) = (frame1._rightCard_1, frame0._rightCard_1);
        (frame0._rightCard_2, frame1._rightCard_2) = (frame1._rightCard_2, frame0._rightCard_2);
        (frame0.Checked, frame1.Checked) = (frame1.Checked, frame0.Checked);

        // Both position flags flip together, so CheckCompass does not read the opponent's own
        // compass as the player's.
        isMyPostion = !isMyPostion;
        isKnownMyPosition = !isKnownMyPosition;
        // Cooldown of 2: two SetOver calls bring it back to 0.
        compassCoolTime = 2;
        ExChangePlayerCard(player);
        (mySlot0Type, playerSlot0Type) = (playerSlot0Type, mySlot0Type);
        (mySlot1Type, playerSlot1Type) = (playerSlot1Type, mySlot1Type);

        // Refreshes ClockedSeen. With faith and the clock active it reseeds through MakeBelieve,
        // otherwise it copies the swapped player guesses.
        if (faith && noteNotChecked)
        {
            MakeBelieve();
        }
        else
        {
            ClockedSeen0 = playerSlot0Type;
            ClockedSeen1 = playerSlot1Type;
        }
        Debug.Log("적 나침반 사용");
    }
    /// <summary>
    /// Activates the clock: sets faith, seeds guesses and marks one of the four objects as changed.
    /// </summary>
    public void UseClockSkill()
    {
        // No clock while the opponent holds two active cards of the same type.
        if(_hand.ActiveHandSlots().Length == 2 && _hand.ActiveHandSlots()[0].GetCard().GetCardType()== _hand.ActiveHandSlots()[1].GetCard().GetCardType())
        {
            return;
        }

        // CheckCompass resolves any pending position mismatch before faith is set.
        CheckCompass();
        faith = true;

        clockUsedThisSet = true;
        noteNotChecked = true;
        MakeBelieve();

        // A value from 0 to 3 picks one of the four objects to mark as changed.
        int random = Random.Range(0, 4);
        if(random == 0) { sculpture0.SetChanged(player, this); }
        if (random == 1) { sculpture1.SetChanged(player, this); }
        if (random == 2) { frame0.SetChanged(player, this); }
        if (random == 3) { frame1.SetChanged(player, this); }

        clockCoolTime = 2;

        Debug.Log("적 시계 사용");
    }

    /// <summary>
    /// Counts both cooldowns down by one, floored at 0.
    /// </summary>
    public void SetOver()
    {
        if (clockCoolTime > 0)
        {
            clockCoolTime--;
        }
        if (compassCoolTime > 0)
        {
            compassCoolTime--;
        }
    }
}
