using UnityEngine;

public class WithinGround : MonoBehaviour {
		public BikeGameplay gameplay;
		/// <summary>
		/// Runs every physics step for each overlapping collider, so the flag keeps being
		/// reassigned.
		/// </summary>
		private void OnTriggerStay2D (Collider2D other)
				{
						if (other.gameObject.layer == LayerMask.NameToLayer ("Ground")) {
								gameplay.withinGround = true;
						} else {
								gameplay.withinGround = false;
						}
				}

		/// <summary>
		/// Leaving any trigger, ground or not, clears the flag.
		/// </summary>
		private void OnTriggerExit2D (Collider2D other)
				{
						gameplay.withinGround = false;
				}
}
