// Stand-in for the Babble cutscene library, written from its callers in this project: an actor's
// picture on the stage, which slides to its target slot over unscaled time.
using UnityEngine;
using UnityEngine.UI;

namespace Babble {
    [RequireComponent(typeof(Image))]
    public class Puppet : MonoBehaviour {
        // Seconds per move: each slot crossed costs 0.6 of it, plus 0.4 of it once.
        public const float MOVE_DURATION = 0.5f;

        // The slot the puppet stands in; it becomes the target on arrival.
        public int position;
        public bool facingLeft;
        // Hops while sliding.
        public bool jiggle;

        internal Stage stage;
        private int target;
        private float moveTime;

        /// <summary>
        /// Slides to the slot, or with slide false stands there at once.
        /// </summary>
        public void SetTarget(int target, bool slide) {
            this.target = target;
            moveTime = 0;
            if (!slide)
                position = target;
            Place();
        }

        public int GetTarget() {
            return target;
        }

        void Update() {
            moveTime += Time.unscaledDeltaTime;
            Place();
        }

        private void Place() {
            float duration = (Mathf.Abs(target - position) * 0.6f + 0.4f) * MOVE_DURATION;
            float t = position == target ? 1 : Mathf.Min(1, moveTime / duration);
            float hop = jiggle && t < 1 ? Mathf.Abs(Mathf.Sin(t * Mathf.PI * 4)) * 40 * stage.puppetScale : 0;
            transform.localPosition = new Vector3(stage.SlotX(Mathf.Lerp(position, target, t)), hop, 0);
            transform.localScale = new Vector3(facingLeft ? -stage.puppetScale : stage.puppetScale, stage.puppetScale, 1);
            if (t >= 1)
                position = target;
        }
    }
}
