// Casts a targeted effect on a random living die of the other side, or of its own when ownSide.
public class UseEffectRandomTargetLogic : Logic {
    string effect;
    bool ownSide;

    public UseEffectRandomTargetLogic(string effect, bool ownSide) {
        this.effect = effect;
        this.ownSide = ownSide;
    }

    public override bool CheckValid() {
        return Casts(effect, ownSide ? Own : Enemy).Length > 0;
    }

    public override void Act(System.Action callback) {
        var choice = Pick(Casts(effect, ownSide ? Own : Enemy));
        Cast(choice.caster, choice.target, callback);
    }
}
