/*
 * Pushes the rider's body along its own right axis and spins it from the arrow and rotate touch
 * flags of the static Gameplay.gameplay on every physics step. It also turns each limb's pain
 * count, which this class only reads, into a one-time break shown by two blood objects and a bone
 * sound held by the BikeGameplay reference.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The rider's control: drives and leans the rider from the touch buttons and breaks limbs whose
/// pain reaches the limit.
/// </summary>
public class VehicleSimpleControl : MonoBehaviour {

	public BikeGameplay gameplay;

	public int leftLegPain;
	public int rightLegPain;
	public int leftArmPain;
	public int rightArmPain;
	public int painLimit = 2;

	public float driveForce = 10f;
	public float leanTorque = 100f;

	private bool leftLegBroken, rightLegBroken, leftArmBroken, rightArmBroken;

	public void CheckLimbPain() {
		leftLegBroken = BreakLimb(leftLegBroken, leftLegPain, gameplay.backLegBlood, gameplay.backKneeBlood);
		rightLegBroken = BreakLimb(rightLegBroken, rightLegPain, gameplay.frontLegBlood, gameplay.frontKneeBlood);
		leftArmBroken = BreakLimb(leftArmBroken, leftArmPain, gameplay.backArmBlood, gameplay.backElbowBlood);
		rightArmBroken = BreakLimb(rightArmBroken, rightArmPain, gameplay.frontArmBlood, gameplay.frontElbowBlood);
	}

	bool BreakLimb(bool broken, int pain, GameObject limbBlood, GameObject jointBlood) {
		// A limb breaks once pain reaches the limit, so 2 of 2 breaks it; later calls keep it
		// broken without replaying the blood or the sound.
		if (broken || pain < painLimit) {
			return broken;
		}
		limbBlood.SetActive(true);
		jointBlood.SetActive(true);
		gameplay.boneSource.Play();
		return true;
	}

	void FixedUpdate() {
		if (gameplay.resting || gameplay.spiked || Gameplay.gameplay == null) {
			return;
		}
		Rigidbody2D body = GetComponent<Rigidbody2D>();
		if (Gameplay.gameplay.touchingRightArrow) {
			body.AddForce(transform.right * driveForce);
		}
		if (Gameplay.gameplay.touchingLeftArrow) {
			body.AddForce(-transform.right * driveForce);
		}
		if (Gameplay.gameplay.touchingLeftRotate) {
			body.AddTorque(leanTorque);
		}
		// Both rotate buttons held together give equal and opposite torques, which cancel out.
		if (Gameplay.gameplay.touchingRightRotate) {
			body.AddTorque(-leanTorque);
		}
	}
}
