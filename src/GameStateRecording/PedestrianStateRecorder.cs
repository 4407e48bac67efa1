/*
 * Records a traffic pedestrian's movement and walking state so it can be rewound and replayed.
 * Position and rotation go through the inherited frame buffer: SetRecordValue fills each record
 * and SetObjectState reads it back. Discrete state (initialized, crashed, animator state, route
 * groups and points) is stored as timestamped changes in the ValueChangeTracker fields of
 * PedestrianState. Private copies of the last logged values let RecordFrameContinuous log only
 * changes, and SetFrame and StopRewind write tracker values back into PedestrianBehaviour.
 * InitObject must run before InitVariables, because InitObject creates the trackers that
 * InitVariables seeds at time zero.
 */
using UnityEngine;
using ParkingGame.Traffic_v2;

namespace GameStateRecording
{
    public class PedestrianStateRecorder : IntervalFrameRecorder<PedestrianStateRecord>
    {
        /// <summary>
        /// Holds the record buffer and every change tracker; it is null until InitObject runs.
        /// </summary>
        private PedestrianState _pedestrianState;

        /// <summary>
        /// Last values written to the trackers; each frame they are compared with the behaviour so
        /// that only changes are logged.
        /// </summary>
        private bool _crashed;
        private bool _initialized;
        private int _nextGroup;
        private int _animatorState;
        private TrafficLineGroup _currentGroup;
        private TrafficPointData _currentPoint;
        private TrafficPointData _nextPoint;

        private PedestrianBehaviour _pedestrianBehaviour;
        private GameObject _object;

        public override IObjectState ObjectState => _pedestrianState;
        public override PedestrianStateRecord[] Records => _pedestrianState.records;

        protected override void Awake()
        {
            // The behaviour lives on the first child, and that child is the object switched on and
            // off when playback changes the initialized flag.
            _object = transform.GetChild(0).gameObject;
            _pedestrianBehaviour = _object.GetComponent<PedestrianBehaviour>();
        }

        private void OnEnable()
        {
            // Registers only while recording is enabled. Disabling always deregisters and clears
            // the data, so a re-enabled pedestrian starts with an empty history.
            if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
            {
                GameStateRecorder.Instance.RegisterRecorder(this);
            }
        }

        private void OnDisable()
        {
            if (GameStateRecorder.Instance != null)
            {
                GameStateRecorder.Instance.DeregisterRecorder(this);
            }
            RestartClear();
        }

        public override void InitObject(float bufferLengthSeconds)
        {
            // The buffer and trackers are rebuilt only on first use or when the length changes, so
            // a repeat call with the same length keeps recorded data. The record count is rounded
            // up, e.g. 10 s at a 0.3 s interval gives ceil(33.3) = 34.
            if (_pedestrianState == null || BufferLengthSeconds != bufferLengthSeconds)
            {
                base.InitObject(bufferLengthSeconds);

                _pedestrianState = new PedestrianState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval));
                CreateValueTrackers();
            }
        }

        public override void RecordFrame(float time)
        {
            //Если поведение есть, то 
            if (_pedestrianBehaviour != null)
            {
                //записываем состояние записи
                if (_initialized)
                {
                    // _initialized still holds the previous frame's value here, because
                    // RecordFrameContinuous updates it afterwards. The first pose record after a
                    // pedestrian appears is therefore taken on the next call.
                    base.RecordFrame(time);
                }

                //записываем непрерывные параметры
                RecordFrameContinuous(time);
            }
        }

        public override void SetFrame(float time)
        {
            base.SetFrame(time);

            SetPedestrianParamsState(time);
        }

        public override void StartRewind(float time)
        {
            base.StartRewind(time);
            // Logs the current discrete state so the trackers hold the latest values before
            // playback starts reading them.
            RecordFrameContinuous(time);

            if (_pedestrianBehaviour != null)
            {
                _pedestrianBehaviour.OnStartTimeRewind();
            }
        }

        public void RestartClear()
        {
            Reset();
            if (_pedestrianState != null)
            {
                _pedestrianState.Clear();
            }
        }

        public override void StopRewind(float time)
        {
            _pedestrianState.initialized.RemoveToTime(time);

            // Reports the initialized flag that SetPedestrianParamsState last set during playback.
            PedestrianManager.Instance.UpdatePedestrianStatus(_pedestrianBehaviour, _initialized);

            // Each tracker is cut back with RemoveToTime at the stop time before any value is read
            // back from it.
            _pedestrianState.crashed.RemoveToTime(time);
            _pedestrianState.initialized.RemoveToTime(time);
            _pedestrianState.invisibleStartTime.RemoveToTime(time);
            _pedestrianState.animationTime.RemoveToTime(time);
            _pedestrianState.nextGroup.RemoveToTime(time);
            _pedestrianState.animatorState.RemoveToTime(time);
            _pedestrianState.currentGroup.RemoveToTime(time);
            _pedestrianState.currentPoint.RemoveToTime(time);
            _pedestrianState.nextPoint.RemoveToTime(time);

            // An uninitialized pedestrian keeps its behaviour fields as they are and is not
            // reinitialized.
            if (!_initialized)
            {
                return;
            }

            // Route and crash state are restored on both the behaviour and the cached fields. The
            // next RecordFrameContinuous then compares against the restored values and does not
            // log them again as changes.
            _pedestrianBehaviour.Crashed = _crashed = _pedestrianState.crashed.GetValue(time);
            _pedestrianBehaviour.CurrentGroup = _currentGroup = _pedestrianState.currentGroup.GetValue(time);
            _pedestrianBehaviour.CurrentPoint = _currentPoint = _pedestrianState.currentPoint.GetValue(time);
            _pedestrianBehaviour.NextGroup = _nextGroup = _pedestrianState.nextGroup.GetValue(time);
            _pedestrianBehaviour.NextPoint = _nextPoint = _pedestrianState.nextPoint.GetValue(time);

            // Called only after all five fields above have been assigned.
            _pedestrianBehaviour.InitAfterTimeRewind();
        }

        private void CreateValueTrackers()
        {
            // One tracker per discrete field; animatorState stores the Animator full path hash and
            // animationTime stores its normalized time.
            _pedestrianState.crashed = new ValueChangeTracker<bool>();
            _pedestrianState.initialized = new ValueChangeTracker<bool>();
            _pedestrianState.invisibleStartTime = new ValueChangeTracker<float>();

            _pedestrianState.animationTime = new ValueChangeTracker<float>();
            _pedestrianState.nextGroup = new ValueChangeTracker<int>();
            _pedestrianState.animatorState = new ValueChangeTracker<int>();
            _pedestrianState.currentGroup = new ValueChangeTracker<TrafficLineGroup>();
            _pedestrianState.currentPoint = new ValueChangeTracker<TrafficPointData>();
            _pedestrianState.nextPoint = new ValueChangeTracker<TrafficPointData>();
        }

        /// <summary>
        /// Call after InitObject, since the trackers must already exist. Copies the behaviour's
        /// current state into the cached fields and adds an entry at time 0 to every tracker, so
        /// each tracker starts with a value.
        /// </summary>
        public void InitVariables()
        {
            if(_pedestrianBehaviour != null)
            {
                _crashed = _pedestrianBehaviour.Crashed;
                _initialized = _pedestrianBehaviour.Initialized;
                _nextGroup = _pedestrianBehaviour.NextGroup;
                // Layer 0 is the only Animator layer read here and replayed in
                // SetPedestrianParamsState.
                _animatorState = _pedestrianBehaviour.Controller.GetCurrentAnimatorStateInfo(0).fullPathHash;
                _currentGroup = _pedestrianBehaviour.CurrentGroup;
                _currentPoint = _pedestrianBehaviour.CurrentPoint;
                _nextPoint = _pedestrianBehaviour.NextPoint;

                _pedestrianState.crashed.AddChange(0f, _crashed);
                _pedestrianState.initialized.AddChange(0f, _initialized);
                _pedestrianState.invisibleStartTime.AddChange(0f, _pedestrianBehaviour.InvisibleStartTime);

                _pedestrianState.animationTime.AddChange(0f, _pedestrianBehaviour.Controller.GetCurrentAnimatorStateInfo(0).normalizedTime);
                _pedestrianState.nextGroup.AddChange(0f, _nextGroup);
                _pedestrianState.animatorState.AddChange(0f, _animatorState);
                _pedestrianState.currentGroup.AddChange(0f, _currentGroup);
                _pedestrianState.currentPoint.AddChange(0f, _currentPoint);
                _pedestrianState.nextPoint.AddChange(0f, _nextPoint);
            }
        }

        protected override void SetObjectState(PedestrianStateRecord record, PedestrianStateRecord recordNext, float interpolationProgress)
        {
            // The pose is left untouched while the behaviour reports that it is not initialized.
            if(!_pedestrianBehaviour.Initialized)
            {
                return;
            }

            // Records store components as separate floats, which are rebuilt into Unity types
            // here.
            Quaternion bodyRotation = new Quaternion(record.rotationX, record.rotationY, record.rotationZ, record.rotationW);
            Vector3 bodyPosition = new Vector3(record.positionX, record.positionY, record.positionZ);

            // Without a next record the earlier pose is used as is. Otherwise the two are blended,
            // e.g. progress 0.25 between x = 0 and x = 4 gives x = 1. Quaternion.Lerp normalizes
            // its result.
            if (recordNext != null)
            {
                Quaternion bodyRotation2 = new Quaternion(recordNext.rotationX, recordNext.rotationY, recordNext.rotationZ, recordNext.rotationW);
                Vector3 bodyPosition2 = new Vector3(recordNext.positionX, recordNext.positionY, recordNext.positionZ);

                bodyPosition = Vector3.Lerp(bodyPosition, bodyPosition2, interpolationProgress);
                bodyRotation = Quaternion.Lerp(bodyRotation, bodyRotation2, interpolationProgress);
            }
     
            _pedestrianBehaviour.PedestrianTransform.position = bodyPosition;
            _pedestrianBehaviour.PedestrianTransform.rotation = bodyRotation;
        }

        private void SetPedestrianParamsState(float time)
        {
            // The behaviour's flag is overwritten first. The child is toggled only when the flag
            // differs from the cached value, so SetActive is not called every frame.
            _pedestrianBehaviour.Initialized = _pedestrianState.initialized.GetValue(time);

            if(_pedestrianBehaviour.Initialized != _initialized)
            {
                _initialized = _pedestrianBehaviour.Initialized;
                _object.SetActive(_initialized);
            }

            if(_initialized)
            {
                // Calling Play with the stored state hash and normalized time on layer 0
                // reproduces the animation frame at that time.
                _animatorState = _pedestrianState.animatorState.GetValue(time);
                _pedestrianBehaviour.Controller.Play(_animatorState, 0, _pedestrianState.animationTime.GetValue(time));
            }
        }

        protected override void SetRecordValue(float time, ref PedestrianStateRecord record)
        {
            // Position comes from PedestrianPosition, while rotation comes from the transform.
            record.SetRecordValue(time, _pedestrianBehaviour.PedestrianPosition, _pedestrianBehaviour.PedestrianTransform.rotation);
        }

        private void RecordFrameContinuous(float time)
        {
            // The initialized flag is checked first, so a pedestrian going inactive is still
            // logged before the early return skips the rest.
            if (_initialized != _pedestrianBehaviour.Initialized)
            {
                _initialized = _pedestrianBehaviour.Initialized;
                _pedestrianState.initialized.AddChange(time, _initialized);
            }

            if (!_initialized)
            {
                return;
            }

            if (_crashed != _pedestrianBehaviour.Crashed)
            {
                _crashed = _pedestrianBehaviour.Crashed;
                _pedestrianState.crashed.AddChange(time, _crashed);
            }

            // invisibleStartTime and animationTime are added on every call. The other fields are
            // added only when they differ from their cached copy.
            _pedestrianState.invisibleStartTime.AddChange(time, _pedestrianBehaviour.InvisibleStartTime);

            AnimatorStateInfo data = _pedestrianBehaviour.Controller.GetCurrentAnimatorStateInfo(0);
      
            if (_animatorState != data.fullPathHash)
            {
                _animatorState = data.fullPathHash;
                _pedestrianState.animatorState.AddChange(time, _animatorState);
            }
            _pedestrianState.animationTime.AddChange(time, data.normalizedTime);

            if (_currentGroup != _pedestrianBehaviour.CurrentGroup)
            {
                _currentGroup = _pedestrianBehaviour.CurrentGroup;
                _pedestrianState.currentGroup.AddChange(time, _currentGroup);
            }

            if(_nextGroup != _pedestrianBehaviour.NextGroup)
            {
                _nextGroup = _pedestrianBehaviour.NextGroup;
                _pedestrianState.nextGroup.AddChange(time, _nextGroup);
            }

            // NextPoint is logged only together with a CurrentPoint change; a NextPoint change on
            // its own is not recorded.
            if (_currentPoint != _pedestrianBehaviour.CurrentPoint)
            {
                _currentPoint = _pedestrianBehaviour.CurrentPoint;
                _pedestrianState.currentPoint.AddChange(time, _currentPoint);

                _nextPoint = _pedestrianBehaviour.NextPoint;
                _pedestrianState.nextPoint.AddChange(time, _nextPoint);
            }
        }
    }
}
