/*
 * Moves the camera smoothly each physics step so the target sits at the viewport centre shifted by
 * offset, and does nothing without a target.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {
	public float dampTime;
	public Vector3 offset;
	private Vector3 velocity;
	public Transform target;
	
	void FixedUpdate () {
        
        if (target == null)
        {
            return;
        }
		transform.position = Vector3.SmoothDamp (transform.position, transform.position + (target.position - GetComponent<Camera>().ViewportToWorldPoint(new Vector3(.5f, .5f, GetComponent<Camera>().WorldToViewportPoint(target.transform.position).z))) - offset, ref velocity, dampTime);
	}
}
