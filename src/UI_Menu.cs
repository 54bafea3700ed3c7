/*
 * Menu screen that finds the GameManager on wake and only clears its first-update flag, without
 * hiding itself as the other screens do.
 */
using UnityEngine;

public class UI_Menu : TM_UI_Base
{

    public GameManager theGame;
    // Use this for initialization

    void Awake()
    {
        theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    public override void TurnOn()
    {
        base.TurnOn();
    }

    public override void Start()
    {
    }

    public override void Update()
    {
        if (bFirstUpdate)
        {
            bFirstUpdate = false;


        }
    }
}
