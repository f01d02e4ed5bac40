// Stand-in for the Babble cutscene library, written from its callers in this project: the stage, a
// row of numSlots puppet slots centred on its RectTransform.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Babble {
    [RequireComponent(typeof(RectTransform))]
    public class Stage : MonoBehaviour {
        // The width of a slot, in puppet units (before puppetScale).
        public const float SLOT_WIDTH = 300;

        public float puppetScale = 1;
        public int numSlots = 6;

        private float slotWidth = SLOT_WIDTH;
        private Dictionary<string, Puppet> puppets = new Dictionary<string, Puppet>();

        /// <summary>
        /// Lays the slots out again after puppetScale or numSlots changed.
        /// </summary>
        public void Resize() {
            slotWidth = SLOT_WIDTH * puppetScale;
        }

        /// <summary>
        /// The local x of a slot's centre.
        /// </summary>
        public float SlotX(float slot) {
            return (slot - (numSlots - 1) / 2f) * slotWidth;
        }

        /// <summary>
        /// Makes the puppet as a child object named after its actor, replacing one of that name.
        /// </summary>
        public Puppet AddPuppet(string name, Sprite sprite, int position) {
            if (puppets.ContainsKey(name))
                Destroy(puppets[name].gameObject);
            GameObject puppetObject = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Puppet));
            puppetObject.transform.SetParent(transform, false);
            puppetObject.GetComponent<Image>().sprite = sprite;
            Puppet puppet = puppetObject.GetComponent<Puppet>();
            puppet.stage = this;
            puppet.SetTarget(position, false);
            puppets[name] = puppet;
            return puppet;
        }

        /// <summary>
        /// The puppet of that actor, or null when it is not on the stage.
        /// </summary>
        public Puppet GetPuppet(string name) {
            Puppet puppet;
            return puppets.TryGetValue(name, out puppet) ? puppet : null;
        }

        public void ClearPuppets() {
            foreach (Puppet puppet in puppets.Values)
                Destroy(puppet.gameObject);
            puppets.Clear();
        }
    }
}
