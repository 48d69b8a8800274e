/*
 * Turns touches on on-screen steering controls into steering values on the Auto of the object
 * tagged "Player": a press adds 90 or -90, a release sets 0, and a moving touch sets a value from
 * whatever lies under the finger.
 */
using UnityEngine;
using TouchScript;
using TouchScript.Gestures;
using TouchScript.Hit;

[System.Serializable]
public class SterzoTouchManager : MonoBehaviour {

	/// <summary>
	/// Picks the sign on press: true adds 90, false adds -90.
	/// </summary>
	public bool isDestra;


	public virtual void OnPress(Gesture sender)  {
		if (isDestra)
			((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).addToSterzata(90);
		else
			((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).addToSterzata(-90);
	}

  public virtual void OnRelease(Gesture sender) {
    ((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).setSterzata(0);
  }

  public virtual void OnTouchMoved(TouchScript.ITouch touch)
  {

    ITouchHit target;
    TouchManager.Instance.GetHitTarget(touch.Position, out target);
    // A touch over nothing resets steering to 0, while a hit on an object other than STERZO_DX or
    // STERZO_SX leaves steering unchanged.
    if (target == null || !target.Transform)
         ((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).setSterzata(0);
    if (target != null && target.Transform)
    {
      if (target.Transform.name == "STERZO_DX")
        ((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).setSterzata(90);
      if (target.Transform.name == "STERZO_SX")
        ((Auto)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Auto))).setSterzata(-90);
    }
  }
}
