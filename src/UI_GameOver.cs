using UnityEngine;
using TMPro;

public class UI_GameOver : TM_UI_Base
{
    public GameManager theGame;
    public TextMeshProUGUI textScore;
    public TextMeshProUGUI textName;

    string strName = string.Empty;

    void Awake()
    {
        theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    public override void TurnOn()
    {
        base.TurnOn();

        strName = string.Empty;
    }

    public override void Start()
    {/* do nothing */ }

    /// <summary>
    /// The first Update hides the screen, so it starts off. While on, typed characters build the
    /// name and Backspace takes one back; Return with a name sends it up with the score and shows
    /// the leaderboards. Escape is left to GameManager.
    /// </summary>
    public override void Update()
    {
        if (bFirstUpdate)
        {
            bFirstUpdate = false;
            TurnOff();
            return;
        }

        foreach (char c in Input.inputString)
        {
            if (!char.IsControl(c))
            {
                strName += c;
            }
        }
        if (Input.GetKeyDown(KeyCode.Backspace) && strName.Length > 0)
        {
            strName = strName.Substring(0, strName.Length - 1);
        }

        textScore.text = "Score\n" + theGame.Score();
        textName.text = strName;

        if (Input.GetKeyDown(KeyCode.Return) && strName.Length > 0)
        {
            theGame.strPlayerHighScoreName = strName;
            TM_LeaderboardManager.SendUpLeaderboardData(strName, theGame.Score());
            theGame.ChangeGameState(EGameState.leaderboards);
        }
    }

}
