/*
 * Acts as an anti-roll bar for the front and rear axles. Each physics step it compares how far the
 * left and right suspensions are extended and pushes the two sides of the body in opposite
 * directions in proportion to the difference.
 */
using ParkingGame.Gameplay;
using UnityEngine;

namespace ParkingGame.Traffic_v2 {

    [RequireComponent (typeof (Rigidbody))]
    public class TrafficCarAntiRollBar : MonoBehaviour {
        public WheelCollider frontLeft;
        public WheelCollider frontRight;
        public WheelCollider backLeft;
        public WheelCollider backRight;

        public float antiRoll = 5000f;

        private Rigidbody _rigidbody;
        private float _travelL;
        private float _travelR;
        private WheelHit _wheelHit;

        private void Awake () {
            _rigidbody = GetComponent<Rigidbody> ();
        }

        private void FixedUpdate () {
            UpdateAxis (frontLeft, frontRight);
            UpdateAxis (backLeft, backRight);
        }

        private void UpdateAxis (WheelCollider left, WheelCollider rigth) {
            _travelL = 1.0f;
            _travelR = 1.0f;

            bool groundedL = left.GetGroundHit (out _wheelHit);
            if (groundedL) {
                // Extension as a fraction of suspensionDistance: the contact's depth below the
                // wheel centre minus the radius, where 0 is fully compressed and 1 fully extended;
                // a wheel without ground contact keeps 1.
                _travelL = (-left.transform.InverseTransformPoint (_wheelHit.point).y - left.radius) / left.suspensionDistance;
            }

            bool groundedR = rigth.GetGroundHit (out _wheelHit);
            if (groundedR) {
                _travelR = (-rigth.transform.InverseTransformPoint (_wheelHit.point).y - rigth.radius) / rigth.suspensionDistance;
            }

            // Worked example: with left at 0.3, right at 0.7 and antiRoll 5000 the force is -2000,
            // so the compressed left side is pushed up by 2000 and the extended right side pulled
            // down by 2000.
            float antiRollForce = (_travelL - _travelR) * antiRoll;

            // Only a wheel touching the ground takes a force, while an airborne wheel still takes
            // part in the difference through its travel of 1.
            if (groundedL) {
                _rigidbody.AddForceAtPosition (left.transform.up * -antiRollForce, left.transform.position);
            }
            if (groundedR) {
                _rigidbody.AddForceAtPosition (rigth.transform.up * antiRollForce, rigth.transform.position);
            }
        }
    }
}
