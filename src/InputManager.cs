/*
 * Polls keyboard and on-screen joystick every frame and forwards the results to the Auto component
 * of the Player-tagged car. A and S drive throttle and brake while held, W and Q shift gears once
 * per press, and the arrow keys steer fully left or right. The order of the steering checks sets
 * priority: later calls overwrite earlier ones within the same frame.
 */
using System;
using UnityEngine;

[System.Serializable]
public class InputManager : MonoBehaviour {

	public GameObject singleJoystick;
	public GameObject auto;

	public virtual void Start() {
		singleJoystick = GameObject.Find("Joystick").transform.Find("Single Joystick").gameObject;
	}

	public virtual void Update() {
		GameObject auto = GameObject.FindGameObjectWithTag("Player");
        if (Input.GetKeyDown("a")) {
			auto.GetComponent<Auto>().accelera(true);
		}
        if (Input.GetKeyDown("s")) {
			auto.GetComponent<Auto>().frena(true);
		}
        if (Input.GetKeyUp("a")) {
			auto.GetComponent<Auto>().accelera(false);
		}
        if (Input.GetKeyUp("s")) {
			auto.GetComponent<Auto>().frena(false);
		}
        if (Input.GetKeyDown("w")) {
			auto.GetComponent<Auto>().marciaSu();
		}
        if (Input.GetKeyDown("q")) {
			auto.GetComponent<Auto>().marciaGiu();
		}
        if (Input.GetKeyUp(KeyCode.LeftArrow)) {
            auto.GetComponent<Auto>().setSterzata(0.0f);
        }
        if (Input.GetKeyUp(KeyCode.RightArrow)) {
            auto.GetComponent<Auto>().setSterzata(0.0f);
        }
        if (Input.GetKey(KeyCode.LeftArrow)) {
            auto.GetComponent<Auto>().setSterzata(-90f);
        }
        if (Input.GetKey(KeyCode.RightArrow)) {
            auto.GetComponent<Auto>().setSterzata(90f);
        }
        // Placed after the single-arrow checks so that holding both arrows cancels out to
        // straight.
        if (Input.GetKey(KeyCode.RightArrow) && Input.GetKey(KeyCode.LeftArrow))
        {
            auto.GetComponent<Auto>().setSterzata(0.0f);
        }
        // Runs last, so while the joystick is active its value overrides any arrow-key steering.
        if (singleJoystick.activeSelf) {
            auto.GetComponent<Auto>().setSterzata(joyStickInput(singleJoystick, true) * 90);
        }

    }


    /// <summary>
    /// Rebuilds the signed axis value from its magnitude and sign, so the result equals the
    /// joystick's own x or y; 0 counts as negative and still gives 0.
    /// </summary>
    public virtual float joyStickInput(GameObject joystick, bool isHorizontal) {
        Vector2 absPos = new Vector2(Mathf.Abs(joystick.GetComponent<Joystick>().position.x), Mathf.Abs(joystick.GetComponent<Joystick>().position.y));
        int valoreX = joystick.GetComponent<Joystick>().position.x <= 0 ? -1 : 1;
        int valoreY = joystick.GetComponent<Joystick>().position.y <= 0 ? -1 : 1;
        return isHorizontal ? absPos.x * valoreX : absPos.y * valoreY;
    }
}
