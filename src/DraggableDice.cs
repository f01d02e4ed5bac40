/*
 * Adapts DraggableObject to dice. The typed checks and callback declared here hide the base
 * GameObject ones. Start installs base delegates that fetch each object's DieState and forward it
 * to them.
 */
using UnityEngine;

public delegate bool IsValidDie(DieState die);
public delegate void DraggedDie(DieState subject, DieState target);

public class DraggableDice : DraggableObject {
	public new IsValidDie isValidSubject;
	public new IsValidDie isValidTarget;
	public new DraggedDie callback;

	void Start () {
        base.isValidSubject = delegate(GameObject gameObject) {
            DieState sourceDie = gameObject.GetComponent<DieState>();
            // Objects without a DieState are rejected before the typed check is called.
            return sourceDie != null && this.isValidSubject(sourceDie);
        };
        base.isValidTarget = delegate(GameObject subject, GameObject target) {
            DieState targetDie = target.GetComponent<DieState>();
            return targetDie != null && this.isValidTarget(targetDie);
        };
        base.callback = delegate(GameObject subject, GameObject target) {
            // The base calls callback only after isValidTarget passed, so the target has a
            // DieState here.
            this.callback(subject.GetComponent<DieState>(), target.GetComponent<DieState>());
        };
	}
}
