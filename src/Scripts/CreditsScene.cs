/*
 * Creates a Credits object on Awake and returns to the "Main" scene when Credits raises OnExit or
 * when Escape is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CreditsScene : MonoBehaviour
{
    public Canvas ui_canvas;
    private Credits credits;

    private void Awake()
    {
        credits = new GameObject().AddComponent<Credits>();
        // Passes whether Data.story_progress is at least 5, along with a color from Do.GetColor.
        credits.Init(Data.story_progress >= 5, Do.GetColor("05001700"));
        credits.OnExit.AddListener(this.MainMenu);
        credits.transform.localPosition = new Vector3(0f, -250f);
        credits.Startup(-1000);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MainMenu();
        }
    }

    private void MainMenu()
    {
        SceneManager.LoadScene("Main");
    }
}
