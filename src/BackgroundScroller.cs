/*
 * Scrolls three background pieces left every frame; when the middle one reaches x = 0 it is
 * snapped there, the other two are moved right and the array is rotated so the pieces cycle
 * endlessly.
 */
using UnityEngine;

public class BackgroundScroller : MonoBehaviour {
	/// <summary>
	/// Needs at least three entries, and only the first three move.
	/// </summary>
	public GameObject[] backgroundParts;
	public float backgroundScrollSpeed = 0.1f;
	void Update() {
		BackgroundHandler ();
	}
	
    void BackgroundHandler()
    {
        float standardSpeed = 1.0f;
        GameObject b1 = backgroundParts[0];
        GameObject b2 = backgroundParts[1];
        GameObject b3 = backgroundParts[2];
        b1.transform.localPosition -= new Vector3(standardSpeed * backgroundScrollSpeed, 0, 0);
        b2.transform.localPosition -= new Vector3(standardSpeed * backgroundScrollSpeed, 0, 0);
        b3.transform.localPosition -= new Vector3(standardSpeed * backgroundScrollSpeed, 0, 0);
        if (b2.transform.localPosition.x <= 0) {
			b2.transform.localPosition = new Vector3 (0,b2.transform.localPosition.y,b2.transform.localPosition.z);
			b1.transform.localPosition = new Vector3 (38.38f,b1.transform.localPosition.y,b1.transform.localPosition.z);
			b3.transform.localPosition = new Vector3 (19.19f,b3.transform.localPosition.y,b3.transform.localPosition.z);
        	// b3, now at 19.19, becomes element 1 and is the next piece checked against 0.
        	backgroundParts = new GameObject[] {b2,b3,b1};
		}
		
	}
}
