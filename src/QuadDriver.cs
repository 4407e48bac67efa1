/*
 * Animates a rider on a quad. Each frame it copies the steering value from the vehicle scripts in
 * the parents, turns the steering bar to match, and sets the Animator's STEER, DRIVE and REVERSE
 * parameters from the current gear. In the IK pass it pins each hand to its target transform at
 * full weight once Start has run.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class QuadDriver : MonoBehaviour {
	
	private 		Animator 	animator;
	private 		CarDynamics dynamics;
	private 		Drivetrain	drivetrain;
	private			CarController	controller;
	
	public			Transform	steeringBar;
	public			float		maxSteerAngle;
	/// <summary>
	/// The bar's rest rotation is captured in Start, and steering is applied on top of it each
	/// frame rather than accumulated.
	/// </summary>
	private 		Quaternion 	steeringBarRotation;

	// Inverse Kinematics
	[Header("Targets")]
	public			Transform	leftHandTarget;
	public			Transform	rightHandTarget;	
	private 		bool 		ikReady = false;
	private 		bool 		ikLeftHand = false;
	private 		bool 		ikRightHand = false;
	private			float		steering = 0;
	private			float		velo = 0;
	private			float		minVelo = 0.5f;


	// Use this for initialization
	void Start () {
		
		dynamics = GetComponentInParent<CarDynamics>();
		drivetrain = GetComponentInParent<Drivetrain>();
		controller = GetComponentInParent<CarController>();
		
		if (dynamics && drivetrain && controller)
			Debug.Log("All scripts ok");
		
		animator = GetComponent<Animator>();
		
		steeringBarRotation = steeringBar.localRotation;
		
		ikReady = true; 
		
		animator.Play("IDLE");
	}
	
	// Update is called once per frame
	void Update () {	
		
		steering 	= controller.steering;
		velo		= dynamics.velo;
		
		// With maxSteerAngle 30 and steering 0.5, the bar turns 15 degrees about its local Y axis
		// from its rest rotation.
		steeringBar.localRotation = steeringBarRotation * Quaternion.Euler(0, maxSteerAngle*steering, 0);
		
		// A zero frame time, as when the time scale is 0, puts the animator into a neutral state
		// and skips the gear logic.
		if (Time.deltaTime < Mathf.Epsilon)
		{
			animator.SetFloat("STEER", 0);
			animator.SetBool("REVERSE", false);
			animator.SetBool("DRIVE", false);
			return;
		}
		
		// Positive gears drive forward; gear zero and negative gears both select REVERSE.
		if (drivetrain.gear > 0)
		{
			ikLeftHand = true;
			ikRightHand = true;
			
			animator.SetFloat("STEER", steering);
			animator.SetBool("DRIVE", true);
			animator.SetBool("REVERSE", false);
		}
		else {
			animator.SetBool("REVERSE", true);
			animator.SetBool("DRIVE", false);
			ikLeftHand = true;
			ikRightHand = true;

		}
	}
	
	void OnAnimatorIK()
	{
		// ikReady is set only at the end of Start, so no IK is applied before that.
		if (animator && ikReady) {
			if (ikLeftHand && leftHandTarget)
				SetIK(AvatarIKGoal.LeftHand, 1, leftHandTarget);
			if (ikRightHand && rightHandTarget)
				SetIK(AvatarIKGoal.RightHand, 1, rightHandTarget);
		}	
	}
	
	void SetIK (AvatarIKGoal ikGoal, float weight, Transform target)
	{
		animator.SetIKPositionWeight(ikGoal, weight);
		animator.SetIKRotationWeight(ikGoal, weight);
		
		animator.SetIKPosition(ikGoal, target.position);
		animator.SetIKRotation(ikGoal, target.rotation);
	}
	
	void SetIK (AvatarIKGoal ikGoal, float weight, Vector3 position)
	{
		animator.SetIKPositionWeight(ikGoal, weight);
		animator.SetIKPosition(ikGoal, position);
	}
	
	void SetIK (AvatarIKGoal ikGoal, float weight, Vector3 position, Quaternion rotation)
	{
		animator.SetIKPositionWeight(ikGoal, weight);
		animator.SetIKRotationWeight(ikGoal, weight);
		
		animator.SetIKPosition(ikGoal, position);
		animator.SetIKRotation(ikGoal, rotation);
	}
	
	void ResetIK (AvatarIKGoal ikGoal)
	{
		animator.SetIKPositionWeight(ikGoal, 0);
		animator.SetIKRotationWeight(ikGoal, 0);
		
		animator.SetLookAtWeight(0);
	}
}
