/*
 * Holds one sampled frame of a car: body pose and velocities, each wheel model's pose and spin,
 * engine speed, rpm and steering. The wheel-count constructor preallocates the per-wheel arrays so
 * that SetRecordValue can refill a record in place. The other constructor builds and fills a
 * record in one step.
 */
using System;
using UnityEngine;

[Serializable]
public class UnityCarStateRecord : IFrameRecord
{
    public float bodyPositionX,
                 bodyPositionY,
                 bodyPositionZ;

    /// <summary>
    /// Body rotation is stored as the four quaternion components of the world rotation.
    /// </summary>
    public float bodyRotationX,
                 bodyRotationY,
                 bodyRotationZ,
                 bodyRotationW;

    /// <summary>
    /// Indexed like axles.allWheels; each array holds one component of a wheel model's local
    /// rotation.
    /// </summary>
    public float[] wheelsRotationsX,
                   wheelsRotationsY,
                   wheelsRotationsZ,
                   wheelsRotationsW;

    public float[] wheelAngularVelocity;

    public float[] wheelsPositionsY;
    public float[] wheelsRotations;

    public float velocityX,
                 velocityY,
                 velocityZ;

    public float angularVelocityX,
                 angularVelocityY,
                 angularVelocityZ;

    public float engineAngularVelocity;
    public float rpm;

    public float steer;
    public UnityCarStateRecord(int wheelCount)
    {
        // -1 marks a record whose FrameTime has not yet been set by SetRecordValue.
        FrameTime = -1;

        wheelsRotationsX = new float[wheelCount];
        wheelsRotationsY = new float[wheelCount];
        wheelsRotationsZ = new float[wheelCount];
        wheelsRotationsW = new float[wheelCount];

        wheelAngularVelocity = new float[wheelCount];

        wheelsPositionsY = new float[wheelCount];
        wheelsRotations = new float[wheelCount];
    }

    /// <summary>
    /// Sizes the arrays from axles.allWheels.Length, then fills them.
    /// </summary>
    public UnityCarStateRecord(float frameTime, Axles axles, Drivetrain drivetrain, TouchScreenCarController controller) : this(axles.allWheels.Length)
    {
        SetRecordValue(frameTime, axles, drivetrain, controller);
    }

    #region IFrameRecord implementation
    public float FrameTime
    {
        get;
        set;
    }
    #endregion

    /// <summary>
    /// The wheel arrays must be at least axles.allWheels.Length long, or the loop throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void SetRecordValue(float frameTime, Axles axles, Drivetrain drivetrain, TouchScreenCarController controller)
    {
        FrameTime = frameTime;

        //related with whole vehicle
        GameObject go = axles.gameObject;
        bodyPositionX = go.transform.position.x;
        bodyPositionY = go.transform.position.y;
        bodyPositionZ = go.transform.position.z;

        bodyRotationX = go.transform.rotation.x;
        bodyRotationY = go.transform.rotation.y;
        bodyRotationZ = go.transform.rotation.z;
        bodyRotationW = go.transform.rotation.w;

        for (int i = 0; i < axles.allWheels.Length; i++)
        {
            // wheels
            wheelsRotationsX[i] = axles.allWheels[i].model.transform.localRotation.x;
            wheelsRotationsY[i] = axles.allWheels[i].model.transform.localRotation.y;
            wheelsRotationsZ[i] = axles.allWheels[i].model.transform.localRotation.z;
            wheelsRotationsW[i] = axles.allWheels[i].model.transform.localRotation.w;

            wheelsPositionsY[i] = axles.allWheels[i].model.transform.localPosition.y;

            wheelAngularVelocity[i] = axles.allWheels[i].angularVelocity;
            wheelsRotations[i] = axles.allWheels[i].rotation;
        }


        // Reads the Rigidbody on the axles object, which must exist because the GetComponent
        // result is dereferenced without a check.
        velocityX = go.GetComponent<Rigidbody>().velocity.x;
        velocityY = go.GetComponent<Rigidbody>().velocity.y;
        velocityZ = go.GetComponent<Rigidbody>().velocity.z;
        angularVelocityX = go.GetComponent<Rigidbody>().angularVelocity.x;
        angularVelocityY = go.GetComponent<Rigidbody>().angularVelocity.y;
        angularVelocityZ = go.GetComponent<Rigidbody>().angularVelocity.z;

        // With no drivetrain or controller these fields are left unchanged, so a reused record
        // keeps its earlier values.
        if (drivetrain != null)
        {
            engineAngularVelocity = drivetrain.engineAngularVelo;
            rpm = drivetrain.rpm;
        }
           
        if (controller != null)
        {
            steer = controller.steering;
        }
    }

}
