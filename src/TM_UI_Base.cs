/*
 * A base UI component whose first Update clears bFirstUpdate, giving subclasses a one-time hook;
 * TurnOn and TurnOff toggle the GameObject's active state.
 */
using UnityEngine;
using UnityEngine.UI;

public class TM_UI_Base : MonoBehaviour {

#region BEHAVIOR
	protected bool bFirstUpdate = true;
	public virtual void Start () {
		
	}
	
	public virtual void Update () {
		if (bFirstUpdate == true) {
			bFirstUpdate = false;
			
		}
	}
#endregion

#region HELPERS
	public virtual void TurnOn() {
		gameObject.SetActive(true);
	}
	public virtual void TurnOff() {
		gameObject.SetActive(false);
	}
#endregion
}
