/*
 * Runs a two-player card-and-dice match as a chain of phase coroutines. Each phase usually ends by
 * setting _phase and calling PhaseStart, which starts the coroutine for the new phase. In a round
 * each side gets two special dice and three normal dice. In each set both sides place two cards,
 * their types are compared rock-paper-scissors style, ties are settled by dice rolls, and the
 * loser gives up a die from DiceOwn or DiceEnemy. The per-frame input helpers raycast from the
 * mouse and are chained through the continued flag, so the first helper that consumes a click
 * stops the ones after it.
 */
using Febucci.UI;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class GameMaster : MonoBehaviour
{
    [SerializeField]
    private IngameHand hand;
    [SerializeField]
    private Transform EnemyHand;
    /// <summary>
    /// Index 0 is the first card position of a set and index 1 the second; Open1 and DiceRoll1 work
    /// on index 0, Open2 and DiceRoll2 on index 1, and the bell appears only when both hold a card.
    /// </summary>
    [SerializeField]
    private List<FieldSlot> slot;
    [SerializeField]
    private List<FieldSlot> Enemyslot;
    [SerializeField]
    private Field field;
    [SerializeField]
    private IngameInsidePocket insidePocket;
    [SerializeField]
    private IngamePocket pocket;
    [SerializeField]
    private CustomButton[] buttons;
    [SerializeField]
    private CustomButton bell;
    [SerializeField]
    private Renderer tableRen;
    /// <summary>
    /// The player chooses two of these each round; a die under pocket can be picked, and one under
    /// insidePocket is put away.
    /// </summary>
    [SerializeField]
    private List<Dice> mySpecialDices;
    /// <summary>
    /// Each round RoundStanby gives indices 0 to 2 to the player and 3 to 5 to the enemy, so six
    /// entries are needed.
    /// </summary>
    [SerializeField]
    private List< Dice> normalDices;
    [SerializeField]
    private List<Dice> enemySpecialDices;
    /// <summary>
    /// Indexed by the roll minus one, so a roll of 4 shows actualDice[3] for three seconds before
    /// hiding it again.
    /// </summary>
    [SerializeField] 
    private List<ActualDice> actualDice;
    [SerializeField]
    private List<ActualDice> actualEnemyDice;
    [SerializeField] 
    private List<Card> myCard;
    [SerializeField]
    private List<Card> enemyCard;
    [SerializeField]
    private UIOption option;
    [SerializeField]
    private CameraMain cameraMain;
    [SerializeField]
    private GameObject infoBook;
    public delegate void Delegate(Dice dice);
    /// <summary>
    /// The two special dice picked during RoundStanby, filled in click order by SetDice and cleared
    /// at the start of each round.
    /// </summary>
    private Dice[] _selectedDice = new Dice[2];
    /// <summary>
    /// The die the player clicks in a DiceRoll phase; each DiceRoll phase resets it to null and
    /// waits until SetDice fills it.
    /// </summary>
    private Dice currentDice;
    Material tableMat;
    GameMaster.EPhase _phase;
    /// <summary>
    /// Net result of the current set's comparisons: +1 for each one the player wins, -1 for each
    /// one lost; Open3 uses its sign to settle the set.
    /// </summary>
    private int _lapPoint;
    /// <summary>
    /// Sets played in the current round; SetOver starts another set while this is under 10, or
    /// while both sides hold equal dice.
    /// </summary>
    private int _setCount;
    private int _roundCount;
    /// <summary>
    /// Net rounds won: +1 when the player ends a round with more dice, -1 with fewer, unchanged
    /// when equal.
    /// </summary>
    private int _roundScore;

    /// <summary>
    /// Dice each side currently holds; index 0 is the die that changes hands on a loss and, for the
    /// enemy, the die it rolls, and reaching 10 ends the round.
    /// </summary>
    List<Dice> DiceOwn = new List<Dice>();
    List<Dice> DiceEnemy = new List<Dice>();
    /// <summary>
    /// Listed in play order; PhaseStart maps each value to the coroutine of the same name, and a
    /// tied roll makes a DiceRoll phase start itself again.
    /// </summary>
    enum EPhase
    {
        gameStanby,
        roundStanby,
        setStanby,
        cardSelect,
        cardChange,
        Open1,
        DiceRoll1,
        Open2,
        DiceRoll2,
        Open3,
        DiceRoll3,
        SetOver,
        RoundOver,
        GameOver
    }
    enum EWinner
    {
        player,
        enemy,
        draw
    }
    /// <summary>
    /// Passed down the chain of input helpers each frame; once a helper consumes input or is
    /// skipped, it becomes false and the helpers after it do nothing.
    /// </summary>
    bool continued = true;
    /// <summary>
    /// True while infoBook is shown; every input loop starts with continued = !uiMode, so the book
    /// blocks all table input.
    /// </summary>
    private bool uiMode
    {
        get { return infoBook.activeSelf; }
    }
    GameMaster.Delegate diceSelect;

    private void Start()
    {
        // Renderer.material gives this renderer its own material instance, so the _VisibleMark and
        // _Mark_X changes below affect only the table.
        tableMat = tableRen.material;
        diceSelect = null;
        _phase = GameMaster.EPhase.gameStanby;
        // Clearing the listeners first keeps BellClicked registered exactly once, even if other
        // listeners were set up in the scene.
        bell.actionClick.RemoveAllListeners();
        bell.actionClick.AddListener(BellClicked);
        PhaseStart();
    }

    /// <summary>
    /// Resets the round counters, hides the bell and the hand, and stores the special dice out of
    /// reach before the first round begins.
    /// </summary>
    IEnumerator GameStanby()
    {
        _roundCount = 0;
        _roundScore = 0;

        bell.gameObject.SetActive(false);

        hand.SetHidden(true);
        
        for(int i=0; i<mySpecialDices.Count; i++)
        {
            mySpecialDices[i].transform.SetParent(insidePocket.transform);
        }


        _phase = GameMaster.EPhase.roundStanby;
        PhaseStart();
        yield break;
    }
    /// <summary>
    /// Returns every card to the hands and reshuffles, lets the player pick two special dice, then
    /// builds each side's five-die list and stores all dice away before the first set.
    /// </summary>
    IEnumerator RoundStanby()
    {
        for(int i = 0; i < myCard.Count; i++)
        {
            myCard[i].BacktoHand();
        }
        for (int i = 0; i < enemyCard.Count; i++)
        {
            enemyCard[i].BacktoHand();
        }
        hand.Shuffle();

        bell.gameObject.SetActive(false);

        hand.SetHidden(true);
        _setCount = 0;
        _selectedDice[0] = null;
        _selectedDice[1] = null;
        // Moving the special dice under pocket makes them clickable through UpdateDiceMode.
        for(int i=0; i<mySpecialDices.Count; i++)
        {
            mySpecialDices[i].transform.SetParent(pocket.transform);
        }

        DiceOwn.Clear();
        DiceEnemy.Clear();
        // Loops once per frame; SetDice fills _selectedDice[0] first, so the wait ends on the
        // second pick.
        while (_selectedDice[1] == null)
        {
            continued = !uiMode;
            UpdateDiceMode(continued);
            yield return null;
        }

        // The player's list is the two picked dice followed by normal dice 0 to 2, so a picked
        // special die is the first to be lost.
        DiceOwn.Add(_selectedDice[0]);
        DiceOwn.Add(_selectedDice[1]);
        DiceOwn.Add(normalDices[0]);
        DiceOwn.Add(normalDices[1]);
        DiceOwn.Add(normalDices[2]);

        DiceEnemy.Add(enemySpecialDices[0]);
        DiceEnemy.Add(enemySpecialDices[1]);
        DiceEnemy.Add(normalDices[3]);
        DiceEnemy.Add(normalDices[4]);
        DiceEnemy.Add(normalDices[5]);
        // The count is taken before the loop because each SetParent removes a child from pocket;
        // always taking child 0 then empties it, for example 3 children means three moves of
        // GetChild(0).
        int count = pocket.transform.childCount;
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < count; i++)
        {
            pocket.transform.GetChild(0).SetParent(insidePocket.transform);
        }
        for (int i = 0; i < DiceOwn.Count; i++)
        {
            DiceOwn[i].transform.SetParent(insidePocket.transform);

        }
        for (int i = 0; i < DiceOwn.Count; i++)
        {
            DiceEnemy[i].transform.SetParent(insidePocket.transform);

        }


        _phase = GameMaster.EPhase.setStanby;
        PhaseStart();
    }
    /// <summary>
    /// Starts a set: counts it, resets the comparison score, refills the hands if they are empty,
    /// and reveals the hand for card choice.
    /// </summary>
    IEnumerator SetStanby()
    {
        _setCount++;
        _lapPoint = 0;

        
        // Cards not yet returned to the hand stay placed, so the hands are only refilled and
        // reshuffled once no Card is left under hand.
        if (hand.GetComponentsInChildren<Card>().Length == 0)
        {
            for (int i = 0; i < myCard.Count; i++)
            {
                myCard[i].BacktoHandImediate();
            }
            for (int i = 0; i < enemyCard.Count; i++)
            {
                enemyCard[i].BacktoHandImediate();
            }
            hand.Shuffle();
        }
        hand.SetHidden(false);

        _phase = GameMaster.EPhase.cardSelect;
        PhaseStart();
        yield break;
    }
    /// <summary>
    /// Set by the bell listener; CardSelect and CardChange each wait for it and reset it to false
    /// so the next phase needs a new click.
    /// </summary>
    bool bellClicked = false;
    public void BellClicked()
    {
        bellClicked = true;
    }
    /// <summary>
    /// Lets the player place two cards until the bell is rung, then moves the enemy's two cards
    /// into its slots and starts CardChange.
    /// </summary>
    IEnumerator CardSelect()
    {

        while (!bellClicked)
        {
            // Order sets priority: the option menu first, then slot clicks, then the hand, then
            // the table buttons; each one runs only if none before it consumed the frame.
            continued = !uiMode;
            continued = !UpdateUIOption(continued);
            continued = !UpdateCardMode(continued);
            continued = !hand.UpdateMode(continued);
            continued = !UpdateUIButtonMode(continued);

            // The bell is offered only while both own slots hold a card, so ringing it requires a
            // full placement.
            if (slot[0].GetCard() != null && slot[1].GetCard() != null)
            {
                bell.gameObject.SetActive(true);
            }
            else
            {
                bell.gameObject.SetActive(false);
            }
            // The camera zooms in and the field icons show while a hand card or a field slot is
            // selected.
            if (hand.pressed == null && field.pressed == null)
            {
                cameraMain.ForceZoomOut();
                field.ShowIcons(false);
            }
            else
            {
                cameraMain.ForceZoom();
                field.ShowIcons(true);
            }
            yield return null;
        }
        bellClicked = false;
        field.ShowIcons(false);
        cameraMain.ForceZoom();
        hand.pressed = null;

        // Each SetCard call takes the first Card found under EnemyHand, filling enemy slot 0 and
        // then slot 1.
        Card card = EnemyHand.GetComponentInChildren<Card>();
        Enemyslot[0].SetCard(card);
        card = EnemyHand.GetComponentInChildren<Card>();
        Enemyslot[1].SetCard(card);


        yield return new WaitForSeconds(1.1f);



        _phase = GameMaster.EPhase.cardChange;

        PhaseStart();



    }
    /// <summary>
    /// A second bell stage in which clicking any slot opens the change menu through
    /// option.ClickChangeSlot; a ring hides the bell and begins the reveal.
    /// </summary>
    IEnumerator CardChange()
    {
        while (!bellClicked)
        {
            continued = !uiMode;
            continued = !UpdateUIOption(continued);
            continued = !UpdateCardChangeMode(continued);
            continued = !UpdateUIButtonMode(continued);
            yield return null;
        }
        bellClicked = false;
        bell.gameObject.SetActive(false);
        _phase = GameMaster.EPhase.Open1;
        PhaseStart();
    }
    /// <summary>
    /// Reveals the first cards and compares their types; the loser's card is dumped and the set
    /// moves on to Open2, unless a side now holds 10 dice.
    /// </summary>
    IEnumerator Open1()
    {
        slot[0].SetOpen();
        Enemyslot[0].SetOpen();
        yield return new WaitForSeconds(1f);
        cameraMain.ForceZoomOut();
        // Equal types cannot be decided by cards, so the first pair goes to a dice roll.
        if (slot[0].GetCard().GetEType() == Enemyslot[0].GetCard().GetEType())
        {
            _phase = GameMaster.EPhase.DiceRoll1;
            PhaseStart();
            yield break;
        }
        // Type t is beaten by type (t+1)%3; for example, player 2 against enemy 0 gives (2+1)%3 =
        // 0, so the player loses this pair.
        if ((slot[0].GetCard().GetEType() + 1) % 3 == Enemyslot[0].GetCard().GetEType())
        {
            _lapPoint--;
            slot[0].Dump();
            yield return new WaitForSeconds(2f);
            // A die changes hands only when the winning card's slot reports GetIsFront; otherwise
            // the pair still changes _lapPoint but moves no die.
            if (Enemyslot[0].GetIsFront())
            {
                DiceEnemy.Add(DiceOwn[0]);
                DiceOwn.RemoveAt(0);
            }
            // At 10 dice the round ends at once and the rest of the set is skipped.
            if (DiceEnemy.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.Open2;
                PhaseStart();
            }

            yield break;
        }
        if ((Enemyslot[0].GetCard().GetEType() + 1) % 3 == slot[0].GetCard().GetEType())
        {
            _lapPoint++;
            Enemyslot[0].Dump();
            yield return new WaitForSeconds(2f);
            if (slot[0].GetIsFront())
            {
                DiceOwn.Add(DiceEnemy[0]);
                DiceEnemy.RemoveAt(0);
            }
            if (DiceOwn.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.Open2;
                PhaseStart();
            }
            yield break;
        }
    }
    /// <summary>
    /// Settles a tied first pair: the player picks one of their dice, both sides roll, and the
    /// loser's first card is dumped as in Open1.
    /// </summary>
    IEnumerator DiceRoll1()
    {
        // Own dice are moved under pocket only for the pick so they can be clicked, then put back
        // after the pick.
        for(int i=0; i<DiceOwn.Count; i++)
        {
            DiceOwn[i].transform.SetParent(pocket.transform);

        }
        currentDice = null;
        while (currentDice == null)
        {
            continued = !uiMode;
            UpdateDiceMode(continued);


            yield return null;
        }
        yield return new WaitForSeconds(1f);
        cameraMain.ForceZoom();
        for (int i = 0; i < DiceOwn.Count; i++)
        {
            DiceOwn[i].transform.SetParent(insidePocket.transform);

        }
        // The roll's value is used directly as a 1-based index into actualDice.
        int mine = currentDice.Roll();
        actualDice[mine - 1].gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);
        actualDice[mine - 1].gameObject.SetActive(false);

            // The enemy always rolls its first die, DiceEnemy[0].
            int enemy = DiceEnemy[0].Roll();
        actualEnemyDice[enemy - 1].gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);
        actualEnemyDice[enemy - 1].gameObject.SetActive(false);
        cameraMain.ForceZoomOut();
        // Higher wins, except that a 1 beats a 6: 5 against 3 wins, 6 against 1 loses, and 1
        // against 6 wins.
        if ((mine > enemy && !(mine == 6 && enemy == 1)) || (mine == 1 && enemy == 6))
        {
            _lapPoint++;
            Enemyslot[0].Dump();
            yield return new WaitForSeconds(2f);
            if (slot[0].GetIsFront())
            {
                DiceOwn.Add(DiceEnemy[0]);
                DiceEnemy.RemoveAt(0);
            }
            if (DiceOwn.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.Open2;
                PhaseStart();
            }
            yield break;
        }
        if (mine < enemy || (mine == 6 && enemy == 1))
        {
            _lapPoint--;
            slot[0].Dump();
            yield return new WaitForSeconds(2f);
            if (Enemyslot[0].GetIsFront())
            {
                DiceEnemy.Add(DiceOwn[0]);
                DiceOwn.RemoveAt(0);
            }
            if (DiceEnemy.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.Open2;
                PhaseStart();
            }
            yield break;
        }
        // An equal roll falls through both checks and restarts this phase, so the player picks and
        // rolls again.
        _phase = GameMaster.EPhase.DiceRoll1;
        PhaseStart();
    }
    /// <summary>
    /// Same as Open1 for the second slot pair, except that it zooms in first and moves on to Open3.
    /// </summary>
    IEnumerator Open2()
    {
        cameraMain.ForceZoom();
        slot[1].SetOpen();
        Enemyslot[1].SetOpen();
        yield return new WaitForSeconds(1f);
        cameraMain.ForceZoomOut();
        if (slot[1].GetCard().GetEType() == Enemyslot[1].GetCard().GetEType())
        {
            _phase = GameMaster.EPhase.DiceRoll2;
            PhaseStart();
            yield break;
        }
        if ((slot[1].GetCard().GetEType() + 1) % 3 == Enemyslot[1].GetCard().GetEType())
        {
            _lapPoint--;
            slot[1].Dump();
            yield return new WaitForSeconds(2f);
            if (Enemyslot[1].GetIsFront())
            {
                DiceEnemy.Add(DiceOwn[0]);
                DiceOwn.RemoveAt(0);
            }
            if (DiceEnemy.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.Open3;
                PhaseStart();
            }
            yield break;
        }
        if ((Enemyslot[1].GetCard().GetEType() + 1) % 3 == slot[1].GetCard().GetEType())
        {
            _lapPoint++;
            Enemyslot[1].Dump();
            yield return new WaitForSeconds(2f);
            if (slot[1].GetIsFront())
            {
                DiceOwn.Add(DiceEnemy[0]);
                DiceEnemy.RemoveAt(0);
            }
            if (DiceOwn.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.Open3;
                PhaseStart();
            }
            yield break;
        }
    }
    /// <summary>
    /// Same as DiceRoll1 for the second slot pair, moving on to Open3.
    /// </summary>
    IEnumerator DiceRoll2()
    {
        for (int i = 0; i < DiceOwn.Count; i++)
        {
            DiceOwn[i].transform.SetParent(pocket.transform);

        }
        currentDice = null;
        while (currentDice == null)
        {
            continued = !uiMode;
            UpdateDiceMode(continued);
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        cameraMain.ForceZoom();
        for (int i = 0; i < DiceOwn.Count; i++)
        {
            DiceOwn[i].transform.SetParent(insidePocket.transform);

        }
        int mine = currentDice.Roll();
        actualDice[mine - 1].gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);
        actualDice[mine-1].gameObject.SetActive(false);

        int enemy = DiceEnemy[0].Roll();
        actualEnemyDice[enemy - 1].gameObject.SetActive(true);


        yield return new WaitForSeconds(3f);
        actualEnemyDice[enemy - 1].gameObject.SetActive(false);
        cameraMain.ForceZoomOut();
        if ((mine > enemy && !(mine == 6 && enemy == 1)) || (mine == 1 && enemy == 6))
        {
            _lapPoint++;
            Enemyslot[1].Dump();
            yield return new WaitForSeconds(2f);
            if (slot[1].GetIsFront())
            {
                DiceOwn.Add(DiceEnemy[0]);
                DiceEnemy.RemoveAt(0);
            }
            if (DiceOwn.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.Open3;
                PhaseStart();
            }
            yield break;
        }
        if (mine < enemy || (mine == 6 && enemy == 1))
        {
            _lapPoint--;
            slot[1].Dump();
            yield return new WaitForSeconds(2f);
            if (Enemyslot[1].GetIsFront())
            {
                DiceEnemy.Add(DiceOwn[0]);
                DiceOwn.RemoveAt(0);
            }
            if (DiceEnemy.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.Open3;
                PhaseStart();
            }
            yield break;
        }
        _phase = GameMaster.EPhase.DiceRoll2;
        PhaseStart();
    }
    /// <summary>
    /// Settles the set from the sign of _lapPoint: for example, one win and one loss leaves 0 and
    /// goes to a roll; otherwise the side behind passes its first die, with no GetIsFront check.
    /// </summary>
    IEnumerator Open3()
    {
        if (_lapPoint == 0)
        {
            _phase = GameMaster.EPhase.DiceRoll3;
            PhaseStart();
        }
        else if (_lapPoint < 0)
        {
            DiceEnemy.Add(DiceOwn[0]);
            DiceOwn.RemoveAt(0);
            if (DiceEnemy.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.SetOver;
                PhaseStart();
            }
        }
        else if (_lapPoint > 0)
        {
            DiceOwn.Add(DiceEnemy[0]);
            DiceEnemy.RemoveAt(0);
            if (DiceOwn.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.SetOver;
                PhaseStart();
            }
        }
        yield break;
    }
    /// <summary>
    /// The deciding roll when the pairs ended level: the loser hands over its first die directly,
    /// with no card dumped and no GetIsFront check.
    /// </summary>
    IEnumerator DiceRoll3()
    {
        for (int i = 0; i < DiceOwn.Count; i++)
        {
            DiceOwn[i].transform.SetParent(pocket.transform);

        }
        currentDice = null;
        while (currentDice == null)
        {
            continued = !uiMode;
            UpdateDiceMode(continued);
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        cameraMain.ForceZoom();
        for (int i = 0; i < DiceOwn.Count; i++)
        {
            DiceOwn[i].transform.SetParent(insidePocket.transform);

        }
        int mine = currentDice.Roll();
        actualDice[mine - 1].gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);
        actualDice[mine - 1].gameObject.SetActive(false);

        int enemy = DiceEnemy[0].Roll();
        actualEnemyDice[enemy - 1].gameObject.SetActive(true);


        yield return new WaitForSeconds(3f);
        actualEnemyDice[enemy - 1].gameObject.SetActive(false);
        cameraMain.ForceZoomOut();
        if ((mine > enemy && !(mine == 6 && enemy == 1)) || (mine == 1 && enemy == 6))
        {
            DiceOwn.Add(DiceEnemy[0]);
            DiceEnemy.RemoveAt(0);
            if (DiceOwn.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.SetOver;
                PhaseStart();
            }
            yield break;
        }
        if (mine < enemy || (mine == 6 && enemy == 1))
        {
            _lapPoint--;
            DiceEnemy.Add(DiceOwn[0]);
            DiceOwn.RemoveAt(0);
            if (DiceEnemy.Count >= 10)
            {
                _phase = GameMaster.EPhase.RoundOver;
                PhaseStart();
            }
            else
            {
                _phase = GameMaster.EPhase.SetOver;
                PhaseStart();
            }
            yield break;
        }
        _phase = GameMaster.EPhase.DiceRoll3;
        PhaseStart();
    }
    /// <summary>
    /// Clears all four slots, then keeps playing sets until ten have been played and the dice
    /// counts differ.
    /// </summary>
    IEnumerator SetOver()
    {
        for(int i = 0; i < slot.Count; i++)
        {
            slot[i].Dump();
        }
        for(int i = 0; i < Enemyslot.Count; i++)
        {
            Enemyslot[i].Dump();
        }
        yield return new WaitForSeconds(2f);
        if(_setCount < 10)
        {
            _phase = GameMaster.EPhase.setStanby;
            PhaseStart();
            yield break;
        }
        if (DiceOwn.Count == DiceEnemy.Count)
        {
            _phase = GameMaster.EPhase.setStanby;
            PhaseStart();
            yield break;
        }
        _phase = GameMaster.EPhase.RoundOver;
        PhaseStart();
    }
    /// <summary>
    /// Scores the round by comparing dice counts, then starts a new round or, after the third, the
    /// GameOver phase.
    /// </summary>
    IEnumerator RoundOver()
    {
        if (DiceOwn.Count > DiceEnemy.Count)
            _roundScore++;
        if (DiceOwn.Count < DiceEnemy.Count)
            _roundScore--;

        _roundCount++;

        if(_roundCount >= 3)
        {
            _phase = GameMaster.EPhase.GameOver;
            PhaseStart();
            yield break;
        }
        _phase = GameMaster.EPhase.roundStanby;
        PhaseStart();
    }
    IEnumerator GameOver()
    {
        yield break;
    }
    /// <summary>
    /// Starts the coroutine for the current _phase; phases call it after setting _phase, and it
    /// hides the option menu on every phase change.
    /// </summary>
    public void PhaseStart()
    {
        option.gameObject.SetActive(false);
        switch (_phase)
        {

            case GameMaster.EPhase.gameStanby:
                StartCoroutine(GameStanby());
                break;
            case GameMaster.EPhase.roundStanby:
                StartCoroutine(RoundStanby());
                break;
            case GameMaster.EPhase.setStanby:
                StartCoroutine(SetStanby());
                break;
            case GameMaster.EPhase.cardSelect:
                StartCoroutine(CardSelect());
                break;
            case GameMaster.EPhase.cardChange:
                StartCoroutine(CardChange());
                break;
            case GameMaster.EPhase.Open1:
                StartCoroutine(Open1());
                break;
            case GameMaster.EPhase.DiceRoll1:
                StartCoroutine(DiceRoll1());
                break;
            case GameMaster.EPhase.Open2:
                StartCoroutine(Open2());
                break;
            case GameMaster.EPhase.DiceRoll2:
                StartCoroutine(DiceRoll2());
                break;
            case GameMaster.EPhase.Open3:
                StartCoroutine(Open3());
                break;
            case GameMaster.EPhase.DiceRoll3:
                StartCoroutine(DiceRoll3());
                break;
            case GameMaster.EPhase.SetOver:
                StartCoroutine(SetOver());
                break;
            case GameMaster.EPhase.RoundOver:
                StartCoroutine(RoundOver());
                break;
            case GameMaster.EPhase.GameOver:
                StartCoroutine(GameOver());
                break;
        }
    }
    /// <summary>
    /// Routes a clicked die: during a DiceRoll phase it becomes currentDice; otherwise it fills the
    /// first empty _selectedDice entry, and a third pick is stored nowhere.
    /// </summary>
    private void SetDice(Dice dice)
    {
        if (dice == null)
            return;
        dice.transform.SetParent(insidePocket.transform);
        if (_phase == GameMaster.EPhase.DiceRoll1 || _phase == GameMaster.EPhase.DiceRoll2 || _phase == GameMaster.EPhase.DiceRoll3)
        {
            currentDice = dice;
            return;

        }
        if (_selectedDice[0] == null)
        {
            _selectedDice[0] = dice;
            return;
        }
        if (_selectedDice[1] == null)
        {
            _selectedDice[1] = dice;
            return;

        }

    }
    /// <summary>
    /// Hovers and clicks dice buttons; returns true when skipped or when the ray hits a button,
    /// false when it hits nothing.
    /// </summary>
    private bool UpdateDiceMode(bool continuing)
    {
        if (!continuing)
            return true;
        // Hover is cleared on all dice under pocket each frame, so only the button under the mouse
        // stays highlighted.
        foreach(CustomButton button in pocket.GetComponentsInChildren<CustomButton>())
        {
            button.SetHover(false);
        }
        Vector3 mousePos = Input.mousePosition;
        RaycastHit hit;
        Physics.Raycast(Camera.main.ScreenPointToRay(mousePos), out hit, 100, LayerMask.GetMask("Button"));
        if (hit.collider == null) return false;

        hit.collider.GetComponent<CustomButton>()?.SetHover(true);


        // Pressed may return null or be missing a component, so only an explicit true counts as a
        // click.
        bool? clicked = false;
        if (Input.GetMouseButtonDown(0))
        {
            clicked = hit.collider.GetComponent<CustomButton>()?.Pressed();
        }
        if (clicked == true)
        {
            SetDice(hit.collider.GetComponent<Dice>());
        }


        return true;
    }
    /// <summary>
    /// Handles the player's own slots: it shows a mark on the table over the hovered side and, on a
    /// click, places the selected hand card or opens the slot menu; returns true only when a click
    /// was used.
    /// </summary>
    private bool UpdateCardMode(bool continuing)
    {
        if (!continuing)
        {
            tableMat.SetFloat("_VisibleMark", 0);

            return true;
        }
        Vector3 mousePos = Input.mousePosition;
        RaycastHit hit;
        Physics.Raycast(Camera.main.ScreenPointToRay(mousePos), out hit, 100, LayerMask.GetMask("SlotButton","CardButton"));
        FieldSlot slt = hit.collider?.gameObject.GetComponentInParent<FieldSlot>();

        // Slots outside the player's list are ignored, so enemy slots cannot be targeted here.
        if (slt == null || !slot.Contains(slt))
        {
            tableMat.SetFloat("_VisibleMark", 0);

            return false;
        }
        // With no hand card selected, an empty slot gives nothing to act on, so no mark is shown.
        if (hand.pressed == null)
        {
            if (slt?.GetCard() == null)
            {
                tableMat.SetFloat("_VisibleMark", 0);
                return false;
            }
        }
        // The sign of the slot's world x chooses the side: 1 for positive x, -1 otherwise.
        if (slt.transform.position.x > 0)
        {
            tableMat.SetFloat("_VisibleMark", 1);
            tableMat.SetFloat("_Mark_X", 1);

        }
        else
        {
            tableMat.SetFloat("_VisibleMark", 1);
            tableMat.SetFloat("_Mark_X", -1);

        }
        if (!Input.GetMouseButtonDown(0))
        {
            Debug.Log("temp1");
            return false;
        }
        Debug.Log("temp2");
        //선택한해당카드를 다시누르면 null로바꿔버림


        slt = slt==field.pressed?null:slt;


        // Clicking the slot already held in field.pressed turns slt into null, which clears both
        // selections and consumes nothing.
        field.pressed = slt;
        if (slt == null)
        {
            hand.pressed = null;
            field.pressed = null;
            return false;
        }

        // With a hand card selected the click places it in the slot; without one the click opens
        // the option menu for that slot.
        if (hand.pressed != null && field.pressed != null)
        {
            field.pressed.SetCard(hand.pressed);


        }
        else if (field.pressed != null)
        {
            option.ClickSlot(field.pressed);
        }
        // Both selections are cleared after any action, so each placement needs a fresh hand
        // selection.
        hand.pressed = null;
        field.pressed = null;

        return true;

    }
    /// <summary>
    /// Like UpdateCardMode, but only the slot layer is hit and any FieldSlot counts; a click opens
    /// option.ClickChangeSlot instead of placing a card.
    /// </summary>
    private bool UpdateCardChangeMode(bool continuing)
    {
        if (!continuing)
        {
            tableMat.SetFloat("_VisibleMark", 0);

            return true;
        }
        Vector3 mousePos = Input.mousePosition;
        RaycastHit hit;
        Physics.Raycast(Camera.main.ScreenPointToRay(mousePos), out hit, 100, LayerMask.GetMask("SlotButton"));
        FieldSlot slt = hit.collider?.gameObject.GetComponentInParent<FieldSlot>();

        if (slt == null)
        {
            tableMat.SetFloat("_VisibleMark", 0);

            return false;
        }
        if (slt.transform.position.x > 0)
        {
            tableMat.SetFloat("_VisibleMark", 1);
            tableMat.SetFloat("_Mark_X", 1);

        }
        else
        {
            tableMat.SetFloat("_VisibleMark", 1);
            tableMat.SetFloat("_Mark_X", -1);

        }
        if (!Input.GetMouseButtonDown(0))
        {
            return false;
        }
        //선택한해당카드를 다시누르면 null로바꿔버림


        slt = slt == field.pressed ? null : slt;


        field.pressed = slt;
        if (slt == null)
        {
            field.pressed = null;

            return false;
        }
        if (field.pressed != null)
        {

            option.ClickChangeSlot(field.pressed);
        }
        field.pressed = null;
        return true;

    }
    /// <summary>
    /// Hovers and clicks the table buttons; returns true only when a click lands on a Button-layer
    /// hit.
    /// </summary>
    private bool UpdateUIButtonMode(bool continuing)
    {
        if (!continuing)
            return true;
        foreach(CustomButton button in buttons)
        {
            button.SetHover(false);
        }
        Vector3 mousePos = Input.mousePosition;
        RaycastHit hit;
        Physics.Raycast(Camera.main.ScreenPointToRay(mousePos), out hit, 100, LayerMask.GetMask("Button"));
        if (hit.collider != null)
        {
            CustomButton button = hit.collider.GetComponent<CustomButton>();
            button?.SetHover(true);
            if (Input.GetMouseButtonDown(0))
            {
                button?.Pressed();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Drives the option menu's buttons; a click on one of them is consumed, and any other click
    /// closes the menu and lets later helpers see it.
    /// </summary>
    private bool UpdateUIOption(bool continuing)
    {
        if (!continuing)
            return true;
        foreach(CustomUIButton uiButton in option.buttons)
        {
            uiButton.SetHover(false);
        }
        Vector3 mousePos = Input.mousePosition;
        RaycastHit hit;
        Physics.Raycast(Camera.main.ScreenPointToRay(mousePos), out hit, 100, LayerMask.GetMask("Button"));
        CustomButton button= hit.collider?.GetComponent<CustomButton>();
        // Only hits that belong to option.buttons get hover or click handling here.
        if (hit.collider != null&& option.buttons.Contains(button))
        {
            button?.SetHover(true);
            
            if (button == null)
            {
                option.gameObject.SetActive(false);
                return false;
            }
            if (Input.GetMouseButtonDown(0))
            {
                button.Pressed();
                return true;
            }
        }
        // A click that reached this point was not on a menu button, so the menu is closed.
        if (Input.GetMouseButtonDown(0))
            option.gameObject.SetActive(false);
        return false;
    }   
}
