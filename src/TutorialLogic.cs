// "Attack Poorly" (the tutorial opponent): the allowed attack that deals the least.
public class TutorialLogic : Logic {
    public override bool CheckValid() {
        return Attacks().Length > 0;
    }

    public override void Act(System.Action callback) {
        var choice = Best(Attacks(), p => -Dealt(p.attacker, p.target));
        Attack(choice.attacker, choice.target, callback);
    }
}
