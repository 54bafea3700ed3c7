using UnityEngine;

/// <summary>
/// Plays one-shot sound effects at the SFX volume. A lazily found or created instance holds the
/// shared AudioSource; a null clip or source plays nothing.
/// </summary>
public class TM_AudioManager : MonoBehaviour {

	public float SFXVolume = 1.0f;

	AudioSource mySource;

	static TM_AudioManager _instance; // probably not thread safe
	static TM_AudioManager Instance // lazy instantiation
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<TM_AudioManager>();
				if (_instance != null)
				{
					return _instance;
				}

				GameObject go = new GameObject("TM_AudioManager");
				_instance = go.AddComponent<TM_AudioManager>();
			}

			return _instance;
		}
	}

	void Awake()
	{
		mySource = GetComponent<AudioSource>();
		if (mySource == null)
		{
			mySource = gameObject.AddComponent<AudioSource>();
		}
	}

	public static float GetSFXVolume()
	{
		return Instance.SFXVolume;
	}

	public static void PlayClip(AudioClip clip)
	{
		if (clip == null)
		{
			return;
		}
		PlayClip(clip, Instance.mySource);
	}

	public static void PlayClip(AudioClip clip, AudioSource source)
	{
		if (clip == null || source == null)
		{
			return;
		}
		source.PlayOneShot(clip, GetSFXVolume());
	}
}
