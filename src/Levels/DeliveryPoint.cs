/*
 * Ends the level when the player's vehicle stops inside its trigger box. Vehicle-layer colliders
 * entering and leaving the trigger are counted, and CanEndGame needs at least one inside while the
 * vehicle is below the speed limit. Saving stores the trigger box and the optional model pose in
 * elementParameters. Loading restores them, fits the particle visual to the trigger, and
 * highlights this point on the minimap once the minimap is initialized.
 */
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Levels;

namespace Levels
{
    /// <summary>
    /// This script handles delivery game object bhaivior end game
    /// </summary>
    public class DeliveryPoint : GameFinishMonitor
    {
        /// <summary>
        /// Max player velocity to end level
        /// </summary>
        public float maxRequiredSpeed;

        /// <summary>
        /// Variable for check count of object player controller entering
        /// </summary>
        [HideInInspector]
        public int collidersInside;

        /// <summary>
        /// Model of CheckpointArea
        /// </summary>
        public Transform model;

        /// <summary>
        /// Ground-level visual whose position, size and colour are set from the trigger box when
        /// parameters load.
        /// </summary>
        public ParticleWaypointVisual particle;
        /// <summary>
        /// Color to set for particle
        /// </summary>
        public Color particleColor = Color.white;

        /// <summary>
        /// Vehicle layer
        /// </summary>
        private int vehicleLayer;

        /// <summary>
        /// Some fancy animation when game ended
        /// </summary>
        private Animator animator;

        /// <summary>
        /// Cached vehicle
        /// </summary>
        private Vehicle vehicle;

        /// <summary>
        /// Detection trigger
        /// </summary>
        private BoxCollider trigger;

        protected override void Awake()
        {
            base.Awake();
            vehicleLayer = LayerMask.NameToLayer("Vehicle");
            vehicle = GameManager.Instance.Vehicle;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the handler from the static minimap event so the event no longer calls into
            // this destroyed point.
            Minimap.minimapInitialized -= HighlightAreaOnMapInit;
        }

        /// <summary>
        /// Inits the visuals.
        /// </summary>
        /// <param name="localPosition">Local position.</param>
        /// <param name="size">Size.</param>
        /// <param name="color">Color.</param>
        private void InitVisuals(Vector3 localPosition, Vector3 size, Color color)
        {
            // Only x and z follow the trigger centre, so the visual stays at ground level; a
            // centre of (2, 1.5, -3) places it at (2, 0, -3).
            localPosition.y = 0;
            particle.transform.localPosition = localPosition;
            particle.Size = size;
            particle.Color = color;
        }

        public override void ResetObjectState()
        {
            // Zeroing the counter forgets any vehicle colliders counted as inside before the
            // reset.
            collidersInside = 0;
            base.ResetObjectState();
        }

        protected override bool CanEndGame()
        {
            // The speed check is strict and reads the current vehicle each time. With a limit of 2
            // and one collider inside, a velocity of 1.5 returns true, while 2 returns false.
            return collidersInside > 0 && maxRequiredSpeed > GameManager.Instance.Vehicle.Velocity;
        }


        protected override void EndGame()
        {
            base.EndGame();

        }

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();
            if (elementParameters == null)
            {
                elementParameters = new Dictionary<object, object>();
            }
            if (trigger == null)
            {
                trigger = GetComponent<BoxCollider>();
            }
            // Box values are stored as x, y, z float arrays under the same keys that loading reads
            // back.
            elementParameters["TriggerSize"] = new float[] { trigger.size.x, trigger.size.y, trigger.size.z };
            elementParameters["TriggerOffset"] = new float[] { trigger.center.x, trigger.center.y, trigger.center.z };

            if (model != null)
            {
                elementParameters["ModelPosition"] = new float[] { model.localPosition.x, model.localPosition.y, model.localPosition.z };
                // Rotation is saved as Euler angles in degrees and rebuilt with Quaternion.Euler
                // on load.
                elementParameters["ModelRotation"] = new float[] { model.localRotation.eulerAngles.x, model.localRotation.eulerAngles.y, model.localRotation.eulerAngles.z };
            }
        }

        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();
            if (trigger == null)
            {
                trigger = GetComponent<BoxCollider>();
            }
            // Both trigger keys are cast without a key check, so loaded parameters must contain
            // them.
            float[] array = (float[])elementParameters["TriggerSize"];
            trigger.size = new Vector3(array[0], array[1], array[2]);
            array = (float[])elementParameters["TriggerOffset"];
            trigger.center = new Vector3(array[0], array[1], array[2]);

            // The model pose is optional, but once ModelPosition is present, ModelRotation must be
            // there too.
            if (model != null && elementParameters.ContainsKey("ModelPosition"))
            {
                array = (float[])elementParameters["ModelPosition"];
                model.localPosition = new Vector3(array[0], array[1], array[2]);
                array = (float[])elementParameters["ModelRotation"];
                model.localRotation = Quaternion.Euler(new Vector3(array[0], array[1], array[2]));
            }

            InitVisuals(trigger.center, trigger.size, particleColor);

            if (Minimap.Instance != null)
            {
                // The highlight waits for the minimap's initialized event and is only subscribed
                // when a minimap instance exists.
                Minimap.minimapInitialized += HighlightAreaOnMapInit;
            }
        }

        /// <summary>
        /// Handles area on the map.
        /// </summary>
        private void HighlightAreaOnMapInit()
        {
            Minimap.Instance.HighlightAreaOnMap(transform.position);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == vehicleLayer)
            {
                // A counter rather than a flag handles vehicles with several colliders. If two
                // colliders enter and one leaves, the count is 1 and the vehicle still counts as
                // inside.
                collidersInside++;
            }
        }
        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.layer == vehicleLayer)
            {
                collidersInside--;
            }
        }
    }
}
