using System.Linq;

// "Flip Die to Face with Effect": while no effect has been used this turn, turn an own die whose
// face up has no effect to a random armoured face with an unused effect, when the points cover
// selectFaceCost and then the effect's cost.
public class FlipToEffectLogic : Logic {
    public override bool CheckValid() {
        return Choices().Length > 0;
    }

    public override void Act(System.Action callback) {
        var choice = Pick(Choices());
        PickFace(choice.die, choice.face, callback);
    }

    static (DieState die, int face)[] Choices() {
        if (PhaseManager.effectUsed) return new (DieState, int)[0];
        return Living(Own).Where(d => d.currentFace.effect == "none" && CanTurn(d, PointsManager.instance.selectFaceCost + d.die.set.dieEffectCost))
            .SelectMany(d => Enumerable.Range(0, d.faces.Length).Where(i => d.faces[i].effect != "none" && d.faces[i].armor > 0 && !d.faces[i].effectUsed).Select(i => (d, i))).ToArray();
    }
}
