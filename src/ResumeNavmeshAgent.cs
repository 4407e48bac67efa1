/*
 * An animator state behaviour that resumes the animated object's pedestrian agent whenever the
 * state exits.
 */
using UnityEngine;

public class ResumeNavmeshAgent : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.GetComponent<ParkingGame.Traffic_v2.PedestrianBehaviour>().ResumeAgent();
	}
}
