/*
 * Named list of sprites with a delay between frames, marked serializable.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EvlatroAnim
{
	public string Name;
	public List<Sprite> Sprites;
	public float FrameDelay;
}
