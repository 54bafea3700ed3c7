/*
 * Leaderboard screen that shows a page of up to iMaxDisplay entries from either the manager's top
 * list or its near-player list. Turning it on selects the top list, registers for the manager's
 * dirty notice and requests fresh data from the web. Button handlers switch lists, page through
 * the top list, or exit to the attract screen. While data is dirty, Update shows a loading label
 * until the manager stops waiting, then rebuilds the page on reused row objects and pulses the row
 * whose name matches the player's high-score name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using TMPro;


public class UI_Leaderboards : TM_UI_Base
{
    public GameObject prefab_RankEntry;
    public GameObject FirstLeaderboardEntryAnchor;
    public Canvas myCanvas;

    public float fSpaceBetweenEntries;

    /// <summary>
    /// Row objects by on-screen slot, created on first use and reused. The array is sized to
    /// iMaxDisplay on the first Update, so a later change to iMaxDisplay does not resize it.
    /// </summary>
    GameObject[] rankEntries;

    public ELeaderboardState state;

    public List<TM_LeaderboardEntry> currentLeaderboardEntries;
    
    bool bLeaderboardsDirty;

    public Button button_TopScore;
    public Button button_PlayerScore;

    public TextMeshProUGUI text_Loading;

    public int iPlayerRankOnLeaderboards;

    public int iMaxDisplay = 15;
    /// <summary>
    /// Index into the current list of the first row shown.
    /// </summary>
    public int iCurrentFirstEntry;

    TextMeshProUGUI glowyText_name;
    TextMeshProUGUI glowyText_rank;
    TextMeshProUGUI glowyText_score;

    GameManager theGame;
    /// <summary>
    /// Pulse phase kept in the range 0 to 1, completing a cycle every two seconds.
    /// </summary>
    float fGlowyTimeIndex;

    public AudioClip clip_click;
    void Awake()
    {
        theGame = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void TurnOn()
    {
        base.TurnOn();

        currentLeaderboardEntries = TM_LeaderboardManager.top100LeaderboardEntries;
        state = ELeaderboardState.show_top_10;
        // The manager calls TellUIAboutDirt when its data changes, which makes the next Update
        // rebuild the page.
        TM_LeaderboardManager.AddOnLeaderboardDirtyFunction(TellUIAboutDirt);

        TM_LeaderboardManager.GetLeaderboardsFromWeb();
    }

    public void OnClick_ShowTopScores()
    {
        currentLeaderboardEntries = TM_LeaderboardManager.top100LeaderboardEntries;
        state = ELeaderboardState.show_top_10;
        bLeaderboardsDirty = true;

        button_TopScore.GetComponentInChildren<TextMeshProUGUI>().color = Color.yellow;
        button_PlayerScore.GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
        TM_AudioManager.PlayClip(clip_click);

    }

    public void OnClick_ShowPlayerScores()
    {
        currentLeaderboardEntries = TM_LeaderboardManager.nearPlayerLeaderboardEntries;
        state = ELeaderboardState.show_player_rank;
        // The near-player list always starts at its first entry; Back and Forward only page in the
        // top-list state.
        iCurrentFirstEntry = 0;
        bLeaderboardsDirty = true;

        button_TopScore.GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
        button_PlayerScore.GetComponentInChildren<TextMeshProUGUI>().color = Color.yellow;

        TM_AudioManager.PlayClip(clip_click);

    }

    public void OnClick_Back()
    {
        if (state == ELeaderboardState.show_top_10)
        {
            // Steps back one page, clamped at 0.
            iCurrentFirstEntry -= iMaxDisplay;
            if (iCurrentFirstEntry < 0)
                iCurrentFirstEntry = 0;

            SetLeaderboardsDirty();
            TM_AudioManager.PlayClip(clip_click);

        }
    }

    public void OnClick_Forward()
    {
        if (state == ELeaderboardState.show_top_10)
        {
            iCurrentFirstEntry += iMaxDisplay;
            // The clamp keeps the last page full. With 100 entries and 15 per page, pages start at
            // 0, 15 … 75, then 90 clamps to 85, showing entries 85 to 99. A list shorter than a
            // page gives a negative start, which UpdateLeaderboards resets to 0.
            if (iCurrentFirstEntry > currentLeaderboardEntries.Count - iMaxDisplay)
                iCurrentFirstEntry = currentLeaderboardEntries.Count - iMaxDisplay;

            SetLeaderboardsDirty();
            TM_AudioManager.PlayClip(clip_click);

        }

    }

    public void OnClick_Exit()
    {
        TurnOff();
        theGame.ChangeGameState(EGameState.attract_screen);
        TM_AudioManager.PlayClip(clip_click);
    }

    public override void Update()
    {
        // The phase advances by half a second per second and wraps back below 1.
        fGlowyTimeIndex += Time.deltaTime * 0.5f;
        if (fGlowyTimeIndex > 1f)
            fGlowyTimeIndex--;

        if (rankEntries == null)
        {
            // Created lazily here, at the current iMaxDisplay size.
            rankEntries = new GameObject[iMaxDisplay];
        }
        // Hides the screen on the first update but, unlike the other screens, carries on with the
        // rest of this frame.
        if (bFirstUpdate)
        {
           TurnOff();
           bFirstUpdate = false;
        }
        // if the data is dirty
        if (bLeaderboardsDirty)
        {
            // The rebuild is deferred while a request is pending; the dirty flag stays set, so it
            // runs on the first frame after the data arrives.
            if (!TM_LeaderboardManager.bWaitingForLeaderboards)
            {
                text_Loading.gameObject.SetActive(false);
                UpdateLeaderboards();
            }
            else
            {
                text_Loading.gameObject.SetActive(true);
            }
        }

        if (glowyText_name != null)
        {
            // The red channel swings between 0.7 and 0.9; green and blue stay at zero.
            Color col = new Color(0.8f + Mathf.Sin(fGlowyTimeIndex * 6.28f) * 0.1f, 0f, 0f);
            glowyText_name.color = col;
            glowyText_rank.color = col;
            glowyText_score.color = col;
        }
    }

    // sets leaderboards dirty.
    public void TellUIAboutDirt()
    {
        bLeaderboardsDirty = true;
    }


    public void UpdateLeaderboards()
    {
        // can't update if we don't have data.
        if (currentLeaderboardEntries == null)
        {
            // With no list yet, this picks the top list and returns with the dirty flag still set,
            // so the next Update tries again.
            currentLeaderboardEntries = TM_LeaderboardManager.top100LeaderboardEntries;
            Debug.Log("CurrentLeaderboardEntries is " + currentLeaderboardEntries);
            return;
        }
        // clear last highlight
        if (glowyText_name != null)
        {
            // Resets the old highlight to white before a new one is chosen.
            Color col = Color.white;
            glowyText_name.color = col;
            glowyText_rank.color = col;
            glowyText_score.color = col;
        }

        glowyText_name = null;
        glowyText_rank = null;
        glowyText_score = null;

        // make sure we're diplspaying all the tinnes.
        if (iCurrentFirstEntry > currentLeaderboardEntries.Count)
        {
            // Only fires when the start is past the list's end: a start of 90 in a list of 20
            // becomes 5. A list shorter than a page goes negative here and is clamped to 0 below.
            iCurrentFirstEntry = currentLeaderboardEntries.Count - iMaxDisplay;
        }

        if(iCurrentFirstEntry < 0)
        {
            iCurrentFirstEntry = 0;
        }

        float fStartX = FirstLeaderboardEntryAnchor.transform.position.x;

        int iNumDisplayed = 0;
        Debug.Log("Updating leaderboards! Starting at pos " + iCurrentFirstEntry + " with " + currentLeaderboardEntries.Count + " entries.");
        // Stops at whichever ends first, the page or the list.
        for (int i = iCurrentFirstEntry; i < iCurrentFirstEntry + iMaxDisplay && i < currentLeaderboardEntries.Count; i++)
        {
            GameObject rankEntry = rankEntries[iNumDisplayed];

            // if this entry is currently empty:
            if (rankEntry == null)
            {
                // create a new one.
                rankEntry = Instantiate(prefab_RankEntry);
                rankEntries[iNumDisplayed] = rankEntry;
                // The row is parented to the canvas before it is positioned.
                rankEntry.transform.parent = myCanvas.transform;
            }

            // move it to ... uh ... this position
            Vector3 vEntryPosition = FirstLeaderboardEntryAnchor.transform.position;
            // Rows stack downward from the anchor, one spacing per slot.
            vEntryPosition.y -= iNumDisplayed * fSpaceBetweenEntries;

            rankEntry.transform.position = vEntryPosition;

            // and get its children to display text.
            TextMeshProUGUI nameText = rankEntry.transform.FindChild("Text_Name").gameObject.GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI rankText = rankEntry.transform.FindChild("Text_Rank").gameObject.GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI scoreText = rankEntry.transform.FindChild("Text_Score").gameObject.GetComponent<TextMeshProUGUI>();

            rankText.text = currentLeaderboardEntries[i].iRank.ToString();
            scoreText.text = currentLeaderboardEntries[i].iVal1.ToString();
            nameText.text = currentLeaderboardEntries[i].strName;

            // highlight text if it's player's last score
            if (nameText.text == theGame.strPlayerHighScoreName)
            {
                // Matched by name, so if several rows share the name, the last one shown gets the
                // highlight.
                glowyText_name = nameText;
                glowyText_rank = rankText;
                glowyText_score = scoreText;
            }

            iNumDisplayed++;
        }

        // erase any empty rank entries.
        for(int i = iNumDisplayed; i < rankEntries.Count(); ++i)
        {
            // Slots left over from a longer earlier page keep their objects but have their text
            // blanked.
            GameObject rankEntry = rankEntries[i];
            if (rankEntry == null)
                continue;

            TextMeshProUGUI nameText = rankEntry.transform.FindChild("Text_Name").gameObject.GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI rankText = rankEntry.transform.FindChild("Text_Rank").gameObject.GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI scoreText = rankEntry.transform.FindChild("Text_Score").gameObject.GetComponent<TextMeshProUGUI>();
            
            rankText.text = null;
            scoreText.text = null;
            nameText.text = null;
        }
        // Cleared only after a full rebuild, never on the early return above.
        bLeaderboardsDirty = false;

    }

    public void SetLeaderboardsDirty()
    {
        bLeaderboardsDirty = true;
    }

}
