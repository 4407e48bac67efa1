/*
 * Shows a text label that animates in while a vehicle is inside a trigger volume and plays back
 * out once it has left. Start caches the vehicle layer, finds the child sprite font, puts its
 * animation at its start state and subscribes to the trigger's enter and exit events, which
 * OnDestroy removes again. Vehicle colliders inside the volume are counted, so the animation plays
 * forward only on the first entry and in reverse only when the count returns to zero. The label
 * text and the font and trigger transforms travel through the element parameters: loading writes
 * them onto the objects, saving reads them back.
 */
using ParkingGame.Gameplay;
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Levels {
    public class TextTrigger : LevelElement {
        public exSpriteFont font;
        public TriggerObject trigger;

        private GameObjectAnimation fontAnimation;

        /// <summary>
        /// Layer index looked up once in Start and compared with the layer of every collider that
        /// enters or exits.
        /// </summary>
        private int vehicleLayer;

        /// <summary>
        /// Vehicle-layer colliders currently inside the trigger; ResetObjectState sets it back to
        /// zero.
        /// </summary>
        private int colliderCount;

        private bool wasTriggered;

        private void Start () {
            vehicleLayer = LayerMask.NameToLayer ("Vehicle");
            // Replaces any font assigned in the inspector with the first exSpriteFont found on
            // this object or its children.
            font = GetComponentInChildren<exSpriteFont> ();
            fontAnimation = font.GetComponent<GameObjectAnimation> ();
            // Start values are stored, then the animation is rewound, so the label stays in its
            // start state until the first vehicle enters.
            fontAnimation.InitStartValues ();
            fontAnimation.Rewind ();
            trigger.TriggerEnter += HandleTriggerEnter;
            trigger.TriggerExit += HandleTriggerExit;
        }

        protected override void OnDestroy () {
            base.OnDestroy ();
            if (trigger) {
                trigger.TriggerEnter -= HandleTriggerEnter;
                trigger.TriggerExit -= HandleTriggerExit;
            }
        }

        private void HandleTriggerEnter (Collider obj) {
            if (obj.gameObject.layer != vehicleLayer) {
                return;
            }
            // Only the step from 0 to 1 plays the animation: with two vehicle colliders entering,
            // the first plays it and the second just raises the count to 2.
            if (colliderCount == 0) {
                fontAnimation.Play ();
            }
            colliderCount++;
        }

        private void HandleTriggerExit (Collider obj) {
            // An exit of a collider counted before a reset has nothing left to take away.
            if (obj.gameObject.layer != vehicleLayer || colliderCount == 0) {
                return;
            }
            colliderCount--;
            // Leaving from 2 to 1 does nothing; only the last exit, from 1 to 0, reverses the
            // animation.
            if (colliderCount == 0) {
                fontAnimation.PlayReverse ();
            }
        }

        protected override void ElementParametersLoaded () {
            base.ElementParametersLoaded ();
            // All three keys must be present, or the dictionary lookup throws; the casts throw if
            // a stored value has another type.
            TransformValue fTValue = (TransformValue)elementParameters ["fontTransform"];
            TransformValue tTValue = (TransformValue)elementParameters ["triggerTransform"];
            font.text = (string)elementParameters ["text"];
            font.Commit ();
            font.transform.position = fTValue.Position;
            font.transform.localScale = fTValue.Scale;

            // The trigger also gets its rotation from the saved value, while the font receives
            // only position and scale.
            trigger.transform.position = tTValue.Position;
            trigger.transform.localScale = tTValue.Scale;
            trigger.transform.localRotation = Quaternion.Euler (tTValue.Rotation);
        }

        protected override void ElementParametersSaving () {
            base.ElementParametersSaving ();
            // A fresh element may have no parameters yet, so a dictionary is created before the
            // keys are written.
            if (elementParameters == null) {
                elementParameters = new Dictionary<object, object> ();
            }
            TransformValue f = new TransformValue (font.transform);
            TransformValue t = new TransformValue (trigger.transform);
            elementParameters ["fontTransform"] = f;
            elementParameters ["triggerTransform"] = t;
            elementParameters ["text"] = font.text;
        }

        public override void ResetObjectState () {
            base.ResetObjectState ();
            fontAnimation.Rewind ();
            // The count is cleared without playing the animation in reverse; the guard in
            // HandleTriggerExit ignores exits that arrive after this reset.
            colliderCount = 0;
        }
    }
}
