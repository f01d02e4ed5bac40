using System.Linq;

// "Heal Random Damaged Die": heal a random own die whose face-up armour is below its printed armour
// (Heal restores only a face that still has armour).
public class HealDamagedDieLogic : Logic {
    public override bool CheckValid() {
        return Choices().Length > 0;
    }

    public override void Act(System.Action callback) {
        var choice = Pick(Choices());
        Cast(choice.caster, choice.target, callback);
    }

    static (DieState caster, DieState target)[] Choices() {
        return Casts("heal", Own).Where(p => p.target.currentFace.armor > 0 && p.target.currentFace.armor < p.target.die.faces[p.target.face].armor).ToArray();
    }
}
