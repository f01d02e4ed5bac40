using System.Linq;

// "Break Face with Effect": attack an enemy face with an effect with an attacker whose damage breaks
// its armour (a random such pair).
public class BreakEffectDieLogic : Logic {
    public override bool CheckValid() {
        return Choices().Length > 0;
    }

    public override void Act(System.Action callback) {
        var choice = Pick(Choices());
        Attack(choice.attacker, choice.target, callback);
    }

    static (DieState attacker, DieState target)[] Choices() {
        return Attacks().Where(p => p.target.currentFace.effect != "none" && p.target.currentFace.armor > 0 && p.attacker.currentFace.damage >= p.target.currentFace.armor).ToArray();
    }
}
