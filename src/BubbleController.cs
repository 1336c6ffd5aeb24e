/*
 * Drives one bubble. While isLive is set, the bubble only keeps its scale and drags two helper
 * sprites along with it. Once isLive is cleared, it falls under gravity and fades, then destroys
 * itself and both helpers when it passes below the screen. The helpers are a blink sprite and a
 * frozen overlay, created hidden at start and matched to the bubble's position and scale every
 * frame. isFrozen shows the overlay for good, isBlink shows the blink for timeCountDown seconds,
 * and setTimeOut arms a blink that starts after the given delay.
 */
using System;
using UnityEngine;


public class BubbleController : MonoBehaviour
{
    public bool isLive = true;

    private float xVel = -0.1f, yVel = -0.1f, yAcc = 0.1f;
    public bool isBlink;
    private GameObject blink;
    private float timer;
    private float timeCountDown = 0.6f;
    public bool isFrozen;
    private GameObject frozen;
    private float timerTimeOut = 0;
    private float timeOut = 2;
    private bool isContinueBlink = false;
    // Use this for initialization
    void Start()
    {
        // Horizontal speed falls between -0.1 and 0.1 world units per frame, not per second.
        xVel = (float)(-0.1 + UnityEngine.Random.value * (0.1 + 0.1));
        // Update subtracts this value, so the negative speed first lifts the dying bubble before
        // yAcc turns it downward; for example, -0.15 becomes -0.05 and then 0.05.
        yVel = (float)(-(0.1 + UnityEngine.Random.value * 0.1));
        //add blink
        blink = (GameObject)Instantiate(Resources.Load("bubble_blink", typeof(GameObject)));
        blink.transform.position = this.gameObject.transform.position;
        blink.renderer.enabled = false;
        // Parented to the bubble's parent rather than the bubble, so the helpers need their own
        // Destroy calls and per-frame position updates.
        blink.transform.parent = this.gameObject.transform.parent;

        //add frozen
        frozen = (GameObject)Instantiate(Resources.Load("frozen", typeof(GameObject)));
        frozen.transform.position = this.gameObject.transform.position;
        frozen.renderer.enabled = false;
        frozen.transform.parent = this.gameObject.transform.parent;
    }

    // Update is called once per frame
    void Update()
    {
        blink.transform.position = this.gameObject.transform.position;
        frozen.transform.position = this.gameObject.transform.position;

        // Both axes use scaleRatioX, so bubbles stay round whatever the screen's aspect ratio.
        this.transform.localScale = new Vector3(GlobalVariables.scaleRatioX, GlobalVariables.scaleRatioX, 0);
        blink.transform.localScale = this.transform.localScale;
        frozen.transform.localScale = this.transform.localScale;

        if (isFrozen)
            frozen.renderer.enabled = true;
        if (!isLive)
        {
            float x = gameObject.transform.position.x;
            float y = gameObject.transform.position.y;
            x = x - xVel;
            y = y - yVel;
            yVel = yVel + yAcc;
            transform.position = new Vector3(x, y, 0);
            Color color = gameObject.renderer.material.color;
            color.a = color.a - 0.01f;
            gameObject.renderer.material.color = color;
            // The fall ends one unit below -scale.y/2, and all three objects are destroyed
            // together.
            if (y < -GlobalVariables.scale.y / 2 - 1)
            {
                Destroy(blink);
                Destroy(frozen);
                Destroy(gameObject);
            }
        }

        // setTimeOut restarts timerTimeOut, so the blink starts timeOut seconds after it.
        if (isContinueBlink && timerTimeOut >= timeOut)
        {
            isBlink = true;
            timerTimeOut = 0;
            isContinueBlink = false;
        }
        else
            timerTimeOut += Time.deltaTime;

        if (isBlink)
        {
            blink.renderer.enabled = true;
            // With timeCountDown at 0.6, the blink stays visible about 0.6 s before handleBlink
            // hides it and clears the flags.
            if (timer < timeCountDown)
            {
                timer += Time.deltaTime;
            }
            else
            {
                handleBlink();
            }
        }

    }
    void handleBlink()
    {
        timer = 0;
        blink.renderer.enabled = false;
        isBlink = false;
        isContinueBlink = false;
    }

    public void setTimeOut(float timeout)
    {
        this.timeOut = timeout;
        timerTimeOut = 0;
        isContinueBlink = true;
    }

}
