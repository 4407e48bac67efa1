/*
 * Holds one snapshot of a bike for replay: the body's world pose, the local poses of the chassis,
 * fenders, steering bar and wheel models, the rigidbody velocities, and drivetrain and steering
 * values. Every vector and quaternion is split into float fields, and per-wheel values are arrays
 * indexed like BikeAxles.allWheels, so the class stays serializable. SetRecordValue can refill an
 * existing record in place.
 */
using UnityEngine;

[System.Serializable]
public class UnityBikeStateRecord : IFrameRecord
{
    public float bodyPositionX;
    public float bodyPositionY;
    public float bodyPositionZ;
    public float bodyRotationX;
    public float bodyRotationY;
    public float bodyRotationZ;
    public float bodyRotationW;
    public float chassisRotationX;
    public float chassisRotationY;
    public float chassisRotationZ;
    public float chassisRotationW;
    public float frontFenderPositionX;
    public float frontFenderPositionY;
    public float frontFenderPositionZ;
    public float frontFenderRotationX;
    public float frontFenderRotationY;
    public float frontFenderRotationZ;
    public float frontFenderRotationW;
    public float rearFenderPositionX;
    public float rearFenderPositionY;
    public float rearFenderPositionZ;
    public float rearFenderRotationX;
    public float rearFenderRotationY;
    public float rearFenderRotationZ;
    public float rearFenderRotationW;
    public float steeringBarRotationX;
    public float steeringBarRotationY;
    public float steeringBarRotationZ;
    public float steeringBarRotationW;
    public float[] wheelsRotationsX;
    public float[] wheelsRotationsY;
    public float[] wheelsRotationsZ;
    public float[] wheelsRotationsW;
    public float[] wheelAngularVelocity;
    public float[] wheelsPositionsY;
    public float[] wheelsRotations;
    public float velocityX;
    public float velocityY;
    public float velocityZ;
    public float angularVelocityX;
    public float angularVelocityY;
    public float angularVelocityZ;
    public float engineAngularVelocity;
    public float rpm;
    public float steer;
    public float lean;
    /// <summary>
    /// Per-wheel arrays are sized once here. SetRecordValue writes indexes 0 to allWheels.Length -
    /// 1, so wheelCount must be at least that. FrameTime stays -1 until a time is written.
    /// </summary>
    public UnityBikeStateRecord(int wheelCount)
    {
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
    /// Sizes the arrays from the bike's wheel list and fills them straight away.
    /// </summary>
    public UnityBikeStateRecord(float frameTime, BikeAxles axles, BikeDrivetrain drivetrain, TouchScreenBikeController controller) : this(axles.allWheels.Length)
    {
        SetRecordValue(frameTime, axles, drivetrain, controller);
    }

    public float FrameTime { get; set; }

    public void SetRecordValue(float frameTime, BikeAxles axles, BikeDrivetrain drivetrain, TouchScreenBikeController controller)
    {
        FrameTime = frameTime;

        // The body pose is read in world space from the object that holds BikeAxles; all other
        // parts are read in local space.
        GameObject vehicle = axles.gameObject;

        bodyPositionX = vehicle.transform.position.x;
        bodyPositionY = vehicle.transform.position.y;
        bodyPositionZ = vehicle.transform.position.z;
        bodyRotationX = vehicle.transform.rotation.x;
        bodyRotationY = vehicle.transform.rotation.y;
        bodyRotationZ = vehicle.transform.rotation.z;
        bodyRotationW = vehicle.transform.rotation.w;
        // GetComponent is called once per field, and each call reads the BikeDynamics on the same
        // object.
        chassisRotationX = vehicle.GetComponent<BikeDynamics>().chassis.transform.localRotation.x;
        chassisRotationY = vehicle.GetComponent<BikeDynamics>().chassis.transform.localRotation.y;
        chassisRotationZ = vehicle.GetComponent<BikeDynamics>().chassis.transform.localRotation.z;
        chassisRotationW = vehicle.GetComponent<BikeDynamics>().chassis.transform.localRotation.w;

        // Fender and steering bar fields are written only when the part exists; otherwise they
        // keep the values already in the record, which are zero in a new one. Only the local y
        // position of each fender is read.
        if (axles.frontAxle.wheel.fenderModel != null)
        {
        frontFenderPositionY = axles.frontAxle.wheel.fenderModel.transform.localPosition.y;
        frontFenderRotationX = axles.frontAxle.wheel.fenderModel.transform.localRotation.x;
        frontFenderRotationY = axles.frontAxle.wheel.fenderModel.transform.localRotation.y;
        frontFenderRotationZ = axles.frontAxle.wheel.fenderModel.transform.localRotation.z;
        frontFenderRotationW = axles.frontAxle.wheel.fenderModel.transform.localRotation.w;
        }
        if (axles.rearAxle.wheel.fenderModel != null)
        {
        rearFenderPositionY = axles.rearAxle.wheel.fenderModel.transform.localPosition.y;
        rearFenderRotationX = axles.rearAxle.wheel.fenderModel.transform.localRotation.x;
        rearFenderRotationY = axles.rearAxle.wheel.fenderModel.transform.localRotation.y;
        rearFenderRotationZ = axles.rearAxle.wheel.fenderModel.transform.localRotation.z;
        rearFenderRotationW = axles.rearAxle.wheel.fenderModel.transform.localRotation.w;
        }
        if (axles.frontAxle.wheel.steeringBar != null)
        {
        steeringBarRotationX = axles.frontAxle.wheel.steeringBar.transform.localRotation.x;
        steeringBarRotationY = axles.frontAxle.wheel.steeringBar.transform.localRotation.y;
        steeringBarRotationZ = axles.frontAxle.wheel.steeringBar.transform.localRotation.z;
        steeringBarRotationW = axles.frontAxle.wheel.steeringBar.transform.localRotation.w;
        }
        for (int i = 0; i < axles.allWheels.Length; i++)
        {
            wheelsRotationsX[i] = axles.allWheels[i].model.transform.localRotation.x;
            wheelsRotationsY[i] = axles.allWheels[i].model.transform.localRotation.y;
            wheelsRotationsZ[i] = axles.allWheels[i].model.transform.localRotation.z;
            wheelsRotationsW[i] = axles.allWheels[i].model.transform.localRotation.w;
            wheelsPositionsY[i] = axles.allWheels[i].model.transform.localPosition.y;
            // angularVelocity and rotation come from the wheel object itself, not from its model
            // transform.
            wheelAngularVelocity[i] = axles.allWheels[i].angularVelocity;
            wheelsRotations[i] = axles.allWheels[i].rotation;
        }
        velocityX = vehicle.GetComponent<Rigidbody>().velocity.x;
        velocityY = vehicle.GetComponent<Rigidbody>().velocity.y;
        velocityZ = vehicle.GetComponent<Rigidbody>().velocity.z;
        angularVelocityX = vehicle.GetComponent<Rigidbody>().angularVelocity.x;
        angularVelocityY = vehicle.GetComponent<Rigidbody>().angularVelocity.y;
        angularVelocityZ = vehicle.GetComponent<Rigidbody>().angularVelocity.z;
        // Without a drivetrain, engine velocity and rpm keep their previous values.
        if (drivetrain != null)
        {
            engineAngularVelocity = drivetrain.engineAngularVelo;
            rpm = drivetrain.rpm;
        }
        // Lean is stored only together with steering, so a bike without this controller records
        // neither.
        if (controller != null)
        {
            steer = controller.steering;
            lean = vehicle.GetComponent<BikeDynamics>().horizontalLean;
        }
    }
}
