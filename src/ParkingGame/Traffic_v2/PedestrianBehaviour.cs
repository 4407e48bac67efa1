/*
 * Moves a NavMesh-driven pedestrian point by point along traffic line groups held by
 * PedestrianManager. Awake caches components, picks a random walking speed and leaves the agent
 * disabled until Init places the pedestrian on a spawn point and chooses its first target. Each
 * LateUpdate, while the pedestrian is initialized, visible and not crashed, and the game is
 * neither rewinding nor in its end animation, it moves on to the next point once within 3 units of
 * the current one, then feeds the agent's velocity to the Animator. The current group's
 * ObjectsOnGroup count goes up on joining a group and down on leaving it, on disabling and on the
 * start of a time rewind, and goes back up after the rewind. A fast vehicle entering its trigger
 * from behind the pedestrian makes it stop and play a fear animation, and any physical collision
 * marks it as crashed.
 */
using ParkingGame.Gameplay;
using UnityEngine;
using UnityEngine.AI;

namespace ParkingGame.Traffic_v2 {

    [SelectionBase]
    public class PedestrianBehaviour : MonoBehaviour {
        //POSITION ,TRASFORMATION andROTATION
        public Vector3 PedestrianPosition { get; set; }
        public Transform PedestrianTransform { get; private set; }
        public bool Visible { get; private set; }

        //ROUTE DATA
        public TrafficPointData CurrentPoint { get; set; }
        public TrafficPointData NextPoint { get; set; }

        public TrafficLineGroup CurrentGroup { get; set; }

        public bool Initialized { get; set; }

        public int NextGroup { get; set; }

        /// <summary>
        /// Set to the game's elapsed time on every frame the renderer is visible, so it holds the
        /// last moment the pedestrian was seen.
        /// </summary>
        public float InvisibleStartTime { get; set; }

        /// <summary>
        /// Random offset of -0.75 to 0.75 on x and z, chosen when the pedestrian enters a new group
        /// and added to every destination inside that group, so pedestrians on one group spread
        /// out.
        /// </summary>
        private Vector3 pointOffset = Vector3.zero;

        public float minMoveSpeed = 1f;

        public float maxMoveSpeed = 4f;

        public Animator Controller { get; private set; }

        //COLLIDERS
        private int vehicleLayer;

        private Collider _mainCollider;

        public bool Crashed { get; set; }

        //RENDERERS
        private Renderer _renderer;

        public NavMeshAgent Agent { get; private set; }

        private void Awake () {
            PedestrianTransform = transform;
            Controller = GetComponent<Animator> ();
            _mainCollider = GetComponent<Collider> ();
            _renderer = GetComponentInChildren<Renderer> ();
            Agent = GetComponent<NavMeshAgent> ();
            // With speeds from 1 to 4 the priority runs from 10 to 40, for example speed 2.5 gives
            // 25; Unity treats lower values as more important, so slower pedestrians get right of
            // way.
            Agent.speed = Random.Range (minMoveSpeed, maxMoveSpeed);
            Agent.avoidancePriority = (int)(Agent.speed * 10);
            Agent.enabled = false;
            vehicleLayer = LayerMask.NameToLayer ("Vehicle");
        }

        public void Init (TrafficPointData data) {
            // The transform is placed before GetNextPoint runs, because that call may switch to
            // the next group and pick a new pointOffset, which is only added afterwards.
            PedestrianPosition = data.cachedGlobalPosition;
            PedestrianTransform.position = data.cachedGlobalPosition;
            PedestrianTransform.eulerAngles = data.cachedGlobalRotation;
            CurrentPoint = data;
            CurrentGroup = PedestrianManager.Instance.TrafficGroups [data.groupId];
            GetNextPoint ();
            PedestrianTransform.position += pointOffset;
            CurrentGroup.ObjectsOnGroup++;
            Crashed = false;
            Initialized = true;
            gameObject.SetActive (true);
            Agent.enabled = true;
        }

        /// <summary>
        /// Counterpart of OnStartTimeRewind: restores this pedestrian's count on its group and, if
        /// it was initialized, restarts the agent toward its stored target.
        /// </summary>
        public void InitAfterTimeRewind () {
            PedestrianPosition = PedestrianTransform.position;
            if (CurrentGroup != null) {
                CurrentGroup.ObjectsOnGroup++;
            }
            if (Initialized) {
                Agent.enabled = true;
                // NextPoint is null while waiting at a refused crossing; LateUpdate retries it.
                if (NextPoint != null) {
                    Agent.SetDestination (NextPoint.cachedGlobalPosition + pointOffset);
                }
            }
        }

        public void OnStartTimeRewind () {
            Agent.enabled = false;
            if (CurrentGroup != null) {
                CurrentGroup.ObjectsOnGroup--;
            }
        }

        public void DisablePedestrian () {
            Initialized = false;
            Agent.enabled = false;
            // CurrentGroup must be set here, since it is used without a null check.
            CurrentGroup.ObjectsOnGroup--;
        }

        void LateUpdate () {
            Visible = _renderer.isVisible;
            if (Visible) {
                InvisibleStartTime = GameManager.Instance.ElapsedTime;
            }

            // Pedestrians that are not visible are frozen: they neither advance along their route
            // nor update the Animator.
            if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding || GameManager.Instance.GameState == GameState.EndGameAnimation ||
                !Initialized || Crashed || !Visible) {
                return;
            }
            // Within 3 units the target is consumed. If a crossing then refuses passage, NextPoint
            // and then CurrentPoint become null, so each following frame goes straight to the
            // group-transition branch of GetNextPoint and retries the crossing.
            if (Agent.remainingDistance < 3f) {
                CurrentPoint = NextPoint;
                NextPoint = null;
                GetNextPoint ();
                if (NextPoint != null) {
                    Agent.SetDestination (NextPoint.cachedGlobalPosition + pointOffset);
                }
            }
            UpdateVelocity ();
            UpdatePosition ();
        }

        private void UpdateVelocity () {
            Controller.SetFloat ("Speed", Agent.velocity.magnitude);
            // Move switches on above 0.05 units per second, so small drift of the agent is not
            // animated as walking.
            Controller.SetBool ("Move", Agent.velocity.magnitude > 0.05f);
        }

        private void UpdatePosition () {
            PedestrianPosition = PedestrianTransform.position;
        }

        private void GetNextPoint () {
            // The next point inside the group is found by pointId + 1, which relies on each
            // point's id matching its index in the list.
            if (CurrentPoint != null && CurrentGroup.points.Count > CurrentPoint.pointId + 1) {
                NextPoint = CurrentGroup.points [CurrentPoint.pointId + 1];
            } else if (CurrentGroup != null && CurrentGroup.NextGroups.Count > 0) {
                // -1 means no next group has been chosen yet. A chosen index is kept while the
                // crossing refuses passage, so the pedestrian waits for the same crossing instead
                // of choosing again each frame.
                if (NextGroup == -1) {
                    NextGroup = Random.Range (0, CurrentGroup.NextGroups.Count);
                }
                TrafficLineGroup newGroup = CurrentGroup.NextGroups [NextGroup].group;

                // Passage is allowed with no crossing, with an always-green crossing, with a Hiden
                // or Simple connection type, when stepping between pavement and connector, or from
                // connector to connector only while the light for the group's incoming side is
                // green; otherwise NextPoint stays null and the pedestrian waits.
                if (CurrentGroup.crossing == null || (CurrentGroup.crossing.AllwaysGreen || CurrentGroup.crossing.pavementConnectionType == PavementConnectionType.Hiden ||
                    CurrentGroup.crossing.pavementConnectionType == PavementConnectionType.Simple ||
                    (CurrentGroup.pointType == PointType.Pavement && newGroup.pointType == PointType.PavementConnector) ||
                    (CurrentGroup.pointType == PointType.PavementConnector && newGroup.pointType == PointType.Pavement) ||
                    (CurrentGroup.pointType == PointType.PavementConnector && newGroup.pointType == PointType.PavementConnector &&
                    (CurrentGroup.crossing.AllwaysGreen || CurrentGroup.crossing.lightsStates [(int)CurrentGroup.incomingSide] == (int)TrafficLightsState.Green)))) {
                    NextGroup = -1;
                    CurrentGroup.ObjectsOnGroup--;
                    CurrentGroup = newGroup;
                    CurrentGroup.ObjectsOnGroup++;
                    NextPoint = CurrentGroup.points [0];
                    pointOffset.x = Random.Range (-0.75f, 0.75f);
                    pointOffset.z = Random.Range (-0.75f, 0.75f);
                }
            } else if (Visible) {
                // With no following point and no following group, the pedestrian is handed to the
                // manager's DisablePedestrian, but only while it is visible.
                PedestrianManager.Instance.DisablePedestrian (this, true);
            }
        }

        private void OnTriggerEnter (Collider other) {
            // The fear reaction needs a vehicle-layer collider, a player vehicle faster than 3.5
            // and an agent not already stopped, so it happens once until ResumeAgent clears the
            // stop.
            if (other.gameObject.layer == vehicleLayer && GameManager.Instance.Vehicle.Velocity > 3.5f && !Agent.isStopped) {
                Transform o = GameManager.Instance.Vehicle.transform;
                // A local z of zero or more in the vehicle's space means the pedestrian is level
                // with or ahead of the player vehicle, which is read from GameManager rather than
                // from the collider.
                if (o.InverseTransformPoint (PedestrianPosition).z >= 0) {
                    // Direction to the vehicle in the pedestrian's own space; its x is negated and
                    // its z used as is for the Animator's danger blend.
                    Vector3 dangerDir = (PedestrianTransform.InverseTransformPoint (o.position)).normalized;
                    Agent.isStopped = true;
                    Controller.SetFloat ("DangerRelativeX", -dangerDir.x);
                    Controller.SetFloat ("DangerRelativeY", dangerDir.z);
                    Controller.SetTrigger ("Fear");
                }
            }
        }

        /// <summary>
        /// Clears the stop set by the fear reaction and sends the agent to its stored target again,
        /// only while the agent is enabled.
        /// </summary>
        public void ResumeAgent () {
            if (Agent.enabled) {
                Agent.isStopped = false;
                if (NextPoint != null) {
                    Agent.SetDestination (NextPoint.cachedGlobalPosition + pointOffset);
                }
            }
        }

        private void OnCollisionEnter (Collision collision) {
            // Any collision counts, whatever the layer; LateUpdate then stops moving the
            // pedestrian until Init sets Crashed back to false.
            Crashed = true;
        }
    }
}
