/*
 * A wrecking ball whose swing is kept going by small periodic pushes. It knocks the player
 * sideways in proportion to the ball's horizontal speed, with a two-second cooldown between hits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WreckingBall : MonoBehaviour {

	public float swingVel = 50f;
	public float rotateSpeed;
	public float waitTime;
	public Rigidbody2D ballRigidbody;
	public AudioSource hitSource;
	public float playerForce = 1000f;

	bool justHit;

	public void Start() {
		StartCoroutine(Swing());
	}

	IEnumerator Swing() {
		while(true) {
			// Every 0.2 s the ball is pushed by rotateSpeed on x, but only when it is nearly still
			// horizontally (|vx| < 0.5). It must also be tilted with z between 270° and 360°, or
			// stand exactly still; for example, z = 300 and vx = 0.2 gives a push.
			if(ballRigidbody.gameObject.transform.rotation.eulerAngles.z < 360f && ballRigidbody.gameObject.transform.rotation.eulerAngles.z > 270f || ballRigidbody.velocity.x == 0f) {
				if(ballRigidbody.velocity.x < 0.5f && ballRigidbody.velocity.x > -0.5f) {
					ballRigidbody.AddForce(new Vector2(rotateSpeed, 0f));
				}
			}

			yield return new WaitForSeconds(0.2f);
		}
	}

	public void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			StartCoroutine(HitPlayer());
		}
	}

	public void OnTriggerStay2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			StartCoroutine(HitPlayer());
		}
	}

	public IEnumerator HitPlayer() {
		// Stay starts this every physics step; the justHit check makes all but the first run exit
		// at once.
		if(justHit || Gameplay.current.resting || Gameplay.current.spiked) { yield break; }

		justHit = true;
		hitSource.Play();
		Gameplay.current.PainSound();

		if(BikeGameplay.playerGameObject.GetComponent<Rigidbody2D>()) {
			// The knockback is the ball's x velocity times playerForce, so vx = 3 with 1000 adds
			// (3000,0), and a ball at rest adds nothing.
			BikeGameplay.playerGameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(ballRigidbody.velocity.x * playerForce, 0f));
		}


		yield return new WaitForSeconds(2f);
		justHit = false;
	}
	
}
