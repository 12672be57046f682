/*
 * Handles the head's trigger contacts for BikeGameplay. Deadly-tagged colliders are read as box
 * colliders: a y offset above 3 restarts the blood spurt, and one below -1 impales the rider by
 * setting resting and spiked, freezing the head, hinging the body to it, lightening the bike,
 * making the body the tracked object, and starting the end screen and ragdoll. Any other collider
 * outside the Player layer sets or clears headTouching, which gates BikeGameplay's head penalty
 * check.
 */
using UnityEngine;

public class Head : MonoBehaviour {

	public BikeGameplay gamePlay;

	// Rigidbody Collide - Can serve as a deadly function if it detects a deadly type of object.
	public void OnTriggerEnter2D(Collider2D collider){
		if (collider.transform.gameObject.tag == "Deadly") {

			// Deactivating and then reactivating the spurt object makes it fire again on every
			// such hit.
			if ((collider as BoxCollider2D).offset.y > 3) {
				gamePlay.headBloodSpurt.SetActive (false);
				gamePlay.headBloodSpurt.SetActive (true);
			}

			// The spiked and resting checks let impalement happen once, and never after
			// decapitation has already set resting.
			if ((collider as BoxCollider2D).offset.y < -1 && !gamePlay.spiked && !gamePlay.resting) {
				if (collider.gameObject.GetComponent<AudioSource> ()) {
					collider.gameObject.GetComponent<AudioSource> ().Play ();
				}

				Gameplay.current.PainSound ();

				gamePlay.resting = true;
				gamePlay.spiked = true;
				// A kinematic head is no longer moved by physics, holding the body in place.
				gameObject.GetComponent<Rigidbody2D> ().isKinematic = true;

				gamePlay.playerGuy.transform.parent = null;

				gamePlay.playerGuy.GetComponent<PolygonCollider2D> ().enabled = false;

				Camera.main.GetComponent<SmoothFollow2D> ().target = Gameplay.current.shirtPiece.transform;

				gamePlay.gameObject.GetComponent<HingeJoint2D> ().enabled = false;
				gamePlay.headObj.transform.parent.transform.parent = BikeGameplay.playerGameObject.transform.parent;

				// The body gets its own rigidbody at half gravity only when it lacks one.
				if (!gamePlay.playerGuy.GetComponent<Rigidbody2D> ()) {
					gamePlay.playerGuy.AddComponent<Rigidbody2D> ();
					gamePlay.playerGuy.GetComponent<Rigidbody2D> ().mass = 1f;
					gamePlay.playerGuy.GetComponent<Rigidbody2D> ().gravityScale = 0.5f;
				}

				HingeJoint2D joint = gamePlay.playerGuy.AddComponent<HingeJoint2D> ();
				joint.connectedBody = gamePlay.headObj.GetComponent<Rigidbody2D> ();
				joint.anchor = new Vector2 (-0.26f, 1.38f);
				joint.connectedAnchor = new Vector2 (-0.3829f, -0.253f);

				BikeGameplay.playerGameObject.GetComponent<Rigidbody2D> ().mass = 0.25f;
				GameObject.Find ("BackWheel_Bike_Sprite").GetComponent<Rigidbody2D> ().mass = 0.25f;
				GameObject.Find ("FrontWheel_Bike_Sprite").GetComponent<Rigidbody2D> ().mass = 0.25f;

				BikeGameplay.playerGameObject = gamePlay.playerGuy;

				Gameplay.gameplay.StartCoroutine (Gameplay.gameplay.EndScreen ());

				Gameplay.current.RagdollAll ();
			}


		} else {
			if (collider.transform.gameObject.layer != LayerMask.NameToLayer ("Player")) {
				gamePlay.headTouching = true;
			}
		}
	}

	private void ChangeLayer(GameObject g, LayerMask mask){
		g.layer = mask;

		foreach (Transform trans in g.transform) {
			trans.gameObject.layer = mask;
			ChangeLayer (trans.gameObject, mask);
		}
	}

	// OnTriggerStay2D - Keeps the head marked as touching while it stays on a non-deadly object.
	public void OnTriggerStay2D(Collider2D collider){
		if (!(collider.transform.gameObject.tag == "Deadly")) {
			if (collider.transform.gameObject.layer != LayerMask.NameToLayer ("Player")) {
				gamePlay.headTouching = true;
			}
		}
	}

	// OnTriggerExit2D - Clears the touching flag when the head leaves a non-deadly object.
	public void OnTriggerExit2D(Collider2D collider){
		if (!(collider.transform.gameObject.tag == "Deadly")) {
			if (collider.transform.gameObject.layer != LayerMask.NameToLayer ("Player")) {
				gamePlay.headTouching = false;
			}
		}
	}

}
