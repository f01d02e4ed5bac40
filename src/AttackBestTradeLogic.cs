// "Attack Best Trade": the allowed attack with the most damage dealt less damage taken back.
public class AttackBestTradeLogic : Logic {
    public override bool CheckValid() {
        return Attacks().Length > 0;
    }

    public override void Act(System.Action callback) {
        var choice = Best(Attacks(), p => Dealt(p.attacker, p.target) - Dealt(p.target, p.attacker));
        Attack(choice.attacker, choice.target, callback);
    }
}
