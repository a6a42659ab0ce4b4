/*
 * Plays the game's music and sounds. Made on first use on its own object that survives scene
 * loads, with one AudioSource for the music and one for the sounds. A clip is loaded by name from
 * Resources/Sound and cached; a name with no clip plays nothing. The two mute switches are kept
 * in PlayerPrefs, so the settings screen finds them as they were left. Muting the music stops it;
 * unmuting starts the last music asked for again.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
	static AudioManager _mIns;

	public static AudioManager mIns
	{
		get
		{
			if (_mIns == null)
			{
				_mIns = new GameObject("AudioManager").AddComponent<AudioManager>();
				_mIns.Init();
			}
			return _mIns;
		}
	}

	public bool bMuteMusic;
	public bool bMuteSound;

	private AudioSource musicSource;
	private AudioSource soundSource;
	private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	void Awake()
	{
		_mIns = this;
		Init();
	}

	/// <summary>
	/// Runs once, from Awake or from mIns when that is asked for before Awake has run.
	/// </summary>
	void Init()
	{
		if (musicSource != null)
			return;
		DontDestroyOnLoad(gameObject);
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.playOnAwake = false;
		soundSource = gameObject.AddComponent<AudioSource>();
		soundSource.playOnAwake = false;
		bMuteMusic = PlayerPrefs.GetString("MuteMusic", "0") == "1";
		bMuteSound = PlayerPrefs.GetString("MuteSound", "0") == "1";
	}

	public void PlayMusic(ESoundName name, bool loop)
	{
		musicSource.loop = loop;
		musicSource.Stop();
		musicSource.clip = GetClip(name.ToString());
		if (!bMuteMusic && musicSource.clip != null)
		{
			musicSource.Play();
		}
	}

	public void PlaySound(ESoundName name)
	{
		PlaySound(name.ToString());
	}

	public void PlaySound(string name)
	{
		if (bMuteSound || string.IsNullOrEmpty(name))
			return;
		AudioClip clip = GetClip(name);
		if (clip != null)
		{
			soundSource.PlayOneShot(clip);
		}
	}

	/// <summary>
	/// Plays a unit's own clip on its own source.
	/// </summary>
	public void PlaySound(AudioClip clip, AudioSource source)
	{
		if (bMuteSound || clip == null || source == null)
			return;
		source.PlayOneShot(clip);
	}

	public void SetMusicMute(bool mute)
	{
		bMuteMusic = mute;
		PlayerPrefs.SetString("MuteMusic", mute ? "1" : "0");
		if (mute)
		{
			musicSource.Stop();
		}
		else if (musicSource.clip != null && !musicSource.isPlaying)
		{
			musicSource.Play();
		}
	}

	public void SetSoundMute(bool mute)
	{
		bMuteSound = mute;
		PlayerPrefs.SetString("MuteSound", mute ? "1" : "0");
		if (mute)
		{
			soundSource.Stop();
		}
	}

	AudioClip GetClip(string name)
	{
		AudioClip clip;
		if (!clips.TryGetValue(name, out clip))
		{
			clip = Resources.Load("Sound/" + name) as AudioClip;
			clips[name] = clip;
		}
		return clip;
	}
}
