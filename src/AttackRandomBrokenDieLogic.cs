using System.Linq;

// "Attack Random Broken Die": a random allowed attack on a living enemy die whose face up is broken.
public class AttackRandomBrokenDieLogic : Logic {
    public override bool CheckValid() {
        return Choices().Length > 0;
    }

    public override void Act(System.Action callback) {
        var choice = Pick(Choices());
        Attack(choice.attacker, choice.target, callback);
    }

    static (DieState attacker, DieState target)[] Choices() {
        return Attacks().Where(p => p.target.currentFace.armor <= 0).ToArray();
    }
}
