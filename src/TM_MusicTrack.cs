/*
 * Named audio clip with a flag saying whether it should loop.
 */
using UnityEngine;

public class TM_MusicTrack
{
	public string strName;
	public AudioClip music;
	public bool bShouldLoop;
}
