// Stand-in for the Google Analytics plugin (not to be had here): it sends nothing anywhere and
// prints the name of each screen logged.
using System;
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
    public static GoogleAnalytics instance;

    // Set as soon as the scene's analytics object exists.
    public GoogleAnalytics()
    {
        instance = this;
    }

    public void LogScreen(string title)
    {
        Console.WriteLine("analytics: screen " + title);
    }
}
