/*
 * Passes each 2D collision on this object to the linked TouchObject's Coll handler.
 */
using UnityEngine;

public class Sleeping : MonoBehaviour {
	public TouchObject myObj;

// FUNCTIONS =======================================
	public void OnCollisionEnter2D(Collision2D coll) {
		myObj.Coll(coll);
	}
}
