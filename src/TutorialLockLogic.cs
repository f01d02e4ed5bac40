// "Lock Poorly" (the tutorial opponent): lock the enemy die whose face up deals the least.
public class TutorialLockLogic : Logic {
    public override bool CheckValid() {
        return Casts("lock", Enemy).Length > 0;
    }

    public override void Act(System.Action callback) {
        var choice = Best(Casts("lock", Enemy), p => -p.target.currentFace.damage);
        Cast(choice.caster, choice.target, callback);
    }
}
