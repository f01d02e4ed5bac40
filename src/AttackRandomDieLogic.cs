// "Attack Random Die": a random allowed attacker on a random living enemy die.
public class AttackRandomDieLogic : Logic {
    public override bool CheckValid() {
        return Attacks().Length > 0;
    }

    public override void Act(System.Action callback) {
        var choice = Pick(Attacks());
        Attack(choice.attacker, choice.target, callback);
    }
}
