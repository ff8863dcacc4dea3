/*
 * Turns left-mouse presses and releases into touch types and sends them to the SceneBehaviour
 * component named by base_behaviour on the same object. Positions are scaled to a 1472 by 2592
 * space. A press records its start point, and the release is classified as a tap or a four-way
 * swipe; arrow keys, space and n send their types directly at 0, 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchInput : MonoBehaviour
{
    public static List<TouchType> move_inputs = new List<TouchType>() {
        TouchType.Tap, TouchType.Right, TouchType.Left, TouchType.Down, TouchType.Up
    };
    public string base_behaviour;
    public enum TouchType {Tap, Right, Left, Down, Up, Press, CheatNext};
    private bool pressed;
    private float x0;
    private float y0;
    static float tapDist = 130;

	void Start()
    {
        
    }

    void Update()
    {
        // Scales the mouse to the fixed space; for example, half the screen width gives x 736.
        float x = (Input.mousePosition.x / Screen.width) * 1472;
		float y = (Input.mousePosition.y / Screen.height) * 2592;

        if (Input.GetMouseButtonDown(0)) {
            // Presses within 30 units of either side edge are ignored, and since pressed stays
            // false, their release is ignored too.
            if (x > 30 && x < 1442) {
                StartPress(x, y);
                
                (gameObject.GetComponent(base_behaviour) as SceneBehaviour).GameInput(TouchType.Press, x, y);
            }
        }
        else if (Input.GetMouseButtonUp(0) && pressed) {
            TouchType type = EndPress(x, y);
            
            (gameObject.GetComponent(base_behaviour) as SceneBehaviour).GameInput(type, x, y);
            pressed = false;
        }

        if (Input.GetKeyDown("space")) {
            (gameObject.GetComponent(base_behaviour) as SceneBehaviour).GameInput(TouchType.Tap, 0, 0);
        }
        if (Input.GetKeyDown("left")) {
            (gameObject.GetComponent(base_behaviour) as SceneBehaviour).GameInput(TouchType.Left, 0, 0);
        }
        if (Input.GetKeyDown("right")) {
            (gameObject.GetComponent(base_behaviour) as SceneBehaviour).GameInput(TouchType.Right, 0, 0);
        }
        if (Input.GetKeyDown("up")) {
            (gameObject.GetComponent(base_behaviour) as SceneBehaviour).GameInput(TouchType.Up, 0, 0);
        }
        if (Input.GetKeyDown("down")) {
            (gameObject.GetComponent(base_behaviour) as SceneBehaviour).GameInput(TouchType.Down, 0, 0);
        }
        if (Input.GetKeyDown("n")) {
            (gameObject.GetComponent(base_behaviour) as SceneBehaviour).GameInput(TouchType.CheatNext, 0, 0);
        }
    }

    

    void StartPress(float x, float y) {
        x0 = x; y0 = y;
        pressed = true;
    }

    TouchType EndPress(float x, float y) {
        // A move under 130 units of summed x and y distance counts as a tap; for example, 100
        // right and 20 up is 120, a tap.
        if (Mathf.Abs(x-x0) + Mathf.Abs(y-y0) < tapDist) return TouchType.Tap;
        // Atan gives -PI/2 to PI/2, and for leftward swipes the sign flips. For example, dx -200
        // and dy -300 give about 0.98, above PI/4, so Down. A vertical swipe with dx 0 divides to
        // infinity, giving plus or minus PI/2.
        float th = Mathf.Atan((y-y0)/(x-x0));
        if (x-x0 >= 0) {
            if (th > Mathf.PI/4) return TouchType.Up;
            else if (th < -Mathf.PI/4) return TouchType.Down;
            else return TouchType.Right;
        }
        else {
            if (th > Mathf.PI/4) return TouchType.Down;
            else if (th < -Mathf.PI/4) return TouchType.Up;
            else return TouchType.Left;
        }       
    }
}
