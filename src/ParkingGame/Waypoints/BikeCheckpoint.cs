using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Gameplay;

namespace ParkingGame.Waypoints
{
    /// <summary>
    /// WaypointType.Checkpoint. Place this checkpoint when vehicle should get bicycle.
    /// </summary>
    public class BikeCheckpoint : Checkpoint
    {
        /// <summary>
        /// Bicycle prefab, which is supposed to be loaded on this checkpint while level initialization/reseting
        /// </summary>
        public GameObject bikePrefab;

        /// <summary>
        /// All loaded "bikes" transform in a trailer
        /// </summary>
        public Transform[] bikes;

        /// <summary>
        /// Position, rotation and scale of each bike, nine values per bike
        /// </summary>
        private float[] childrenTransforms;

        /// <summary>
        /// Setting attached bool 
        /// </summary>
        private bool areBikesAttached;

        protected override void Start()
        {
            base.Start();
            // GameManager must exist at Start. Finishing the game restores the bikes the same way
            // a restart does.
            GameManager.Instance.GameRestart += OnGameRestart;
            GameManager.Instance.GameFinished += OnGameRestart;
        }

        private void OnGameRestart()
        {
            if (areBikesAttached)
            {
                for (int i = 0; i < bikes.Length; i++)
                {
                    bikes[i].SetParent(transform);
                    // Puts each bike back under this checkpoint at its saved world position,
                    // rotation and scale.
                    SetChildTransform(bikes[i], childrenTransforms, i);
                }
                areBikesAttached = false;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (GameManager.Instance != null)
            {
                GameManager.Instance.GameRestart -= OnGameRestart;
                GameManager.Instance.GameFinished -= OnGameRestart;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the waypoint is visited by player's vehicle
        /// </summary>
        /// <value><c>true</c> if is visited; otherwise, <c>false</c>.</value>
        public override bool IsVisited
        {
            get
            {
                return base.IsVisited;
            }
            set
            {
                // Bikes attach only the first time this becomes visited while a trailer exists.
                // Any other set while bikes are attached detaches them, including setting visited
                // to true again.
                base.IsVisited = value;
                //Attach only if bicycle was not attached before
                if (value && !areBikesAttached && BicycleTrailer.Instance != null)
                {
                    for (int i = 0; i < bikes.Length; i++)
                    {
                        BicycleTrailer.Instance.AttachBicycle(bikes[i]);
                    }
                    areBikesAttached = true;
                }
                else 
                //Detach only if bicycle is attached
                if (areBikesAttached)
                {
                    for (int i = 0; i < bikes.Length; i++)
                    {
                        BicycleTrailer.Instance.DetachBicycle(bikes[i], transform);
                        // The bike is kept under this checkpoint, then its saved transform is
                        // restored.
                        SetChildTransform(bikes[i], childrenTransforms, i);
                    }
                    areBikesAttached = false;
                }
            }
        }

        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();
            //Loading transforms for bikes
            childrenTransforms = (float[])elementParameters["BikesTransforms"];
            // Nine floats per bike: world position, world Euler angles, local scale. Example: 18
            // floats give 2 bikes, with bike 1's rotation at index 12 and its scale at 15. Floats
            // beyond a multiple of nine are ignored.
            bikes = new Transform[childrenTransforms.Length / 9];
            for (int i = 0; i < childrenTransforms.Length / 9; i++)
            {
                // Bikes are created as children of this checkpoint each time parameters load.
                GameObject go = Instantiate(bikePrefab, this.transform);
                SetChildTransform(go.transform, childrenTransforms, i);
                bikes[i] = go.transform;
            }
        }

        /// <summary>
        /// Sets the child transform.
        /// </summary>
        /// <param name="child">Child.</param>
        /// <param name="array">Array.</param>
        /// <param name="childIndex">Child index.</param>
        private void SetChildTransform(Transform child, float[] array, int childIndex)
        {
            child.position = ArrayToVector3(array, childIndex * 9);
            child.rotation = Quaternion.Euler(ArrayToVector3(array, childIndex * 9 + 3));
            child.localScale = ArrayToVector3(array, childIndex * 9 + 6);
        }

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();
            List<float> list = new List<float>();
            
            // Every child of this checkpoint is saved as a bike, whatever it is.
            bikes = new Transform[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                bikes[i] = transform.GetChild(i);
                list.AddRange(GetTransformArray(bikes[i]));
            }

            childrenTransforms = list.ToArray();
            elementParameters["BikesTransforms"] = childrenTransforms;
        }

        /// <summary>
        /// Transforms float array into Vector3
        /// </summary>
        /// <returns>The to vector3.</returns>
        /// <param name="array">Array.</param>
        /// <param name="start">Start index to get float values</param>
        private Vector3 ArrayToVector3(float[] array, int start)
        {
            // A missing or short array yields zero, which as a scale collapses the bike.
            if (array == null || array.Length < start + 3)
            {
                return Vector3.zero;
            }
            return new Vector3(array[start], array[start + 1], array[start + 2]);
        }

        /// <summary>
        /// Transforms Transform to float array
        /// </summary>
        /// <returns>The transform array.</returns>
        /// <param name="t">T.</param>
        public float[] GetTransformArray(Transform t)
        {
            // The order must match SetChildTransform: position, Euler angles, local scale.
            return new float[] { t.position.x, t.position.y, t.position.z, t.eulerAngles.x, t.eulerAngles.y, t.eulerAngles.z, t.localScale.x, t.localScale.y, t.localScale.z };
        }
    }
}
