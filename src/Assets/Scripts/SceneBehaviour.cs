/*
 * Base for scene controllers that receive classified touches through GameInput.
 */
using UnityEngine;

public abstract class SceneBehaviour : MonoBehaviour
{
    public GameObject ui_canvas;
    public GameObject camera;

    public abstract void GameInput(TouchInput.TouchType type, float x, float y);
}
