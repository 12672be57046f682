/*
 * Plays a bonk sound on 2D collisions whose impact is strong enough.
 */
using UnityEngine;

public class WheelSound : MonoBehaviour {
		public AudioSource bonk;
		public float bonkThreshold = 1f;
		private void OnCollisionEnter2D (Collision2D coll)
				{
						float bonkStrength = Vector3.Dot (coll.contacts [0].normal, coll.relativeVelocity) * gameObject.GetComponent<Rigidbody2D> ().mass;
						// Either sign counts: with threshold 1, strengths 1.5 and -1.5 both play.
						if (bonkStrength > bonkThreshold || bonkStrength < -bonkThreshold) {
								bonk.Play ();
						}
				}
}
