// Stand-in for the Unity engine (not to be had here): input, screen, camera, application, saved
// preferences, GUI, audio and resources, only the members that the game's scripts call. Sound and
// store pages are printed, as nothing plays or opens them here.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    // A tap shows as a mouse click and as a touch that ends at the same point.
    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool tapped;

        public static int touchCount
        {
            get { return tapped ? 1 : 0; }
        }

        public static Touch GetTouch(int index)
        {
            return new Touch { phase = TouchPhase.Ended, position = mousePosition };
        }

        public static bool GetMouseButtonDown(int button)
        {
            return tapped && button == 0;
        }
    }

    public static class Screen
    {
        public static int width = 320;
        public static int height = 568;
    }

    // Orthographic, size 5.68, at (0, 0, -10).
    public class Camera
    {
        public static readonly Camera main = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfHeight = 5.68f, halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3((p.x / Screen.width * 2 - 1) * halfWidth, (p.y / Screen.height * 2 - 1) * halfHeight, -10 + p.z);
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        BlackBerryPlayer,
        IPhonePlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform;

        // Takes effect at the end of the frame.
        public static void LoadLevel(string name)
        {
            Engine.levelToLoad = name;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("open: " + url);
        }
    }

    // Ints kept in memory; Save writes them to PlayerPrefs.txt in the working folder.
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, int> prefs;

        private static Dictionary<string, int> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, int>();
                    if (File.Exists(FileName))
                    {
                        foreach (string line in File.ReadAllLines(FileName))
                        {
                            string[] pair = line.Split('=');
                            prefs[pair[0]] = int.Parse(pair[1]);
                        }
                    }
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Prefs.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in Prefs)
                lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(FileName, lines);
        }
    }

    public enum FontStyle
    {
        Normal,
        Bold
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public GUIStyleState normal = new GUIStyleState();
    }

    // GUI rects count y from the top of the screen.
    public static class GUI
    {
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Input.tapped && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Engine.labels.Add(text);
        }
    }

    public class AudioSource : Component
    {
        public bool isPlaying;

        public void Play()
        {
            Hear(true, "plays");
        }

        public void Stop()
        {
            Hear(false, "stops");
        }

        public void Pause()
        {
            Hear(false, "pauses");
        }

        private void Hear(bool playing, string what)
        {
            isPlaying = playing;
            Console.WriteLine("sound: " + gameObject.name + " " + what);
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    // Prefabs registered with Engine.Prefab, and text files in Resources/ beside the program.
    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(TextAsset))
                return new TextAsset { text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")) };
            GameObject prefab;
            return Engine.prefabs.TryGetValue(path, out prefab) ? prefab : null;
        }
    }
}
