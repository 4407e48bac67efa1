/*
 * A sphere trigger placed in a level that asks the hints manager to show one hint the first time a
 * Vehicle-layer collider enters it. The hint number and trigger radius are read from the level
 * element's parameter dictionary on load and written back on save. lockHint keeps the hint from
 * repeating until the parameters load again or the object state is reset.
 */
namespace Hints
{
    using ParkingGame.Levels;
    using System.Collections.Generic;
    using UnityEngine;

    [RequireComponent(typeof(SphereCollider))]
    public class HintsTrigger : LevelElement
    {
        public int hintNumber;

        private int vehicleLayer;

        private bool lockHint;

        private void Start()
        {
            vehicleLayer = LayerMask.NameToLayer("Vehicle");
        }

        /// <summary>
        /// Handles OnTriggerEnter event
        /// </summary>
        /// <param name="collider">Collider.</param>
        void OnTriggerEnter(Collider collider)
        {
            // Colliders on other layers are ignored, and after one hint the lock blocks further
            // calls until ResetObjectState or a parameter load clears it.
            if (collider.gameObject.layer != vehicleLayer || lockHint)
            {
                return;
            }

            HintsManager.Instance.ShowHint(hintNumber);
            lockHint = true;
        }

        /// <summary>
        /// Paramers load from ParkingGame.Levels.ElementParameters
        /// </summary>
        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();

            // These casts unbox the stored objects, so the entries must hold exactly an int and a
            // float, as ElementParametersSaving writes them.
            hintNumber = (int)elementParameters["hintNumber"];

            var colider = GetComponent<SphereCollider>();
            colider.radius = (float)elementParameters["triggerRadius"];
            colider.isTrigger = true;
            lockHint = false;
        }

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();

            if (elementParameters == null)
            {
                elementParameters = new Dictionary<object, object>();
            }

            elementParameters["hintNumber"] = hintNumber;

            var colider = GetComponent<SphereCollider>();
            elementParameters["triggerRadius"] = colider.radius;
        }

        public override void ResetObjectState()
        {
            base.ResetObjectState();
            lockHint = false;
        }
    }
}
