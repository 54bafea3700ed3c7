/*
 * A how-to-play screen that hides itself on its first update and, each time it is turned on,
 * counts a one-second delay down.
 */
using UnityEngine;

public class UI_HowToPlay : TM_UI_Base
{
    public GameManager theGame;
    public float fDelayBeforeNextScreen;

    void Awake()
    {
        theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    public override void TurnOn()
    {
        base.TurnOn();

        fDelayBeforeNextScreen = 1f;
    }


    public override void Start()
    {/* do nothing */ }

    public override void Update()
    {
        if (bFirstUpdate)
        {
            bFirstUpdate = false;
            TurnOff();
            return;
        }

        // The countdown stops once the value goes below zero; the field is public so other code
        // can read it.
        if (fDelayBeforeNextScreen >= 0f)
        {
            fDelayBeforeNextScreen -= Time.deltaTime;
        }

    }

}
