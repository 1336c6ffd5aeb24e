/*
 * Draws two image buttons on the end screen on every GUI pass. Replay sets the level back to 1,
 * saves it under the "level" preference and loads the Home scene. The second button opens a store
 * link.
 */
using UnityEngine;

public class EndScenceController : MonoBehaviour
{

    public GUIStyle replayButton, downloadButton;
	private RuntimePlatform platform;

    void Start()
    {
		platform = Application.platform;
    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnGUI()
    {
        displayBtnReplay();
    }

    private void displayBtnReplay()
    {
        // Square buttons one sixth of the screen width wide, centred horizontally; the second sits
        // a quarter width lower.
        if (GUI.Button(new Rect(Screen.width / 2f - Screen.width / 12f, Screen.height / 2f, Screen.width / 6f, Screen.width / 6f), string.Empty, replayButton))
        {
            GlobalVariables.currentLevel = 1;
            PlayerPrefs.SetInt("level", GlobalVariables.currentLevel);
            PlayerPrefs.Save();
            Application.LoadLevel("Home");
        }

		// GUI.Button runs before the platform check, so the button is drawn everywhere but the
		// link opens only on Android.
		if (GUI.Button (new Rect (Screen.width / 2f - Screen.width / 12f, Screen.height / 2f + Screen.width / 4f, Screen.width / 6f, Screen.width / 6f), string.Empty, downloadButton) &&  platform == RuntimePlatform.Android) {
			Application.OpenURL ("https://play.google.com/store/apps/details?id=com.evvitix.bubbleplus");
		}
    }
}
