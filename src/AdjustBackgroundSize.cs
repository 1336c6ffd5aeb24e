/*
 * Scales the attached background to the camera's view once at start, and stores the measured world
 * size and its ratios in GlobalVariables for other scripts to use.
 */
using UnityEngine;

public class AdjustBackgroundSize : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        adjustBackgroundSize();
    }

    // Update is called once per frame
    void Update()
    {

    }
    private void adjustBackgroundSize()
    {
        // World position of the screen's top-right corner; BubbleController uses its y to tell
        // when a bubble has fallen off the screen.
        Vector3 screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        GlobalVariables.scale = screenSize;
        GlobalVariables.scaleRatioX = screenSize.x/3.2f;
        GlobalVariables.scaleRatioY = screenSize.y*(1.18f)/(5.68f);
        GlobalVariables.scaleRatioZ = screenSize.z;
        gameObject.transform.localScale = new Vector3(GlobalVariables.scaleRatioX, GlobalVariables.scaleRatioY, GlobalVariables.scaleRatioZ);

    }


}
