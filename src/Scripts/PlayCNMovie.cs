/*
 * Plays the intro movie when the scene starts, then slides the ad text in and loads NextScene
 * after three seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayCNMovie : MonoBehaviour {
    public Canvas canvas = null;
    public string NextScene;
    public Text AdText;

    void Start() {
        StartCoroutine(PlayMovieAndTransition());
    }

    void Update() {
    }

    private IEnumerator PlayMovieAndTransition() {
        Handheld.PlayFullScreenMovie("CNGamesLogo.m4v", Color.black, FullScreenMovieControlMode.CancelOnInput);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        AdText.enabled = true;
        MotionPosTarget.AddTo(AdText.gameObject, Vector3.zero, 0.24f);
        // Set after adding the mover, so the text starts 2592 below and moves toward the zero
        // target.
        AdText.transform.localPosition = new Vector3(0.0f, -2592.0f, 0.0f);

        yield return new WaitForSeconds(3.0f);

        Debug.Log("Loading Scene: " + NextScene);
        Application.LoadLevel(NextScene);
    }
}
