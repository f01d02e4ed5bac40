using System.Linq;

// "Snipe Face with Effect": snipe a random enemy die whose armoured face up has an effect.
public class SnipeEffectDieLogic : Logic {
    public override bool CheckValid() {
        return Choices().Length > 0;
    }

    public override void Act(System.Action callback) {
        var choice = Pick(Choices());
        Cast(choice.caster, choice.target, callback);
    }

    static (DieState caster, DieState target)[] Choices() {
        return Casts("snipe", Enemy).Where(p => p.target.currentFace.effect != "none" && p.target.currentFace.armor > 0).ToArray();
    }
}
