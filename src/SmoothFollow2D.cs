/*
 * Keeps the camera on the chosen character. Start picks the target and gameplay from
 * Settings.characterId, sets Gameplay.current, and then starts the shared gameplay script followed
 * by the character's own.
 */
using UnityEngine;

public class SmoothFollow2D : MonoBehaviour {
	public Transform target;
	public Vector3 offset;
	public BikeGameplay gameplay;
	public BikeGameplay bikeGameplay;
	public Transform bikeTarget;
	public BikeGameplay scooterGameplay;
	public Transform scooterTarget;
	public BikeGameplay wheelchairGameplay;
	public Transform wheelchairTarget;
	public Gameplay gameplayScript;
	Vector3 velocity = Vector3.zero;
	
	public void Start () {
		
		// A characterId other than 0, 1 or 2 keeps whatever target and gameplay were set in the
		// inspector.
		if (Settings.characterId == 0) {
			target = bikeTarget;
			gameplay = bikeGameplay;
		}
		
		if (Settings.characterId == 1) {
			target = scooterTarget;
			gameplay = scooterGameplay;
		}
		
		if (Settings.characterId == 2) {
			target = wheelchairTarget;
			gameplay = wheelchairGameplay;
		}
		
		Gameplay.current = gameplay;
		
		gameplayScript.StartUp();
		
        if (gameplay != null && gameplay.gameObject != null) {
			gameplay.gameObject.SetActive(true);
		}
		
		gameplay.StartUp();
	}
	
	public void Update () {
		
		if (target && !gameplay.outOfBounds) {
			Vector3 point = GetComponent<Camera>().WorldToViewportPoint(target.position);
			// delta is how far the target sits from the view centre at the target's own depth. The
			// camera jumps by that amount at once, with no easing, and then offset is added.
			Vector3 delta = target.position - GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0.5F, 0.5F, point.z));
			Vector3 destination = transform.position + delta;
			
			transform.position = destination + offset;
		}
	}
}
