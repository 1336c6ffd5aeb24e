using System;
using System.Collections.Generic;
using UnityEngine;

public class HomeController : MonoBehaviour
{

    public GUIStyle playButton;

    void Start()
    {
        // One entry a line, 11 lines a level; seekLevel strips whitespace and '\r' itself.
        TextAsset levels = Resources.Load("levels", typeof(TextAsset)) as TextAsset;
        GlobalVariables.arrayLevel = new List<String>(levels.text.TrimEnd().Split('\n'));
        // The level reached is saved under "level"; a first run starts at level one.
        GlobalVariables.currentLevel = PlayerPrefs.GetInt("level", 1);
    }

    void OnGUI()
    {
        // Same place as the end screen's replay button.
        if (GUI.Button(new Rect(Screen.width / 2f - Screen.width / 12f, Screen.height / 2f, Screen.width / 6f, Screen.width / 6f), string.Empty, playButton))
        {
            Application.LoadLevel("MainGame");
        }
    }
}
