/*
 * Static state shared by the scripts: the grid size, the screen scale ratios written by
 * AdjustBackgroundSize, the current level, the level list and a game-playing flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalVariables
{
	
	public const int COLUMNS = 8;
	public const int ROWS = 13;
	public static Vector3 scale;
	public static float scaleRatioX=1, scaleRatioY=1, scaleRatioZ=1;
    public static int currentLevel = 1;
    public static List<String> arrayLevel = new List<String>();
    public static float R = 0.38f;
    public static float D = 0.76f;
    public static bool isGamePlaying = true;
}
