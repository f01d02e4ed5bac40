// The rules the jobs rest on: damage, effects, turns of lingering effects, victory, the computer's
// strategies, the action wheel's limits, saving, settings, the shop and the inventory.
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the duel rules and city screens through the running game: each test builds a local or
/// practice duel, forces faces, points, armour or health onto chosen dice, then triggers a cast,
/// attack, strategy, button or key and steps the engine before asserting. The static helpers follow
/// one pattern, writing state directly and then stepping the engine a little so the next frame
/// picks the change up. Turn-spanning tests lean on GameTest helpers for passing turns, waiting on
/// conditions and clicking by name, and read results back from the dice, PhaseManager,
/// PlayerManager and the shown UI.
/// </summary>
public class Rules : GameTest
{
    /// <summary>
    /// Calling Act or CanCast on the fetched effect skips the wheel, so the heal test can heal
    /// twice more with 0 points and the face already used.
    /// </summary>
    static Effect Effect(string name) => DiceEffectsManager.effectsDictionary[name];

    /// <summary>
    /// The caster must be set before the target is chosen; the tenth of a second lets the effect
    /// land before the caller checks points and armour.
    /// </summary>
    static void Cast(DieState caster, DieState target)
    {
        SelectionManager.caster = caster;
        SelectionManager.SelectEffectTarget(target);
        Engine.Step(0.1f);
    }

    // Kills every die of the side but the ones kept.
    static void Kill(Player side, params int[] keep)
    {
        // keep holds slot indexes, not dice, so Kill(Enemy, 0, 3) spares slots 0 and 3; the
        // half-second step lets the deaths register.
        for (int i = 0; i < side.states.Length; i++)
            if (!keep.Contains(i)) side.states[i].health = 0;
        Engine.Step(0.5f);
    }

    /// <summary>
    /// Only the current armour changes, not the face's printed value, which is what heal later caps
    /// at.
    /// </summary>
    static void Armour(DieState die, int armour)
    {
        die.currentFace.armor = armour;
        Engine.Step(0.1f);
    }

    /// <summary>
    /// Each row gives attacker slot and face, defender slot and face, then the expected defender
    /// armour and health and the attacker's armour and health after one exchange.
    /// </summary>
    [Theory]
    [InlineData(4, 3, 3, 1, 1, 5, 2, 2)]   // armour soaks both hits
    [InlineData(4, 0, 0, 3, 0, 3, 0, 2)]   // armour goes to 0 and no further: health untouched
    [InlineData(1, 4, 0, 5, 0, 0, 2, 4)]   // a broken face takes the hit on health and strikes back with nothing
    [InlineData(0, 5, 1, 1, 3, 4, 0, 1)]   // a broken attacker deals nothing and takes the recoil on health
    public void Attack_DamagesArmourOrHealthBothWays(int attacker, int attackerFace, int defender, int defenderFace,
        int defenderArmour, int defenderHealth, int attackerArmour, int attackerHealth)
    {
        LocalDuel();
        DieState a = Own.states[attacker], d = Enemy.states[defender];
        Face(a, attackerFace);
        Face(d, defenderFace);
        PhaseManager.Attack(a, d);
        // Settle runs before the check so the recoil on the attacker has landed as well as the
        // hit.
        Settle();
        // Comparing one tuple puts all four values in a single failure message.
        Assert.Equal((defenderArmour, defenderHealth, attackerArmour, attackerHealth), (d.currentFace.armor, d.health, a.currentFace.armor, a.health));
    }

    [Fact]
    public void Heal_RestoresUpToThePrintedArmourOnlyOnAnArmouredFaceForItsCost()
    {
        LocalDuel();
        // Slots are fixed by the Knight set: 0 helmet, 1 torso, 2 boots, 3 shield, 4 sword.
        DieState torso = Own.states[1], helmet = Own.states[0], boots = Own.states[2], shield = Own.states[3];
        Face(torso, 0);
        Face(shield, 1);
        // The shield's face 1 prints 4 armour; from 1 the heal ends on 3, so it adds 2 rather than
        // filling the face.
        Armour(shield, 1);
        Face(helmet, 4);
        Armour(helmet, 2);
        Face(boots, 1);
        // At 0 armour the boots' face is broken, and the second heal below must leave it there.
        Armour(boots, 0);
        Own.points = 3;
        Cast(torso, shield);
        Assert.Equal(3, shield.currentFace.armor);
        Assert.Equal(0, Own.points);
        // Both the face's flag and the turn-wide flag are set by one cast.
        Assert.True(torso.currentFace.effectUsed && PhaseManager.effectUsed);

        // With 0 points left these direct Acts still heal: the helmet's 2 plus 2 is held to its
        // printed 3.
        Effect("heal").Act(torso, helmet);
        Effect("heal").Act(torso, boots);
        Engine.Step(0.1f);
        Assert.Equal(3, helmet.currentFace.armor);   // printed 3
        Assert.Equal(0, boots.currentFace.armor);
    }

    [Fact]
    public void Lock_KeepsTheDieFromRollingThroughItsOwnersNextRoll()
    {
        LocalDuel();
        Player me = Own, them = Enemy;
        // Sword face 4 carries lock, costing 3, so 3 points leave 0.
        DieState sword = me.states[4], target = them.states[2];
        Face(sword, 4);
        me.points = 3;
        Cast(sword, target);
        Assert.Equal(0, me.points);
        Assert.False(target.isRollable);
        Assert.True(target.isSelectable);
        // A locked die can't be locked again even by the same caster.
        Assert.False(Effect("lock").CanCast(sword, target));   // not twice on one die

        PassTurn();
        int face = target.face;
        bool lockedRolled = false, othersRolled = false;
        PhaseManager.instance.FinishedAttacking();   // the pass button
        // The flags OR in every frame until the own side attacks again, so a single frame of
        // rolling on the locked die fails the test.
        Until(() =>
        {
            lockedRolled |= target.GetComponent<Rollable>().isRolling;
            othersRolled |= them.states.Any(d => d.GetComponent<Rollable>().isRolling);
            return Attacking(me);
        });
        Assert.True(othersRolled);
        Assert.False(lockedRolled);
        Assert.Equal(face, target.face);
        // By the time the owner's roll is over, the lock's turns have run out and it has been
        // removed.
        Assert.Empty(target.effects);
    }

    [Fact]
    public void Freeze_KeepsTheDieFromBeingSelectedForItsOwnersNextTurn()
    {
        LocalDuel();
        Player me = Own, them = Enemy;
        DieState torso = me.states[1], target = them.states[4];
        // Torso face 5 carries freeze, costing 3.
        Face(torso, 5);
        Face(target, 3);   // 3 damage, 3 armour
        me.points = 3;
        Cast(torso, target);
        Assert.Equal(0, me.points);
        Assert.False(target.isSelectable);
        Assert.True(target.isRollable);

        PassTurn();
        int armour = me.states[0].currentFace.armor;
        // Dragging the frozen die onto the own helmet must start no attack and leave the helmet's
        // armour as it was.
        Do("drag " + Name(target) + " " + Name(me.states[0]));
        Assert.False(PhaseManager.attackUsed);
        Assert.Equal(armour, me.states[0].currentFace.armor);
        Do("click " + Name(target));
        // The wheel still opens on the frozen die, but its Attack button is disabled.
        Assert.False(Find("Attack").GetComponent<Button>().interactable);
        Do("click Close Wheel");
        PassTurn();
        // After its owner's turn has passed the freeze is gone.
        Assert.Empty(target.effects);
    }

    [Fact]
    public void Snipe_HitsArmourOrABrokenFacesHealthAndCanWinTheDuel()
    {
        LocalDuel();
        DieState helmet = Own.states[0];
        // Helmet face 0 carries snipe, costing 2.
        Face(helmet, 0);
        Face(Enemy.states[3], 1);   // 4 armour
        Own.points = 2;
        Cast(helmet, Enemy.states[3]);
        // The snipe deals 2: the shield's 4 armour drops to 2.
        Assert.Equal(2, Enemy.states[3].currentFace.armor);
        Assert.Equal(0, Own.points);

        // The last living die, on a broken face, with 2 health left.
        Kill(Enemy, 0);
        DieState last = Enemy.states[0];
        Face(last, 5);
        last.health = 2;
        Engine.Step(0.1f);
        // On a broken face the snipe goes to health: 2 - 2 = 0 on the last living die ends the
        // duel.
        Effect("snipe").Act(helmet, last);
        Until(() => PhaseManager.phase == PhaseManager.Phase.ENDED, 5, "the end");
        Assert.Equal(0, last.health);
        // Which message appears depends on whether the own side is PhaseManager's player or its
        // opponent.
        Assert.Equal(Own == PhaseManager.player ? "First Player Won!" : "Second Player Won!", Find("Game Over").GetComponentInChildren<TextMeshProUGUI>().text);
    }

    [Fact]
    public void Wave_TurnsTheOtherSidesRollableDice()
    {
        LocalDuel();
        Player me = Own, them = Enemy;
        DieState boots = me.states[2];
        // Boots face 0 carries wave, costing 2.
        Face(boots, 0);
        int[] before = { 1, 2, 3, 4, 5 }, after = { 3, 1, 4, 2, 5 };
        for (int i = 0; i < 5; i++) Face(them.states[i], before[i]);
        // Locking slot 4 first shows wave passes over dice that can't roll: it keeps face 5 while
        // the other four land on the fixed faces in after.
        Effect("lock").Act(me.states[4], them.states[4]);
        me.points = 2;
        SelectionManager.SelectEffect(boots);
        // The cost is paid on selecting the effect, before any step runs.
        Assert.Equal(0, me.points);
        Engine.Step(0.5f);
        Settle();
        Assert.Equal(after, them.states.Select(d => d.face));
        // The caster's own face is not turned.
        Assert.Equal(0, boots.face);
    }

    [Fact]
    public void MagicMissile_ThreeMissilesOfOneDamageOnTheOtherSide()
    {
        LocalDuel();
        Player me = Own, them = Enemy;
        // Face 1 on every enemy die sums to 13 armour; three missiles of 1 take it to 10 and,
        // landing on armour, leave the total health of 17 untouched.
        foreach (var die in them.states) Face(die, 1);   // 13 armour in all
        Face(me.states[4], 0);
        me.points = 3;
        SelectionManager.SelectEffect(me.states[4]);
        // Four seconds gives all three missiles time to fly and land.
        Engine.Step(4);
        Assert.Equal(10, them.states.Sum(d => d.currentFace.armor));
        Assert.Equal(17, them.states.Sum(d => d.health));
        Assert.Equal(0, me.points);
    }

    [Fact]
    public void Swap_ExchangesSameSlotDiceAndTheCasterIsInvincibleUntilTheOtherSidesTurn()
    {
        LocalDuel();
        Player me = Own, them = Enemy;
        DieState shield = me.states[3], theirs = them.states[3];
        GameObject myContainer = shield.transform.parent.gameObject;
        // Shield face 0 carries swap, costing 3.
        Face(shield, 0);
        me.points = 3;
        SelectionManager.SelectEffect(shield);
        Until(() => shield.effects.Count > 0, 10, "the swap");
        // The swap trades the two slot-3 entries between the sides' state arrays and moves the
        // dice into each other's containers.
        Assert.Same(shield, them.states[3]);
        Assert.Same(theirs, me.states[3]);
        Assert.Same(myContainer, theirs.transform.parent.gameObject);
        Assert.Equal(0, me.points);
        // While invincible the die reads 0 health and can be neither selected nor rolled.
        Assert.Equal(0, shield.health);
        Assert.False(shield.isSelectable || shield.isRollable);
        shield.health = 0;   // as the angry grandmas zero a side: the invincible die keeps its health
        Settle();
        // Single fails if no line or several lines name the die; the trailing space stops a name
        // from matching a longer one that starts with it.
        Assert.EndsWith("5 hp, swap (used), invincible 0", Game.Show().Split('\n').Single(l => l.Contains(Name(shield) + " ")).TrimEnd());

        PassTurn();
        Assert.Empty(shield.effects);
        // Once the other side's turn has passed, the invincibility is removed and the die's 5
        // health is back.
        Assert.Equal(5, shield.health);
    }

    [Fact]
    public void DecrementEffects_CountsTurnsDownAndRemovesBelowZero()
    {
        LocalDuel();
        DieState a = Own.states[0], b = Own.states[1];
        // Die a gets lock then invincible, die b the same effects in the other order, so the
        // countdown is tested whichever effect comes first in the list.
        Effect("lock").Act(a, a);            // 1 turn
        Effect("invincible").Act(a);         // 0 turns
        Effect("invincible").Act(b);
        Effect("lock").Act(b, b);
        Engine.Step(1);

        // First call: each invincible goes from 0 to -1 and is removed, each lock goes from 1 to 0
        // and stays; second call: the locks go below 0, and their removal takes animation time,
        // hence a result above 0.
        Assert.Equal(0f, Own.DecrementEffects());   // nothing with a removal animation went
        Assert.Equal(new[] { 0 }, a.effects.Select(e => e.turns));
        Assert.Equal(new[] { 0 }, b.effects.Select(e => e.turns));   // the lock after the removed one counted too
        Assert.True(Own.DecrementEffects() > 0);   // the locks' turn back
        Assert.Empty(a.effects);
        Assert.Empty(b.effects);
    }

    /// <summary>
    /// Columns: local duel or practice, how to break the player's side (0 none, 1 all faces, 2 all
    /// but face 5 of slot 0), whether to break the opponent, and the result shown, null meaning
    /// play goes on.
    /// </summary>
    [Theory]
    [InlineData(true, 0, true, "First Player Won!")]
    [InlineData(true, 1, false, "Second Player Won!")]
    [InlineData(false, 0, true, "Victory")]
    [InlineData(false, 1, false, "Defeat")]
    [InlineData(false, 1, true, "Defeat")]    // the player's side is checked first
    [InlineData(false, 2, false, null)]       // one armoured face anywhere keeps a side in
    public void CheckVictory_EndsTheDuelWhenASideHasNoArmouredFace(bool local, int breakPlayer, bool breakOpponent, string shown)
    {
        if (local) LocalDuel();
        else
        {
            City();
            // Outside a local duel the practice duel, started from the city, is the one whose end
            // shows a Victory or Defeat panel.
            Do("click Practice");
        }
        // Sets armour 0 on every face of the side; with spare, face 5 of slot 0 keeps its armour.
        void Break(Player side, bool spare)
        {
            foreach (var die in side.states)
                foreach (var face in die.faces)
                    if (!spare || die != side.states[0] || face != die.faces[5]) face.armor = 0;
        }
        if (breakPlayer > 0) Break(PhaseManager.player, breakPlayer == 2);
        if (breakOpponent) Break(PhaseManager.opponent, false);
        Engine.Step(0.1f);
        // CheckVictory is called directly rather than waiting for it to run during play.
        PhaseManager.CheckVictory();
        if (shown == null)
        {
            Assert.NotEqual(PhaseManager.Phase.ENDED, PhaseManager.phase);
            return;
        }
        Assert.Equal(PhaseManager.Phase.ENDED, PhaseManager.phase);
        // Ending the duel also turns the music off.
        Assert.Equal("off", Music());
        // In a local duel the Game Over text names the winner; in practice exactly one of the two
        // panels must be active, or Single fails.
        if (local) Assert.Equal(shown, Find("Game Over").GetComponentInChildren<TextMeshProUGUI>().text);
        else Assert.Equal(shown, new[] { "Victory", "Defeat" }.Single(Active));
    }

    // The board: only the own sword attacks (4 damage, 2 armour); the enemy keeps its helmet (face 0:
    // snipe, 2 damage, 2 armour; 4: 2, 3; 5: broken) and its shield (face 1: 1 damage, 4 armour; 3: 1, 3).
    [Theory]
    [InlineData("Attack Best Trade", 4, 3, 3)]         // both 3 dealt; 1 taken back, not 2
    [InlineData("Attack Poorly", 0, 1, 0)]             // 2 dealt, not 4
    [InlineData("Break Face with Effect", 0, 1, 0)]
    [InlineData("Attack Random Die", 0, 1, -1)]
    [InlineData("Attack Random Broken Die", 5, 1, 0)]
    [InlineData("Attack Random Broken Die", 0, 1, -2)] // nothing broken: not valid
    public void Strategies_ChooseTheirAttack(string strategy, int helmetFace, int shieldFace, int target)
    {
        LocalDuel();
        // Only the own sword stays alive, and on the enemy side only the helmet and shield, which
        // leaves each strategy just two targets.
        Kill(Own, 4);
        Kill(Enemy, 0, 3);
        Face(Own.states[4], 0);
        Face(Enemy.states[0], helmetFace);
        Face(Enemy.states[3], shieldFace);
        Logic logic = OpponentsManager.logicDictionary[strategy];
        // A target of -2 means the strategy must refuse the board; -1 allows either living enemy
        // die.
        Assert.Equal(target != -2, logic.CheckValid());
        if (target == -2) return;
        bool done = false;
        // The target is assigned when Act is called, so it is checked before the callback marks
        // the attack done.
        logic.Act(() => done = true);
        Attack attack = Own.states[4].GetComponent<Attack>();
        if (target >= 0) Assert.Same(Enemy.states[target], attack.target);
        else Assert.Contains(attack.target, new[] { Enemy.states[0], Enemy.states[3] });
        Until(() => done, 10, "the attack");
        // The same strategy is not valid again after attacking once in the turn.
        Assert.False(logic.CheckValid());   // once a turn
    }

    // The board: own helmet on snipe (cost 2), torso on heal and sword on lock (cost 3 each), 3 points,
    // the own shield's armour down to 1 of 4; the enemy's helmet deals least and its boots show wave.
    [Theory]
    [InlineData("Snipe Random Die", "^enemy\\.\\d$", 1)]
    [InlineData("Snipe Face with Effect", "^enemy\\.2$", 1)]
    [InlineData("Lock Random Die", "^enemy\\.\\d$", 0)]
    [InlineData("Lock Poorly", "^enemy\\.0$", 0)]
    [InlineData("Heal Random Damaged Die", "^own\\.3$", 0)]
    [InlineData("Heal Random Die", "^(own\\.3)?$", 0)]   // any own die but the caster: full ones stay full
    public void Strategies_ChooseTheirEffectTarget(string strategy, string changed, int pointsLeft)
    {
        LocalDuel();
        Logic logic = OpponentsManager.logicDictionary[strategy];
        // Own faces: helmet on snipe, torso on heal, boots and shield on face 1, sword on lock.
        int[] own = { 0, 0, 1, 1, 4 }, enemy = { 2, 1, 0, 2, 3 };
        for (int i = 0; i < 5; i++)
        {
            Face(Own.states[i], own[i]);
            Face(Enemy.states[i], enemy[i]);
        }
        Own.points = 3;
        // Before the shield loses armour no own die is damaged, so this strategy has nothing to
        // heal.
        if (strategy == "Heal Random Damaged Die") Assert.False(logic.CheckValid());
        Armour(Own.states[3], 1);
        // One armour/effect-count entry per die, own slots first and then the enemy's, so position
        // i maps to side and slot.
        string State() => string.Join(",", Own.states.Concat(Enemy.states).Select(d => d.currentFace.armor + "/" + d.effects.Count));
        string[] before = State().Split(',');
        Assert.True(logic.CheckValid());
        logic.Act(() => { });
        Engine.Step(1);
        string[] after = State().Split(',');
        // Changed positions become names such as enemy.2 (i = 7: 7 >= 5 and 7 % 5 = 2), matched
        // against the row's pattern.
        string diff = string.Join(",", Enumerable.Range(0, 10).Where(i => before[i] != after[i]).Select(i => (i < 5 ? "own." : "enemy.") + i % 5));
        Assert.Matches(changed, diff);
        // From 3 points, snipe leaves 1 and lock or heal leaves 0.
        Assert.Equal(pointsLeft, Own.points);
        Assert.False(logic.CheckValid());   // once a turn
    }

    /// <summary>
    /// Columns: strategy, the own helmet's face, own points, the face it should end on (-1 when the
    /// strategy is not valid) and the points left.
    /// </summary>
    [Theory]
    [InlineData("Flip Die if No Face-Up Dice", 5, 1, 0, 0)]   // its one living die on a broken face
    [InlineData("Flip Die if No Face-Up Dice", 1, 1, -1, 1)]
    [InlineData("Flip Die to Face with Effect", 1, 4, 0, 2)]  // face pick (2) and the snipe (2) covered
    [InlineData("Flip Die to Face with Effect", 1, 3, -1, 3)]
    public void Strategies_TurnTheirDie(string strategy, int face, int points, int turnedTo, int pointsLeft)
    {
        LocalDuel();
        // The helmet alone is left alive, so the strategy can only turn that die.
        Kill(Own, 0);
        DieState helmet = Own.states[0];
        Face(helmet, face);
        Own.points = points;
        Logic logic = OpponentsManager.logicDictionary[strategy];
        // Row 4: 3 points can't pay the face pick (2) and the snipe (2), so the strategy is
        // refused.
        Assert.Equal(turnedTo >= 0, logic.CheckValid());
        if (turnedTo < 0) return;
        bool done = false;
        logic.Act(() => done = true);
        Until(() => done, 10, "the turn of the die");
        Assert.Equal(turnedTo, helmet.face);
        Assert.Equal(pointsLeft, Own.points);
    }

    [Fact]
    public void ActionWheel_AllowsOneEffectATurnOneUseOfAFaceAndOneAttackATurn()
    {
        LocalDuel();
        Player me = Own, them = Enemy;
        DieState helmet = me.states[0], torso = me.states[1];
        Face(helmet, 0);   // snipe, cost 2
        Face(torso, 0);    // heal, cost 3
        Face(them.states[1], 1);
        me.points = 1;
        // Opens the wheel on the die, reads whether the targeted effect button is enabled, then
        // closes it so the next click starts fresh.
        bool EffectOn(DieState die)
        {
            Do("click " + Name(die));
            bool on = Find("Targeted Effect").GetComponent<Button>().interactable;
            Do("click Close Wheel");
            return on;
        }
        Assert.False(EffectOn(helmet));   // too few points
        me.points = 8;
        Do("click " + Name(helmet));
        Do("click Targeted Effect");
        Do("click " + Name(them.states[0]));
        // The snipe costs 2 of the 8 points.
        Assert.Equal(6, me.points);
        Assert.False(EffectOn(torso));    // one effect a turn

        // Dragging onto an enemy die is the attack; the turn's attack flag is set at once.
        Do("drag " + Name(torso) + " " + Name(them.states[1]));
        Assert.True(PhaseManager.attackUsed);
        Settle();
        int armour = them.states[2].currentFace.armor;
        Do("drag " + Name(me.states[4]) + " " + Name(them.states[2]));
        Assert.Equal(armour, them.states[2].currentFace.armor);   // one attack a turn
        Do("click " + Name(me.states[4]));
        Assert.False(Find("Attack").GetComponent<Button>().interactable);
        Do("click Close Wheel");

        // Casting lock from the enemy side onto the own helmet keeps its used face through the
        // coming roll.
        Effect("lock").Act(them.states[4], helmet);   // the helmet keeps its face through the roll
        PassTurn();
        // Two passes hand the turn back to the own side after the enemy's turn.
        PassTurn();
        // The torso has rolled, so it is turned back to heal to test a fresh face beside the spent
        // one.
        Face(torso, 0);
        Assert.False(EffectOn(helmet));   // its face's effect is spent until it rolls
        Assert.True(EffectOn(torso));
    }

    [Fact]
    public void Mulligan_RerollsOnlyTheChosenDiceAndNotBrokenOnes()
    {
        City();
        // The city is opened first so the duel starts in its reroll step.
        LocalReroll();
        Player side = PhaseManager.currentTurn;
        Face(side.states[0], 5);   // broken: can't be chosen
        Face(side.states[1], 1);
        Do("click " + Name(side.states[0]));
        Do("click " + Name(side.states[1]));
        // The click on the broken die added nothing; only the face-1 die is in the selection.
        Assert.Equal(new[] { side.states[1] }, SelectionManager.selectedDice.Keys);
        var rolled = new System.Collections.Generic.HashSet<DieState>();
        PhaseManager.instance.FinishRolling();   // the finish-rolling button
        Until(() =>
        {
            // Every die seen rolling on any frame until the attack phase is collected, so a brief
            // roll of an unchosen die fails the test.
            rolled.UnionWith(side.states.Where(d => d.GetComponent<Rollable>().isRolling));
            return Attacking(PhaseManager.currentTurn);
        });
        Assert.Equal(new[] { side.states[1] }, rolled);
    }

    [Fact]
    public void Mulligan_DiceChosenInADuelLeftForTheCityDoNotHoldUpTheNextReroll()
    {
        City();
        LocalReroll();
        Face(PhaseManager.currentTurn.states[1], 1);
        // A die is chosen, then the escape menu is used to leave for the city with the choice
        // still pending.
        Do("click " + Name(PhaseManager.currentTurn.states[1]));
        Do("key escape");
        Do("click City");
        LocalReroll();
        // The new reroll must reach the attack phase despite the die left chosen in the abandoned
        // duel.
        Do("click Finish Rolling");
        Until(() => Attacking(PhaseManager.currentTurn), what: "the attack phase");
    }

    [Theory]
    [InlineData(false)]   // forfeited while the next roll waits to start
    [InlineData(true)]    // forfeited during the reroll, which then finishes (as the computer's does)
    public void Forfeit_WhileTheNextTurnIsUnderWayEndsTheDuelForGood(bool reroll)
    {
        if (reroll)
        {
            City();
            LocalReroll();
        }
        else
        {
            LocalDuel();
            // Passing first puts the next turn under way before the forfeit.
            PhaseManager.instance.FinishedAttacking();   // the pass button
        }
        Do("key escape");
        Do("click Forfeit");
        // The reroll is finished after the forfeit, and the duel must still end rather than go on
        // to the next turn.
        if (reroll) PhaseManager.instance.FinishRolling();
        // Eight seconds lets any pending roll or turn change run out before the phase is checked.
        Engine.Step(8);
        Assert.Equal(PhaseManager.Phase.ENDED, PhaseManager.phase);
        Assert.False(Active("Pass"));
    }

    [Fact]
    public void PlayerManager_StartsFreshSavesByNameAndLendsCopies()
    {
        Start();
        // A fresh start gives 10 gold, the Knight set equipped and also owned, 10 dice in the shop
        // and the tutorial pending.
        Assert.Equal(10, PlayerManager.gold);
        Assert.Equal(new[] { "Knight Helmet", "Knight Torso", "Knight Boots", "Knight Shield", "Knight Sword" }, PlayerManager.player.dice.Select(d => d.name));
        Assert.Equal(PlayerManager.player.dice.Select(d => d.name), PlayerManager.inventory.Select(d => d.name));
        Assert.Equal(10, PlayerManager.shop.Length);
        Assert.True(PlayerManager.needsTutorial);

        // Changing the returned player's dice leaves the stored player untouched until it is
        // assigned back.
        Player copy = PlayerManager.player;
        copy.dice[4] = DiceManager.Get("Ranger Sword");
        Assert.Equal("Knight Sword", PlayerManager.player.dice[4].name);
        PlayerManager.player = copy;
        PlayerManager.shop = PlayerManager.shop.Skip(1).ToArray();
        PlayerManager.inventory = Enumerable.Reverse(PlayerManager.inventory).ToArray();
        PlayerManager.gold = 3;
        PlayerManager.cutscene = "Chapter2";

        // Restarting reloads everything from the save: the changed sword, the shop without its
        // first entry, the reversed inventory, 3 gold, and no tutorial once a cutscene was
        // recorded.
        Start();
        Assert.Equal("Ranger Sword", PlayerManager.player.dice[4].name);
        Assert.Equal("Ranger Torso", PlayerManager.shop[0].name);
        Assert.Equal("Knight Sword", PlayerManager.inventory[0].name);
        Assert.Equal(3, PlayerManager.gold);
        Assert.False(PlayerManager.needsTutorial);
    }

    [Theory]
    [InlineData("en-US")]
    [InlineData("de-DE")]   // a decimal comma
    public void SettingsManager_FeltColourComesBackAsSaved(string culture)
    {
        // The current culture is swapped so the saved colour is written and read under a decimal
        // comma as well as a point.
        CultureInfo old = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        try
        {
            City();
            var color = new Color(0.3f, 0.45f, 0.27f);
            SettingsManager.feltColor = color;
            Start();
            Color back = SettingsManager.feltColor;
            // Comparing the four channels as an array shows the exact component that came back
            // different.
            Assert.Equal(new[] { color.r, color.g, color.b, color.a }, new[] { back.r, back.g, back.b, back.a });
        }
        finally
        {
            // The culture goes back in finally so later tests run under the one they started with.
            CultureInfo.CurrentCulture = old;
        }
    }

    [Fact]
    public void Shop_SellsAffordableUnownedDiceAndSortsTheInventory()
    {
        City();
        PlayerManager.gold = 6;
        // Owning a Ranger Shield should mark that die Sold Out in the shop.
        PlayerManager.inventory = PlayerManager.inventory.Append(DiceManager.Get("Ranger Shield")).ToArray();
        Do("click Shop");
        // At 6 gold the Ranger Helmet and Boots can be bought and the Ranger Torso can't; only Buy
        // leaves the button enabled.
        foreach (var (die, label) in new[] { ("Ranger Helmet", "Buy"), ("Ranger Boots", "Buy"), ("Ranger Torso", "Can't Afford"), ("Ranger Shield", "Sold Out") })
        {
            Do("click " + die);
            var buy = Find("Buy").GetComponent<Button>();
            // The die's name is part of the tuple so a failure says which die showed the wrong
            // label.
            Assert.Equal((die, label, label == "Buy"), (die, buy.GetComponentInChildren<TextMeshProUGUI>().text, buy.interactable));
            Do("click Close");
        }
        var shop = Object.FindObjectOfType<ShopInventoryManager>();
        // AddToArray returns the inventory with the die added in order: the Knight Helmet joins an
        // unsorted three and the four come back in the asserted order.
        var sorted = shop.AddToArray(new[] { "Sorcerer Helmet", "Knight Sword", "Ranger Sword" }.Select(DiceManager.Get).ToArray(), DiceManager.Get("Knight Helmet"));
        Assert.Equal(new[] { "Knight Helmet", "Knight Sword", "Ranger Sword", "Sorcerer Helmet" }, sorted.Select(d => d.name));
    }

    [Fact]
    public void Inventory_SetFilterShowsOneSetAndClearsOnASecondClick()
    {
        City();
        PlayerManager.inventory = PlayerManager.inventory.Concat(new[] { "Ranger Helmet", "Ranger Sword" }.Select(DiceManager.Get)).ToArray();
        Do("click Inventory");
        // The Ranger set's label counts the owned dice of the set out of five.
        Assert.Equal("2 / 5", Game.FindDie("Ranger").GetComponentInChildren<TextMeshPro>().text);
        Do("click Ranger");
        Assert.Null(Game.FindDie("Knight Helmet"));
        Assert.NotNull(Game.FindDie("Ranger Sword"));
        // Clicking another set's filter switches straight to it; clicking the same one again shows
        // every set.
        Do("click Knight");
        Assert.Null(Game.FindDie("Ranger Sword"));
        Assert.NotNull(Game.FindDie("Knight Helmet"));
        Do("click Knight");
        Assert.NotNull(Game.FindDie("Ranger Sword"));
        Assert.NotNull(Game.FindDie("Knight Helmet"));
    }
}
