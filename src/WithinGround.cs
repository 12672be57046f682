using UnityEngine;

public class WithinGround : MonoBehaviour {
		public BikeGameplay gameplay;
		/// <summary>
		/// Runs every physics step for each overlapping collider; only ground sets the flag.
		/// </summary>
		private void OnTriggerStay2D (Collider2D other)
				{
						if (other.gameObject.layer == LayerMask.NameToLayer ("Ground")) {
								gameplay.withinGround = true;
						}
				}

		/// <summary>
		/// Leaving ground clears the flag.
		/// </summary>
		private void OnTriggerExit2D (Collider2D other)
				{
						if (other.gameObject.layer == LayerMask.NameToLayer ("Ground")) {
								gameplay.withinGround = false;
						}
				}
}
