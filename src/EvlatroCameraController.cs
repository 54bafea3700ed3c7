/*
 * Each frame, centres the camera on the tracked player's game position, set back at z = -10.
 */
using UnityEngine;

public class EvlatroCameraController : MonoBehaviour
{
    public PlayerController trackingObject;
	void Start ()
    {
	}
	
	void Update ()
    {
        Vector3 vCamPos = trackingObject.vGamePosition;
        vCamPos.z = -10f;
        transform.position = vCamPos;
	}
}
