/*
 * In-game HUD that draws the countdown, score and form hints, and ends the game when the displayed
 * time reaches zero. The displayed time counts down by itself and is steered toward
 * GameManager.TimeRemaining each frame. After the real time is raised, it climbs at a net 5 s per
 * second in cyan; after a cut, it falls at a net 5 s per second in red. In both cases the adjust
 * text is shown. Otherwise its colour follows the game's danger level, and at 15 seconds or less
 * it pulses in size.
 */
using UnityEngine;
using TMPro;

public class UI_Main : TM_UI_Base
{

    public TextMeshProUGUI textTimer;
    public TextMeshProUGUI textScore;
    public TextMeshProUGUI textShape;
    public TextMeshProUGUI textWisdom;
    public TextMeshProUGUI textTimerAdjust;
    
    /// <summary>
    /// The time shown on screen, which can lag the real remaining time while catching up.
    /// </summary>
    float fTimeDisplay;

    public GameManager theGame;

    [HideInInspector]
    public float fPostTutorialLastTipTimer = 0;

	void Awake ()
    {
        theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    public override void Start()
    {
    }

    public void SetDisplayTime(float fTime)
    {
        fTimeDisplay = fTime;
    }

    public override void Update()
    {
        if (bFirstUpdate)
        {
            bFirstUpdate = false;
            TurnOff();
            return;
        }

        float fScreenWidth = Screen.width;
        float fScreenHeight = Screen.height;

        int iDangerQuotient = theGame.GetGameDangerQuotient();

        // The normal countdown is applied first; the catch-up below adds to or subtracts from it.
        fTimeDisplay -= Time.deltaTime;

        textTimerAdjust.enabled = false;

        float timeCheck = theGame.TimeRemaining();
        // Positive when the display shows more time than remains. It is measured once, so at most
        // one of the two branches runs per frame.
        float fDelta = fTimeDisplay - timeCheck;
        bool bRecolorRunningTimer = true;
        // if we're ahead of where we need to be:
        if (fDelta < 0f)
        {
            // slowly crank display timer up
            fTimeDisplay += Time.deltaTime * 6f;

            // if we've hit display:
            if (fTimeDisplay >= timeCheck)
            {
                // make sure displayed time is actual time
                fTimeDisplay = timeCheck;
            }
            else
            {
                // Still catching up, so the running-timer recolouring below is skipped this frame.
                textTimer.color = Color.cyan;
                bRecolorRunningTimer = false;
                textTimerAdjust.enabled = true;
                textTimerAdjust.color = Color.cyan;
            }
        }
        // Example: display 30 and real 20 give delta 10. The display then drops by a net 5 per
        // second in red until it is within 0.1 of the real time, then snaps to it.
        if (fDelta > 0f)
        {
            // slowly crank display timer down
            fTimeDisplay -= Time.deltaTime * 4f;

            // if we've hit display:
            if (fTimeDisplay <= timeCheck + 0.1f)
            {
                // make sure displayed time is actual time
                fTimeDisplay = timeCheck;
            }
            else
            {
                // color red!!
                textTimer.color = Color.red;
                // The 0.1 tolerance lets the display snap rather than dip below the real time.
                bRecolorRunningTimer = false;
                textTimerAdjust.enabled = true;
                textTimerAdjust.color = Color.red;
            }
        }

        textTimer.enabled = !theGame.bTutorialMode;
        textTimer.text = fTimeDisplay.ToString("0.00");

        if (bRecolorRunningTimer)
        {
            // Levels 1 to 4 map to white, yellow, orange and red; any other value keeps the
            // previous colour.
            switch (iDangerQuotient)
            {
                case 1:
                    textTimer.color = Color.white;
                    break;
                case 2:
                    textTimer.color = Color.yellow;
                    break;
                case 3:
                    textTimer.color = new Color(1f, 165f / 255f, 0f);
                    break;
                case 4:
                    textTimer.color = Color.red;
                    break;
            }

            // make clock BOLD
            if (fTimeDisplay <= 15f)
            {
                // The scale swings between 1.0 and 1.5 about once per second.
                float fGlowyScale = 1.25f + 0.25f * Mathf.Sin(Time.time * 6.28f);

                textTimer.transform.localScale = new Vector3(fGlowyScale, fGlowyScale, fGlowyScale);
            }
            else
            {
                textTimer.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        // update score text
        textScore.text = "Score\n" + theGame.Score();


        // Tutorial hints come first. After the tutorial, the final tip shows while
        // fPostTutorialLastTipTimer is above zero; after that, the hints are blank.
        if (theGame.bTutorialMode)
        {
            if (theGame.bStartGameAssembly)
            {
                textShape.text = "COLLECT SHAPES";
                textWisdom.text = "Shift from ground to air forms";
            }
            else
            {

                // A form other than triangle or square leaves the previous hint text.
                switch (theGame.thePlayer.currentForm)
                {
                    case EShipForm.triangle:
                        textShape.text = "JET";
                        textWisdom.text = theGame.GetJetWisdom();
                        break;
                    case EShipForm.square:
                        textShape.text = "TANK";
                        textWisdom.text = theGame.GetTankWisdom();
                        break;
                }
            }
        }
        else if(fPostTutorialLastTipTimer > 0f)
        {
            textShape.text = "CHASE LOOT";
            textWisdom.text = "Fight for points\nWatch the clock\nChange forms to hit foes";

            // Counts the final-tip display time down while it is shown.
            fPostTutorialLastTipTimer -= Time.deltaTime;
        }
        else
        {
            textShape.text = string.Empty;
            textWisdom.text = string.Empty;
        }
         


        // The displayed time is checked on every Update, so GameOver is called again on later
        // frames while this screen stays on and the value stays at or below zero.
        if (fTimeDisplay <= 0f)
        {
            theGame.GameOver();
        }
    }

    public void SetTimerAdjustText(string strText)
    {
        textTimerAdjust.text = strText;
    }

}
