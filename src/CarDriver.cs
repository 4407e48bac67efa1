using UnityEngine;

/// <summary>
/// Script, for controling model's hands movement via Mechim IK for car as not-agent vehicle
/// </summary>
public class CarDriver : MonoBehaviour
{

    /// <summary>
    /// Max angle of steering
    /// </summary>
    public float maxSteeringAngle;

    /// <summary>
    /// Steering wheel model transoform to set rotation
    /// </summary>
    public Transform steeringWheel;

    /// <summary>
    /// Left hand IK target
    /// </summary>
    public Transform ikLeftHand;

    /// <summary>
    /// Right hand IK target
    /// </summary>
    public Transform ikRightHand;

    /// <summary>
    /// Mechim animator
    /// </summary>
    private Animator animator;

    /// <summary>
    /// Car Controller of this gameobject
    /// </summary>
    private CarController controller;

    /// <summary>
    /// Initial stering wheel local rotation
    /// </summary>
    private Quaternion steeringRotation;

    /// <summary>
    /// Steering value
    /// </summary>
    private float steering;

    // Use this for initialization
    void Start()
    {
        controller = GetComponentInParent<CarController>();
        animator = GetComponent<Animator>();
        // Kept so each frame's rotation is set from the rest pose instead of accumulating.
        steeringRotation = steeringWheel.localRotation;
    }

    // Update is called once per frame
    void Update()
    {
        steering = controller.steering;
        // Turns the wheel around its local Z axis, opposite to the steering sign. For example,
        // steering 0.5 with a max of 90 gives -45 degrees from rest.
        steeringWheel.localRotation = steeringRotation * Quaternion.Euler(0, 0, -maxSteeringAngle * steering);
    }

	/// <summary>
	/// Called by the Animator during its IK pass, which needs IK Pass enabled on the layer.
	/// </summary>
	void OnAnimatorIK()
    {
        if (ikLeftHand)
        {
            // A weight of 1 pins the hand fully to the target's position and rotation.
            SetIK(AvatarIKGoal.LeftHand, 1f, ikLeftHand);
        }
        if (ikRightHand)
        {
            SetIK(AvatarIKGoal.RightHand, 1f, ikRightHand);
        }
    }

    private void SetIK(AvatarIKGoal ikGoal, float weight, Transform target)
    {
        animator.SetIKPositionWeight(ikGoal, weight);
        animator.SetIKRotationWeight(ikGoal, weight);
        animator.SetIKPosition(ikGoal, target.position);
        animator.SetIKRotation(ikGoal, target.rotation);
    }

    /// <summary>
    /// Sets position only and leaves the rotation weight as it was.
    /// </summary>
    private void SetIK(AvatarIKGoal ikGoal, float weight, Vector3 position)
    {
        animator.SetIKPositionWeight(ikGoal, weight);
        animator.SetIKPosition(ikGoal, position);
    }

    private void SetIK(AvatarIKGoal ikGoal, float weight, Vector3 position, Quaternion rotation)
    {
        animator.SetIKPositionWeight(ikGoal, weight);
        animator.SetIKRotationWeight(ikGoal, weight);
        animator.SetIKPosition(ikGoal, position);
        animator.SetIKRotation(ikGoal, rotation);
    }

    private void ResetIK(AvatarIKGoal ikGoal)
    {
        animator.SetIKPositionWeight(ikGoal, 0f);
        animator.SetIKRotationWeight(ikGoal, 0f);
        // Also clears the look-at weight, which applies to the whole avatar, not only this goal.
        animator.SetLookAtWeight(0f);
    }
}
