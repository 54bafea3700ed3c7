/*
 * Reads stick and trigger axes every frame into static fields that the static getters return, so
 * callers don't need a reference to the component, but the values only change while an instance's
 * Update is running. The stick getters apply a dead zone and return unit-length directions. The
 * world-movement versions also flip the Y axis.
 */
using UnityEngine;

/// <summary>
/// Handles regular inputs and also debug inputs. Might break out debug stuff later on.
/// </summary>
public class TM_InputManager : MonoBehaviour {

	bool bDrawDebugInfo = true;

	static Vector2 vLeftStick;
	static Vector2 vRightStick;

	static float fRightTrigger;
	static float fLeftTrigger;

	static TM_InputManager _instance; // probably not thread safe
	/// <summary>
	/// Returns the component already in the scene, or creates a new GameObject carrying one if none
	/// is found, and caches the result.
	/// </summary>
	static TM_InputManager Instance // lazy instantiation
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<TM_InputManager>();
				if (_instance != null)
				{
					return _instance;
				}

				GameObject go = new GameObject("TM_InputManager");
				_instance = go.AddComponent<TM_InputManager>();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Radius of the dead zone, compared against the stick's length; values under it count as no
	/// input.
	/// </summary>
	public static float StickDeadZone = 0.2f;

	void Start ()
	{
		
	}
	
	void Update ()
	{
		// Each axis name must be defined in the project's input settings, or GetAxis raises an
		// error.
		vLeftStick.x = Input.GetAxis("Horizontal");
		vLeftStick.y = Input.GetAxis("Vertical");
		
		vRightStick.x = Input.GetAxis("Xbox360ControllerRightX");
		vRightStick.y = Input.GetAxis("Xbox360ControllerRightY");

		fRightTrigger = Input.GetAxis("RightTrigger");
		fLeftTrigger = Input.GetAxis("LeftTrigger");
	}

	void OnGUI() 
	{
	}

	void Debug_DrawStickInfo()
	{
		GUI.Label(new Rect(32, 32, 400, 32), "LeftStick X,Y: " + vLeftStick.x + "," + vLeftStick.y);
		GUI.Label(new Rect(32, 48, 400, 32), "RightStick X,Y: " + vRightStick.x + "," + vRightStick.y);
		GUI.Label(new Rect(32, 64, 400, 32), "Left Normalized: " + GetLeftStickNormalized());
		GUI.Label(new Rect(32, 80, 400, 32), "Right Normalized: " + GetRightStickNormalized());
		GUI.Label(new Rect(32, 96, 400, 32), "Triggers: " + fLeftTrigger + " | " + fRightTrigger );
	}

	public static Vector2 GetLeftStickNormalized()
	{
		// Compares squared lengths so no square root is needed. With the 0.2 dead zone, a stick at
		// (0.1, 0.15) has sqrMagnitude 0.0325, which is under 0.04, so the result is zero.
		// Anything past the dead zone is scaled to length 1, so how far the stick is pushed is
		// lost.
		if (vLeftStick.sqrMagnitude < StickDeadZone * StickDeadZone)
		{
			return Vector2.zero;
		}
		else
		{
			return vLeftStick.normalized;
		}
	}

	public static Vector2 GetLeftStickNormalizedForWorldMovement()
	{
		Vector2 v = GetLeftStickNormalized();
		// Negates Y, so an input of (0, 1) comes back as (0, -1).
		v.y *= -1.0f;
		return v;
	}


	public static Vector2 GetRightStickNormalized()
	{
		if (vRightStick.sqrMagnitude < StickDeadZone * StickDeadZone)
		{
			return Vector2.zero;
		}
		else
		{
			return vRightStick.normalized;
		}
	}

	public static Vector2 GetRightStickNormalizedForWorldMovement()
	{
		Vector2 v = GetRightStickNormalized ();
		v.y *= -1.0f;
		return v;
	}

	public static float RightTrigger()
	{
		return fRightTrigger;
	}

	public static float LeftTrigger()
	{
		return fLeftTrigger;
	}
}
