/*
 * Records a bike's physical pose and gear state so they can be rewound and replayed. Continuous
 * values go through the inherited frame buffer: SetRecordValue fills UnityBikeStateRecord
 * snapshots, and SetObjectState blends two of them back onto the axles, chassis, fenders, steering
 * bar and wheel models. Gear, target gear and automatic mode are kept as timestamped changes in
 * ValueChangeTracker fields. RecordFrameContinuous logs them by comparing against cached last
 * values, and SetVehicleParamsState restores them. Setup happens in Start rather than Awake, and
 * InitObject reads axles.allWheels, so Start must find the components first.
 */
using UnityEngine;

public class UnityBikeStateRecorder : IntervalFrameRecorder<UnityBikeStateRecord> 
{
    // recorded state object
    UnityBikeState unityBikeState;

    // variables used for recording
    Bike bike;
    /// <summary>
    /// Stays null when recording was disabled at Start; RecordFrame and StopRewind test it to skip
    /// work.
    /// </summary>
    BikeAxles axles;
    BikeDrivetrain drivetrain;
    TouchScreenBikeController controller;
    BikeSoundController soundController;

    // last recorded values
    int lastGearValue;
    /// <summary>
    /// Last values written to the gear trackers, compared each frame so only changes are logged.
    /// StopRewind re-reads them from the components.
    /// </summary>
    int lastControllerTargerGearValue;
    bool lastTargerGearAutomaticValue;

    public UnityBikeStateRecorder() { }

    public override IObjectState ObjectState
    {
        get { return unityBikeState; }
    }
    public override UnityBikeStateRecord[] Records
    {
        get { return unityBikeState.records; }
    }

    protected override void Awake()
    {
        // disable because of Start
    }

    protected void Start()
    {
        // Awake code here, instead we can safely initialize RecordingEnabled inside GameStateRecorder Awake method
        if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
        {
            // If recording is off, every reference stays null and base.Awake is skipped.
            drivetrain = GetComponent<BikeDrivetrain>();
            controller = GetComponent<TouchScreenBikeController>();
            axles = GetComponent<BikeAxles>();
            bike = GetComponent<Bike>();
            soundController = GetComponent<BikeSoundController>();

            base.Awake();
        }
    }

    public override void InitObject(float bufferLengthSeconds)
    {
        base.InitObject(bufferLengthSeconds);

        // The record count is rounded up, e.g. 5 s at a 0.1 s interval gives 50 records, each with
        // arrays for every wheel.
        unityBikeState = new UnityBikeState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval), axles.allWheels.Length);

        if (drivetrain != null)
        {
            // Each tracker starts with the value passed to its constructor. The gear and target
            // trackers exist only when their component does.
            unityBikeState.gearChanges = new ValueChangeTracker<int>(drivetrain.gear);
            lastGearValue = drivetrain.gear;
        }
        if (controller != null)
        {
            lastControllerTargerGearValue = controller.inputTargetGear;
            unityBikeState.targetControllerGearChanges = new ValueChangeTracker<int>(controller.targetForwardValue);
            lastTargerGearAutomaticValue = controller.inputTargetGear == controller.targetAutomaticValue;
            unityBikeState.targetGearAutomaticChanges = new ValueChangeTracker<bool>(lastTargerGearAutomaticValue);
        }

        // Scratch arrays reused by SetObjectState so replay does not allocate per frame; their
        // length sets how many wheels are restored.
        wheelRotations = new Quaternion[axles.allWheels.Length];
        wheelPositions = new Vector3[axles.allWheels.Length];
        wheelRotationsNext = new Quaternion[axles.allWheels.Length];
    }

    public override void RecordFrame(float time)
    {
        if (axles != null)
        {
            // Pose records are taken first, then gear changes, for the same time.
            base.RecordFrame(time);
            RecordFrameContinuous(time);
        }
    }
    public override void SetFrame(float time)
    {
        base.SetFrame(time);
        SetVehicleParamsState(time);
    }
    public override void StopRewind(float time)
    {
        // Audio and skidmarks produced while scrubbing are cleared before recording resumes.
        if (soundController != null)
        {
            soundController.ClearAudio();
        }

        if (axles != null)
        {
            for (int i = 0; i < axles.allWheels.Length; i++)
            {
                if (axles.allWheels[i] != null)
                {
                    axles.allWheels[i].ResetSkidmarks();
                }
            }
        }
        base.StopRewind(time);
        // Gear trackers are cut back to the stop time. The cached last values are then re-read
        // from the components, which SetVehicleParamsState left at the rewound state, so the next
        // frame logs only new changes.
        if (drivetrain != null)
        {
            unityBikeState.gearChanges.RemoveToTime(time);
            lastGearValue = drivetrain.gear;
        }
        if (controller != null)
        {
            lastControllerTargerGearValue = controller.inputTargetGear;
            unityBikeState.targetControllerGearChanges.RemoveToTime(time);
            lastTargerGearAutomaticValue = controller.inputTargetGear == controller.targetAutomaticValue;
            unityBikeState.targetGearAutomaticChanges.RemoveToTime(time);
        }
    }


    /// <summary>
    /// Scratch values filled from the current record and, when there is one, the next record. They
    /// are kept as fields so each call reuses them.
    /// </summary>
    Quaternion bodyRotation;
    Quaternion[] wheelRotations;
    Vector3 bodyPosition;
    Vector3[] wheelPositions;
    Quaternion bodyRotationNext;
    Vector3 bodyPositionNext;
    Quaternion[] wheelRotationsNext;

    Quaternion chassisRotation, chassisRotationNext;

    Vector3 frontFenderPosition;
    Quaternion frontFenderRotation;
    Vector3 frontFenderPositionNext;
    Quaternion frontFenderRotationNext;

    Vector3 rearFenderPosition;
    Quaternion rearFenderRotation;
    Vector3 rearFenderPositionNext;
    Quaternion rearFenderRotationNext;

    Quaternion steeringBarRotation;
    Quaternion steeringBarRotationNext;

    float steer;
    float lean;

    /// <summary>
    /// Copies the current record into the scratch fields, then blends toward the next record by
    /// interpolationProgress when one exists.
    /// </summary>
    protected override void SetObjectState(UnityBikeStateRecord record, UnityBikeStateRecord recordNext, float interpolationProgress)
    {
        bodyRotation.x = record.bodyRotationX;
        bodyRotation.y = record.bodyRotationY;
        bodyRotation.z = record.bodyRotationZ;
        bodyRotation.w = record.bodyRotationW;
        bodyPosition.x = record.bodyPositionX;
        bodyPosition.y = record.bodyPositionY;
        bodyPosition.z = record.bodyPositionZ;

        chassisRotation.x = record.chassisRotationX;
        chassisRotation.y = record.chassisRotationY;
        chassisRotation.z = record.chassisRotationZ;
        chassisRotation.w = record.chassisRotationW;

        frontFenderPosition.x = record.frontFenderPositionX;
        frontFenderPosition.y = record.frontFenderPositionY;
        frontFenderPosition.z = record.frontFenderPositionZ;
        frontFenderRotation.x = record.frontFenderRotationX;
        frontFenderRotation.y = record.frontFenderRotationY;
        frontFenderRotation.z = record.frontFenderRotationZ;
        frontFenderRotation.w = record.frontFenderRotationW;
        rearFenderPosition.x = record.rearFenderPositionX;
        rearFenderPosition.y = record.rearFenderPositionY;
        rearFenderPosition.z = record.rearFenderPositionZ;
        rearFenderRotation.x = record.rearFenderRotationX;
        rearFenderRotation.y = record.rearFenderRotationY;
        rearFenderRotation.z = record.rearFenderRotationZ;
        rearFenderRotation.w = record.rearFenderRotationW;

        steeringBarRotation.x = record.steeringBarRotationX;
        steeringBarRotation.y = record.steeringBarRotationY;
        steeringBarRotation.z = record.steeringBarRotationZ;
        steeringBarRotation.w = record.steeringBarRotationW;

        steer = record.steer;
        lean = record.lean;

        // Only the y of each wheel position comes from records; x and z keep the values they had
        // when the array was allocated.
        for (int i = 0; i < wheelRotations.Length; i++)
        {
            wheelRotations[i].x = record.wheelsRotationsX[i];
            wheelRotations[i].y = record.wheelsRotationsY[i];
            wheelRotations[i].z = record.wheelsRotationsZ[i];
            wheelRotations[i].w = record.wheelsRotationsW[i];

            wheelPositions[i].y = record.wheelsPositionsY[i];
        }

        if (recordNext != null)
        {
            bodyRotationNext.x = recordNext.bodyRotationX;
            bodyRotationNext.y = recordNext.bodyRotationY;
            bodyRotationNext.z = recordNext.bodyRotationZ;
            bodyRotationNext.w = recordNext.bodyRotationW;
            bodyPositionNext.x = recordNext.bodyPositionX;
            bodyPositionNext.y = recordNext.bodyPositionY;
            bodyPositionNext.z = recordNext.bodyPositionZ;

            chassisRotationNext.x = recordNext.chassisRotationX;
            chassisRotationNext.y = recordNext.chassisRotationY;
            chassisRotationNext.z = recordNext.chassisRotationZ;
            chassisRotationNext.w = recordNext.chassisRotationW;

            frontFenderPositionNext.x = recordNext.frontFenderPositionX;
            frontFenderPositionNext.y = recordNext.frontFenderPositionY;
            frontFenderPositionNext.z = recordNext.frontFenderPositionZ;
            frontFenderRotationNext.x = recordNext.frontFenderRotationX;
            frontFenderRotationNext.y = recordNext.frontFenderRotationY;
            frontFenderRotationNext.z = recordNext.frontFenderRotationZ;
            frontFenderRotationNext.w = recordNext.frontFenderRotationW;
            rearFenderPositionNext.x = recordNext.rearFenderPositionX;
            rearFenderPositionNext.y = recordNext.rearFenderPositionY;
            rearFenderPositionNext.z = recordNext.rearFenderPositionZ;
            rearFenderRotationNext.x = recordNext.rearFenderRotationX;
            rearFenderRotationNext.y = recordNext.rearFenderRotationY;
            rearFenderRotationNext.z = recordNext.rearFenderRotationZ;
            rearFenderRotationNext.w = recordNext.rearFenderRotationW;

            steeringBarRotationNext.x = recordNext.steeringBarRotationX;
            steeringBarRotationNext.y = recordNext.steeringBarRotationY;
            steeringBarRotationNext.z = recordNext.steeringBarRotationZ;
            steeringBarRotationNext.w = recordNext.steeringBarRotationW;


            for (int i = 0; i < wheelRotations.Length; i++)
            {
                // Wheel height is blended here, e.g. progress 0.5 between 0.2 and 0.4 gives 0.3.
                wheelPositions[i].y = Mathf.Lerp(wheelPositions[i].y, recordNext.wheelsPositionsY[i], interpolationProgress);
                wheelRotationsNext[i].x = recordNext.wheelsRotationsX[i];
                wheelRotationsNext[i].y = recordNext.wheelsRotationsY[i];
                wheelRotationsNext[i].z = recordNext.wheelsRotationsZ[i];
                wheelRotationsNext[i].w = recordNext.wheelsRotationsW[i];
            }


            bodyPosition = Vector3.Lerp(bodyPosition, bodyPositionNext, interpolationProgress);
            bodyRotation = Quaternion.Lerp(bodyRotation, bodyRotationNext, interpolationProgress);

            chassisRotation = Quaternion.Lerp(chassisRotation, chassisRotationNext, interpolationProgress);

            frontFenderPosition = Vector3.Lerp(frontFenderPosition, frontFenderPositionNext, interpolationProgress);
            frontFenderRotation = Quaternion.Lerp(frontFenderRotation, frontFenderRotationNext, interpolationProgress);
            rearFenderPosition = Vector3.Lerp(rearFenderPosition, rearFenderPositionNext, interpolationProgress);
            rearFenderRotation = Quaternion.Lerp(rearFenderRotation, rearFenderRotationNext, interpolationProgress);

            steeringBarRotation = Quaternion.Lerp(steeringBarRotation, steeringBarRotationNext, interpolationProgress);


            steer = Mathf.Lerp(steer, recordNext.steer, interpolationProgress);
            lean = Mathf.Lerp(lean, recordNext.lean, interpolationProgress);
        }

        axles.transform.position = bodyPosition;
        axles.transform.rotation = bodyRotation;
        axles.GetComponent<BikeDynamics>().chassis.transform.localRotation = chassisRotation;
        if (axles.frontAxle.wheel.fenderModel != null)
        {
            axles.frontAxle.wheel.fenderModel.transform.localPosition = frontFenderPosition;
            axles.frontAxle.wheel.fenderModel.transform.localRotation = frontFenderRotation;
        }
        if (axles.rearAxle.wheel.fenderModel != null)
        {
            axles.rearAxle.wheel.fenderModel.transform.localPosition = rearFenderPosition;
            axles.rearAxle.wheel.fenderModel.transform.localRotation = rearFenderRotation;
        }
        if (axles.frontAxle.wheel.steeringBar != null)
            axles.frontAxle.wheel.steeringBar.transform.localRotation = steeringBarRotation;


        // Velocities, wheel angular velocity and wheel rotation are set from the current record
        // without blending.
        axles.GetComponent<Rigidbody>().velocity = new Vector3(record.velocityX, record.velocityY, record.velocityZ);
        axles.GetComponent<Rigidbody>().angularVelocity = new Vector3(record.angularVelocityX, record.angularVelocityY, record.angularVelocityZ);

        for (int i = 0; i < axles.allWheels.Length; i++)
        {
            axles.allWheels[i].model.transform.localPosition = wheelPositions[i];
            axles.allWheels[i].model.transform.localRotation = wheelRotations[i];

            axles.allWheels[i].angularVelocity = record.wheelAngularVelocity[i];
            axles.allWheels[i].rotation = record.wheelsRotations[i];
        }

        // Steering and lean are restored only when there is a controller, matching how the record
        // stores them.
        if (controller != null)
        {
            controller.steering = steer;
            axles.GetComponent<BikeDynamics>().horizontalLean = lean;
        }
    }
    private void SetVehicleParamsState(float time)
    {
        if (drivetrain != null)
        {
            drivetrain.changingGear = false;
            drivetrain.gear = unityBikeState.gearChanges.GetValue(time);
        }
        if (controller != null)
        {
            controller.inputTargetGear = unityBikeState.targetControllerGearChanges.GetValue(time);

            // The on-screen gear stick of the current steering setup moves one step per call
            // toward the recorded direction. It steps down when the target is reverse and the
            // stick is not, and up when the target is forward and the stick shows reverse.
            GearStick gearStick = SteeringOptionsManager.Instance.CurrentSteeringSetupObject.GetComponentInChildren<GearStick>();

            if (controller.inputTargetGear == controller.targetReverseValue && gearStick.State != controller.targetReverseValue)
            {
                gearStick.DecreaseState();
            }
            else if (controller.inputTargetGear == controller.targetForwardValue && gearStick.State == controller.targetReverseValue)
            {
                gearStick.IncreaseState();
            }
            // The automatic flag is applied last and overrides the target just restored. E.g. with
            // a forward target logged at 3 s and automatic switched on at 5 s, setting 6 s gives
            // the automatic target.
            if (unityBikeState.targetGearAutomaticChanges.GetValue(time))
            {
                controller.inputTargetGear = controller.targetAutomaticValue;
            }
        }
        if (drivetrain != null && controller != null)
        {
            // Reverse is derived rather than recorded: it is true only when the gear is at or
            // below firstReverse and the drivetrain is automatic with autoReverse on.
            if (drivetrain.gear <= drivetrain.firstReverse && drivetrain.automatic && drivetrain.autoReverse)
            {
                controller.reverse = true;
            }
            else
            {
                controller.reverse = false;
            }
        }
    }
    protected override void SetRecordValue(float time, ref UnityBikeStateRecord record)
    {
        record.SetRecordValue(time, axles, drivetrain, controller);
    }
    private void RecordFrameContinuous(float time)
    {
        // Shifts into neutral are never logged, so playback keeps the last non-neutral gear. E.g.
        // 2, neutral, 3 logs only the change to 3, and lastGearValue stays 2 while in neutral.
        if (drivetrain != null && lastGearValue != drivetrain.gear && drivetrain.gear != drivetrain.neutral)
        {
            unityBikeState.gearChanges.AddChange(time, drivetrain.gear);
            lastGearValue = drivetrain.gear;
        }
        if (controller != null)
        {
            if (lastControllerTargerGearValue != controller.inputTargetGear)
            {
                // The automatic target is kept out of this tracker and recorded as a bool instead,
                // so switching to automatic leaves the last manual target in place.
                if (controller.inputTargetGear != controller.targetAutomaticValue)
                {
                    unityBikeState.targetControllerGearChanges.AddChange(time, controller.inputTargetGear);
                }
                lastControllerTargerGearValue = controller.inputTargetGear;
            }
            // Logs a flip of the automatic flag by storing the new state and toggling the cache to
            // match.
            if (lastTargerGearAutomaticValue != (controller.inputTargetGear == controller.targetAutomaticValue))
            {
                unityBikeState.targetGearAutomaticChanges.AddChange(time, !lastTargerGearAutomaticValue);
                lastTargerGearAutomaticValue = !lastTargerGearAutomaticValue;
            }
        }
    }
}
