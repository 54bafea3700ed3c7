using UnityEngine;
using System;

/// <summary>
/// Representation of a single leaderboard entry. Could be storing data for a few guys, or one guy with a top score. Contains parsing methods off to the side.
/// </summary>
public class TM_LeaderboardEntry {

	public string strName;
	public int iVal1;
	public int iVal2;
	public string strVal3;

	public int iRank;
	public DateTime time;

	// called when the leaderboard comes in over the wire
	public void FillData(string strData)
	{
		if (string.IsNullOrEmpty(strData) == true)
		{
			return;
		}

		string[] aData = null;
		
		// Pipe-separated rows are split as they are; anything else is treated as comma-separated
		// with quotes stripped.
		if ( strData.Contains("|") == true )
		{
			aData = strData.Split ( new char[] { '|' } );
		}
		else
		{
			strData = strData.Replace ( "\"", string.Empty );
			aData = strData.Split ( new char[] { ',' } );
		}
		
		
		// Fields 0 to 4 are required; a short or malformed row stops parsing silently, keeping the
		// fields set so far.
		try
		{
			this.strName = aData[0];
			this.iVal1 = int.Parse( aData[1] );
			
			if ( string.IsNullOrEmpty( aData[2] ) == false )
			{
				this.iVal2 = int.Parse( aData[2] );
			}
			if ( string.IsNullOrEmpty( aData[3] ) == false )
			{
				this.strVal3 = aData[3];
			}
			this.time = DateTime.Parse( aData[4] );

			// Rank is only read when the row has a sixth field.
			if (aData.Length > 5)
			{
				this.iRank = int.Parse(aData[5]);
			}
		} 
		catch { }
	}
}
