/*
 * Records and replays a car's physical and drivetrain state for rewind. Start fetches the car
 * components only when GameStateRecorder reports recording enabled, and then runs the base Awake;
 * InitObject sizes the record buffer and the gear trackers. Each RecordFrame hands the time to the
 * base recorder, where SetRecordValue fills a record from the car, and logs gear changes as timed
 * events. SetFrame restores interpolated body and wheel poses through SetObjectState and then
 * reapplies gears. StopRewind clears effects, trims the trackers and resyncs the last-seen values.
 */
using UnityEngine;

public class UnityCarStateRecorder : IntervalFrameRecorder<UnityCarStateRecord>
{
    // recorded state object
    UnityCarState unityCarState;

    // variables used for recording
    Car car;
    Axles axles;
    Drivetrain drivetrain;
    TouchScreenCarController controller;
    SoundController soundController;
    VehicleEffectsManager vehicleEffects;

    // last recorded values
    int lastGearValue;
    int lastControllerTargerGearValue;
    bool lastTargerGearAutomaticValue;

    public UnityCarStateRecorder() { }

    public override IObjectState ObjectState
    {
        get { return unityCarState; }
    }
    public override UnityCarStateRecord[] Records
    {
        get { return unityCarState.records; }
    }

    /// <summary>
    /// Left empty so setup waits for Start, where GameStateRecorder.Instance can be checked;
    /// base.Awake is called from there instead.
    /// </summary>
    protected override void Awake()
    {
        // disable because of Start
    }

    /// <summary>
    /// Without recording enabled nothing is fetched, so axles stays null and RecordFrame writes
    /// nothing.
    /// </summary>
    protected void Start()
    {
        // Awake code here, instead we can safely initialize RecordingEnabled inside GameStateRecorder Awake method
        if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
        {
            drivetrain = GetComponent<Drivetrain>();
            controller = GetComponent<TouchScreenCarController>();
            axles = GetComponent<Axles>();
            car = GetComponent<Car>();
            soundController = GetComponent<SoundController>();
            vehicleEffects = GetComponentInChildren<VehicleEffectsManager>();

            base.Awake();
        }
    }

    public override void InitObject(float bufferLengthSeconds)
    {
        base.InitObject(bufferLengthSeconds);

        // The count reads BufferLengthSeconds after the base call and rounds up at one record per
        // recordInterval: 10 seconds at 0.3 gives CeilToInt(33.33) = 34 records.
        unityCarState = new UnityCarState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval), axles.allWheels.Length);

        // Each tracker gets an initial value and the last-seen fields are primed from the live
        // components, so RecordFrameContinuous logs only later changes. Without a drivetrain or
        // controller, its trackers stay null.
        if (drivetrain != null)
        {
            unityCarState.gearChanges = new ValueChangeTracker<int>(drivetrain.gear);
            lastGearValue = drivetrain.gear;
        }
        if (controller != null)
        {
            lastControllerTargerGearValue = controller.inputTargetGear;
            unityCarState.targetControllerGearChanges = new ValueChangeTracker<int>(controller.targetForwardValue);
            lastTargerGearAutomaticValue = controller.inputTargetGear == controller.targetAutomaticValue;
            unityCarState.targetGearAutomaticChanges = new ValueChangeTracker<bool>(lastTargerGearAutomaticValue);
        }

        // Scratch arrays with one slot per wheel, reused by every SetObjectState call.
        wheelRotations = new Quaternion[axles.allWheels.Length];
        wheelPositions = new Vector3[axles.allWheels.Length];
        wheelRotationsNext = new Quaternion[axles.allWheels.Length];
    }

    public override void RecordFrame(float time)
    {
        // axles is set only when Start ran with recording enabled; otherwise neither interval
        // records nor gear events are written.
        if (axles != null)
        {
            base.RecordFrame(time);
            RecordFrameContinuous(time);
        }
    }
    public override void SetFrame(float time)
    {
        // The pose comes from the interval records first, then gears and the gear stick are set
        // from the event trackers for the same time.
        base.SetFrame(time);
        SetVehicleParamsState(time);
    }
    public override void StopRewind(float time)
    {
        // Audio, effects and skidmarks left over from the rewind are cleared before the base stops
        // rewinding.
        if (soundController != null)
        {
            soundController.ClearAudio();
        }
        if (vehicleEffects != null)
        {
            vehicleEffects.StopAllEffects();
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
        // Trackers drop entries through RemoveToTime at the resume time, and the last-seen fields
        // are reread from the live components, so the next RecordFrameContinuous compares against
        // the restored gears rather than the values from before the rewind.
        if (drivetrain != null)
        {
            unityCarState.gearChanges.RemoveToTime(time);
            lastGearValue = drivetrain.gear;
        }
        if (controller != null)
        {
            lastControllerTargerGearValue = controller.inputTargetGear;
            unityCarState.targetControllerGearChanges.RemoveToTime(time);
            lastTargerGearAutomaticValue = controller.inputTargetGear == controller.targetAutomaticValue;
            unityCarState.targetGearAutomaticChanges.RemoveToTime(time);
        }
    }


    /// <summary>
    /// Working values for SetObjectState, kept as fields so Quaternion and Vector3 components can
    /// be filled one at a time.
    /// </summary>
    Quaternion bodyRotation;
    Quaternion[] wheelRotations;
    Vector3 bodyPosition;
    Vector3[] wheelPositions;
    Quaternion bodyRotationNext;
    Vector3 bodyPositionNext;
    Quaternion[] wheelRotationsNext;

    float steer;

    /// <summary>
    /// Applies record, blended toward recordNext by interpolationProgress when recordNext exists;
    /// with recordNext null, record is applied as it is. At progress 0.25, a body X of 4 in record
    /// and 8 in recordNext gives 4 + (8 - 4) * 0.25 = 5.
    /// </summary>
    protected override void SetObjectState(UnityCarStateRecord record, UnityCarStateRecord recordNext, float interpolationProgress)
    {
        bodyRotation.x = record.bodyRotationX;
        bodyRotation.y = record.bodyRotationY;
        bodyRotation.z = record.bodyRotationZ;
        bodyRotation.w = record.bodyRotationW;
        bodyPosition.x = record.bodyPositionX;
        bodyPosition.y = record.bodyPositionY;
        bodyPosition.z = record.bodyPositionZ;

        steer = record.steer;

        for (int i = 0; i < wheelRotations.Length; i++)
        {
            wheelRotations[i].x = record.wheelsRotationsX[i];
            wheelRotations[i].y = record.wheelsRotationsY[i];
            wheelRotations[i].z = record.wheelsRotationsZ[i];
            wheelRotations[i].w = record.wheelsRotationsW[i];

            // Only the wheel height is recorded, so X and Z keep the wheel model's current local
            // position.
            wheelPositions[i] = axles.allWheels[i].model.transform.localPosition;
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

            for (int i = 0; i < wheelRotations.Length; i++)
            {
                wheelPositions[i].y = Mathf.Lerp(wheelPositions[i].y, recordNext.wheelsPositionsY[i], interpolationProgress);
                wheelRotationsNext[i].x = recordNext.wheelsRotationsX[i];
                wheelRotationsNext[i].y = recordNext.wheelsRotationsY[i];
                wheelRotationsNext[i].z = recordNext.wheelsRotationsZ[i];
                wheelRotationsNext[i].w = recordNext.wheelsRotationsW[i];
            }


            bodyPosition = Vector3.Lerp(bodyPosition, bodyPositionNext, interpolationProgress);
            // Quaternion.Lerp normalizes the blended rotation, but unlike Slerp it does not turn
            // at constant speed.
            bodyRotation = Quaternion.Lerp(bodyRotation, bodyRotationNext, interpolationProgress);

            steer = Mathf.Lerp(steer, recordNext.steer, interpolationProgress);
        }

        this.axles.transform.position = bodyPosition;
        this.axles.transform.rotation = bodyRotation;

        // Velocities, wheel spin and engine values come from record alone, without blending.
        axles.GetComponent<Rigidbody>().velocity = new Vector3(record.velocityX, record.velocityY, record.velocityZ);
        axles.GetComponent<Rigidbody>().angularVelocity = new Vector3(record.angularVelocityX, record.angularVelocityY, record.angularVelocityZ);

        for (int i = 0; i < axles.allWheels.Length; i++)
        {
            axles.allWheels[i].model.transform.localPosition = wheelPositions[i];
            axles.allWheels[i].model.transform.localRotation = wheelRotations[i];

            axles.allWheels[i].angularVelocity = record.wheelAngularVelocity[i];
            axles.allWheels[i].rotation = record.wheelsRotations[i];
        }

        if (drivetrain != null)
        {
            drivetrain.engineAngularVelo = record.engineAngularVelocity;
            drivetrain.rpm = record.rpm;
        }
        if (car != null)
        {
            // Car.Velocity becomes the speed just written to the Rigidbody; a velocity of (3, 0,
            // 4) gives 5.
            car.Velocity = car.GetComponent<Rigidbody>().velocity.magnitude;
        }

        if (controller != null)
        {
            controller.steering = steer;
        }
    }

    /// <summary>
    /// Applies the tracked gears for time, and moves the gear stick one step toward reverse, or
    /// back from reverse to forward, when it disagrees with the restored target gear.
    /// </summary>
    private void SetVehicleParamsState(float time)
    {
        if (drivetrain != null)
        {
            drivetrain.changingGear = false;
            drivetrain.gear = unityCarState.gearChanges.GetValue(time);
        }
        if (controller != null)
        {
            controller.inputTargetGear = unityCarState.targetControllerGearChanges.GetValue(time);

            // Requires SteeringOptionsManager.Instance and a GearStick under the current steering
            // setup object, because both are dereferenced without checks.
            GearStick gearStick = SteeringOptionsManager.Instance.CurrentSteeringSetupObject.GetComponentInChildren<GearStick>();

            if (controller.inputTargetGear == controller.targetReverseValue && gearStick.State != controller.targetReverseValue)
            {
                gearStick.DecreaseState();
            }
            else if (controller.inputTargetGear == controller.targetForwardValue && gearStick.State == controller.targetReverseValue)
            {
                gearStick.IncreaseState();
            }
            // The automatic flag is tracked apart from the target gear, so when it was on at time
            // it overrides the value just restored.
            if (unityCarState.targetGearAutomaticChanges.GetValue(time))
            {
                controller.inputTargetGear = controller.targetAutomaticValue;
            }
        }
        if (drivetrain != null && controller != null)
        {
            // The reverse flag is true only for an automatic drivetrain with autoReverse whose
            // gear is at or below firstReverse.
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
    protected override void SetRecordValue(float time, ref UnityCarStateRecord record)
    {
        record.SetRecordValue(time, axles, drivetrain, controller);
    }
    /// <summary>
    /// Logs gear changes as timed events instead of per-record samples. Neutral is never logged and
    /// does not update lastGearValue, so a shift 2 → neutral → 2 adds nothing. Target gear entries
    /// skip the automatic value; switching to automatic flips the separate boolean tracker instead,
    /// so forward → automatic adds only a true at that time.
    /// </summary>
    private void RecordFrameContinuous(float time)
    {
        if (drivetrain != null && lastGearValue != drivetrain.gear && drivetrain.gear != drivetrain.neutral)
        {
            unityCarState.gearChanges.AddChange(time, drivetrain.gear);
            lastGearValue = drivetrain.gear;
        }
        if (controller != null)
        {
            if (lastControllerTargerGearValue != controller.inputTargetGear)
            {
                if (controller.inputTargetGear != controller.targetAutomaticValue)
                {
                    unityCarState.targetControllerGearChanges.AddChange(time, controller.inputTargetGear);
                }
                lastControllerTargerGearValue = controller.inputTargetGear;
            }
            if (lastTargerGearAutomaticValue != (controller.inputTargetGear == controller.targetAutomaticValue))
            {
                unityCarState.targetGearAutomaticChanges.AddChange(time, !lastTargerGearAutomaticValue);
                lastTargerGearAutomaticValue = !lastTargerGearAutomaticValue;
            }
        }
    }
}
