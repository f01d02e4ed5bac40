using System.Linq;

// "Flip Die if No Face-Up Dice": when no living own die shows an armoured face, flip a random one
// whose opposite face has armour.
public class FlipIfAllFacesBrokenLogic : Logic {
    public override bool CheckValid() {
        return Choices().Length > 0;
    }

    public override void Act(System.Action callback) {
        Flip(Pick(Choices()), callback);
    }

    static DieState[] Choices() {
        DieState[] living = Living(Own);
        if (living.Any(d => d.currentFace.armor > 0)) return new DieState[0];
        return living.Where(d => CanTurn(d, PointsManager.instance.flipDieCost) && d.faces[d.faces.Length - 1 - d.face].armor > 0).ToArray();
    }
}
