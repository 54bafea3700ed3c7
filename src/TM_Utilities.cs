/*
 * Holds a lazily found or created singleton and a static helper that rotates a 2D vector by an
 * angle in degrees.
 */
using UnityEngine;

// useful for UI queries
public enum ELeaderboardState {
	show_player_rank = 0,
	show_top_10,
}

public class TM_Utilities : MonoBehaviour {
	private static TM_Utilities _instance;
	/// <summary>
	/// Finds an existing component in the scene first, and only otherwise creates a new GameObject
	/// carrying one.
	/// </summary>
	private static TM_Utilities Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<TM_Utilities>();
				// singleton doesn't exist yet, instantiate it
				if (_instance == null) {
					var singleton = new GameObject("TM_Utilities");
					_instance = singleton.AddComponent<TM_Utilities>(); 
				}
			}
			return _instance;
		} 
	}

	public static Vector2 Rotate2DVector(Vector2 rotateMe, float fAngleInDegrees) {
		Vector2 vResult = new Vector2();
		
		// 6.28 approximates two pi, so 90 degrees becomes 1.57 radians and (1,0) rotates to about
		// (0,1).
		float fAngleInRads = fAngleInDegrees / 360.0f * 6.28f;
		// 2D rotation here
		vResult.x = rotateMe.x * Mathf.Cos(fAngleInRads) - rotateMe.y * Mathf.Sin(fAngleInRads);
		vResult.y = rotateMe.x * Mathf.Sin(fAngleInRads) + rotateMe.y * Mathf.Cos(fAngleInRads);
		
		return vResult;
	}
}
