#region Includes
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
#endregion

/// <summary>
/// Grabs data from web services to show in the game. Also contains some delegates for when the leaderboard dirty flag has been flipped.
/// Dreamlo seems great :D http://dreamlo.com/#API_add
/// </summary>
public class TM_LeaderboardManager : MonoBehaviour
{
    #region Properties
    /// <summary>
    /// Inserted into every dreamlo URL, so SetDreamloURLBase must run before any request.
    /// </summary>
    static string						strDreamloURLBase;

	/// <summary>
	/// True while a send or fetch coroutine is waiting on a request.
	/// </summary>
	static bool							_bWaitingForLeaderboards = false;
    #endregion

    public static List<TM_LeaderboardEntry> top100LeaderboardEntries;
    public static List<TM_LeaderboardEntry> nearPlayerLeaderboardEntries;

    /// <summary>
    /// -1 means no score has been submitted yet.
    /// </summary>
    int									iMostRecentLeaderboardRank	= -1;
    string								strMostRecentURLReadyPlayerName;

    // how many ranks above theuser to show
    int									iRangeAbovePlayerRank = 5;
    // how many entries to request from server. For example, if rank range above player is 5 and num entributes is 15, the in-game leaderboard will be Rank-5, Rank-4, Rank-3 ... Rank+8, Rank+9.
    int									iNumEntriesToReceiveForPlayerCentricQuery = 15;

    static List<System.Action>			onLeaderboardDirtyFunctions;

    #region Public Functions
    public static void SetDreamloURLBase(string strBase)
	{
		strDreamloURLBase = strBase;
	}

    public static bool bWaitingForLeaderboards
    {
        get { return _bWaitingForLeaderboards; }
    }

	static void Awake()
    {
        top100LeaderboardEntries = new List<TM_LeaderboardEntry>();
        nearPlayerLeaderboardEntries = new List<TM_LeaderboardEntry>();
        onLeaderboardDirtyFunctions = new List<System.Action>();
    }

    // lazy instantiation because we need to create a game object to run coroutines off of
    static TM_LeaderboardManager _instance; // probably not thread safe
    /// <summary>
    /// Coroutines need a live MonoBehaviour, so this reuses one from the scene or creates a
    /// GameObject to host it.
    /// </summary>
    static TM_LeaderboardManager Instance 
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TM_LeaderboardManager>();
                if (_instance != null)
                {
                    return _instance;
                }

                GameObject go = new GameObject("TM_LeaderboardManager");
                _instance = go.AddComponent<TM_LeaderboardManager>();
            }

            return _instance;
        }
    }



    public static void AddOnLeaderboardDirtyFunction(System.Action func)
    {
        AddActionToListInternal(ref onLeaderboardDirtyFunctions, func);
    }

    /// <summary>
    /// Passed by ref so a null list can be created in place; duplicate delegates are ignored.
    /// </summary>
    static void AddActionToListInternal(ref List<System.Action> myList, System.Action func)
    {
        if (myList == null)
        {
            myList = new List<System.Action>();
        }

        if (!myList.Contains(func))
        {
            myList.Add(func);
        }
    }

    /// <summary>
    /// Parses one reply row only for its rank, which stays 0 if the row has no rank or fails to
    /// parse.
    /// </summary>
    int GetRankFromSingleEntry(string strData)
    {
        TM_LeaderboardEntry entry = new TM_LeaderboardEntry();
        entry.FillData(strData);
        return entry.iRank;
    }

    public static void SendUpLeaderboardData(string strName, int val1, int val2 = 0, string strVal3 = null)
    {
        SendUpLeaderboardData(new TM_LeaderboardEntry()
        {
            strName = strName,
            iVal1 = val1,
            iVal2 = val2,
            strVal3 = strVal3
        });
    }

    /// <summary>
    /// Static entry points go through Instance so the coroutine has a host object.
    /// </summary>
    public static void SendUpLeaderboardData(TM_LeaderboardEntry le)
    {
        Instance.SendLeaderboardEntryInternal(le);
    }

    void SendLeaderboardEntryInternal(TM_LeaderboardEntry le)
    {
        StartCoroutine(SendLeaderboardEntry(le));
    }

    /// <summary>
    /// Order matters: post the score, take the rank from the reply, then refresh both lists around
    /// that rank.
    /// </summary>
    IEnumerator SendLeaderboardEntry(TM_LeaderboardEntry le)
    {
        _bWaitingForLeaderboards = true;

        strMostRecentURLReadyPlayerName = le.strName;

        string fixedVal3 = le.strVal3;

        if (!string.IsNullOrEmpty(strMostRecentURLReadyPlayerName))
        {
            // Escaped as one path segment; the escaped name is also reused later in the pipe-get URL.
            strMostRecentURLReadyPlayerName = System.Uri.EscapeDataString(strMostRecentURLReadyPlayerName);
        }

        // Shape is .../add-pipe/name/val1/val2, with /val3 appended only when present.
        StringBuilder urlBuilder = new StringBuilder("http://dreamlo.com/lb/" + strDreamloURLBase + "/add-pipe/" + strMostRecentURLReadyPlayerName + "/" + le.iVal1.ToString() + "/" + le.iVal2.ToString());

        if (!string.IsNullOrEmpty(fixedVal3))
        {
            fixedVal3 = System.Uri.EscapeDataString(fixedVal3);
            urlBuilder.Append("/" + fixedVal3);
        }

        // UnityWWW download from our highscore URL
        WWW www = new WWW(urlBuilder.ToString());

        // yield instruction - wait until the download is done
        yield return www;

        // get the result string
        iMostRecentLeaderboardRank = GetRankFromSingleEntry(www.text);

        _bWaitingForLeaderboards = false;

        // The flag was just cleared, but the refresh coroutine sets it again straight away.
        StartCoroutine(GetLeaderboardsFromWebCoroutine());
    }


    public static void GetLeaderboardsFromWeb()
    {
        Instance.GetLeaderboardsFromWebInternal();
    }

    void GetLeaderboardsFromWebInternal()
    {
        StartCoroutine(GetLeaderboardsFromWebCoroutine());
    }

    public IEnumerator GetLeaderboardsFromWebCoroutine()
    {
        _bWaitingForLeaderboards = true;

        // =============================================================
        // request top 100

        string url = "http://dreamlo.com/lb/" + strDreamloURLBase + "/pipe/";

        // UnityWWW download from our highscore URL
        WWW www = new WWW(url);

        // yield instruction - wait until the download is done
        yield return www;

        string strResults = www.text;

        Debug.Log("The internet says: " + strResults);

        // parse the resulting string
        FillLeaderboardDataFromString(strResults, ref top100LeaderboardEntries, 1);

        Debug.Log("My list is now " + top100LeaderboardEntries.Count + " big.");


        // =============================================================
        // If the player has just submitted a leaderboard, get the player's rank. 
        // We'll later extrapolate a range of leaderboard entries centered around this player's rank.

        if (iMostRecentLeaderboardRank == -1 &&
            !string.IsNullOrEmpty(strMostRecentURLReadyPlayerName))
        {
            url = "http://dreamlo.com/lb/" + strDreamloURLBase + "/pipe-get/" + strMostRecentURLReadyPlayerName;

            www = new WWW(url);
            yield return www;
            if (www.text != null)
            {
                iMostRecentLeaderboardRank = GetRankFromSingleEntry(www.text);
                Debug.Log("and " + strMostRecentURLReadyPlayerName + " is ranked " + iMostRecentLeaderboardRank);
            }
            else
            {
                Debug.Log("..." + "but " + strMostRecentURLReadyPlayerName + " isn't on the high score list!?");
            }
        }
        else
        {
            Debug.Log("But there was no high score name...");
        }


        // =============================================================
        // request our player-centric high scores

        int iStartVal = iMostRecentLeaderboardRank - iRangeAbovePlayerRank;
        
        // Clamped so players near the top still request from offset 0; rank 3 with range 5 gives
        // -2, then 0.
        if ( iStartVal < 0 )
        {
            iStartVal = 0;
        }

        // Asks for iNumEntriesToReceiveForPlayerCentricQuery rows from offset iStartVal; rank 12
        // with range 5 requests offsets 7 to 21.
        url = "http://dreamlo.com/lb/" + strDreamloURLBase + "/pipe/" + iStartVal + "/" + iNumEntriesToReceiveForPlayerCentricQuery;

        // UnityWWW download from our highscore URL
        www = new WWW(url);

        // yield instruction - wait until the download is done
        yield return www;

        strResults = www.text;

        Debug.Log("The internet says: " + strResults);

        // parse the resulting string
        FillLeaderboardDataFromString(strResults, ref nearPlayerLeaderboardEntries, iStartVal + 1);

        Debug.Log("My list is now " + nearPlayerLeaderboardEntries.Count + " big.");

        _bWaitingForLeaderboards = false;

        // Listeners fire only after both lists have been replaced and the waiting flag is cleared.
        if (onLeaderboardDirtyFunctions != null)
        {
            for (int i = 0; i < onLeaderboardDirtyFunctions.Count; ++i)
            {
                System.Action func = onLeaderboardDirtyFunctions[i];
                func();
            }
        }
    }

	/// <summary>
	/// iFirstRank turns zero-based offsets into ranks; offset 7 makes the first row rank 8.
	/// </summary>
	void FillLeaderboardDataFromString(string strData, ref List<TM_LeaderboardEntry> entryList, int iFirstRank)
	{
		string[] aLeaderboards = strData.Split(new char[] { '\n' });
		
		// The piece after the last newline is never parsed; an empty reply gives zero entries.
		int iNum = aLeaderboards.Length-1;
		
		// The list is refilled in place (made only the first time), so anyone holding it sees the
		// new data.
		entryList = entryList ?? new List<TM_LeaderboardEntry>();
		entryList.Clear();
		
		for (int i = 0; i < iNum; ++i)
		{
			TM_LeaderboardEntry thisEntry = new TM_LeaderboardEntry();
			thisEntry.FillData(aLeaderboards[i]);
			// Rank comes from position and overrides any rank parsed from the row.
			thisEntry.iRank = i + iFirstRank;

			entryList.Add(thisEntry);
		}
	}

    #endregion
}
