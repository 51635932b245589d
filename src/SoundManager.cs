/*
 * Plays music and sound effects through the AudioSource on one shared manager. The first instance
 * to wake becomes the static instance and, only if the static table is empty, fills it with clips
 * from Resources keyed by the names GetSeName returns. PlaySE looks clips up by those names, while
 * PlayBGM loads its clip by name on every call. All public static methods read instance, so a
 * manager must have woken first.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour
{
	public enum BgmIds
	{
		Title = 1,
		Stage1,
		Stage2,
		Stage3,
		Stage4,
		Stage5,
		Stage6
	};

	public enum SeIds
	{
		Accelarate1 = 1,
		Accelarate2,
		Applause,
		Cannon,
		Coin,
		Countdown1,
		Countdown2,
		Countdown3,
		Explode1,
		Explode2,
		Explode3,
		Explode4,
		Goat1,
		Goat2,
		Goat3,
		Iyopon,
		Man,
		Marker,
		RotateRoom,
		TimeLimit,
		TimeOver,
		Wind,
		Yes
	};

	/// <summary>
	/// Static, so it outlives any one manager; maps each effect name from GetSeName to its loaded
	/// AudioClip.
	/// </summary>
	private static Hashtable ses = new Hashtable();
	/// <summary>
	/// Set by the first manager to run Awake; later managers leave it unchanged while it is still
	/// alive.
	/// </summary>
	private static SoundManager instance;

	//
	// Get instance method
	//
	public static SoundManager GetInstance()
	{
		return instance;
	}

	//
	// Unique method
	//
	void Awake()
	{
		// A second manager returns early, leaving the existing instance and table in place.
		if(instance != null)
		{
			return;
		}
		instance = this;		
		
		// The static table may already be filled by an earlier instance; Hashtable.Add throws on a
		// duplicate key, so loading runs only once.
		if(ses.Count > 0)
		{
			return;
		}

		// set up the dictionary of names of se
		ses.Add(GetSeName(SeIds.Accelarate1), Resources.Load<AudioClip>("se_accelarate1"));
		ses.Add(GetSeName(SeIds.Accelarate2), Resources.Load<AudioClip>("se_accelarate2"));
		ses.Add(GetSeName(SeIds.Applause), Resources.Load<AudioClip>("se_applause"));
		ses.Add(GetSeName(SeIds.Cannon), Resources.Load<AudioClip>("se_cannon"));
		ses.Add(GetSeName(SeIds.Coin), Resources.Load<AudioClip>("se_coin"));
		ses.Add(GetSeName(SeIds.Countdown1), Resources.Load<AudioClip>("se_countdown1"));
		ses.Add(GetSeName(SeIds.Countdown2), Resources.Load<AudioClip>("se_countdown2"));
		ses.Add(GetSeName(SeIds.Countdown3), Resources.Load<AudioClip>("se_countdown3"));
		ses.Add(GetSeName(SeIds.Explode1), Resources.Load<AudioClip>("se_explosion1"));
		ses.Add(GetSeName(SeIds.Explode2), Resources.Load<AudioClip>("se_explosion2"));
		ses.Add(GetSeName(SeIds.Explode3), Resources.Load<AudioClip>("se_explosion3"));
		ses.Add(GetSeName(SeIds.Explode4), Resources.Load<AudioClip>("se_explosion4"));
		ses.Add(GetSeName(SeIds.Goat1), Resources.Load<AudioClip>("se_goat1"));
		ses.Add(GetSeName(SeIds.Goat2), Resources.Load<AudioClip>("se_goat2"));
		ses.Add(GetSeName(SeIds.Goat3), Resources.Load<AudioClip>("se_goat3"));
		ses.Add(GetSeName(SeIds.Iyopon), Resources.Load<AudioClip>("se_iyo"));
		ses.Add(GetSeName(SeIds.Man), Resources.Load<AudioClip>("se_man"));
  		ses.Add(GetSeName(SeIds.Marker), Resources.Load<AudioClip>("se_marker"));
		ses.Add(GetSeName(SeIds.RotateRoom), Resources.Load<AudioClip>("se_rotate_room"));
		ses.Add(GetSeName(SeIds.TimeLimit), Resources.Load<AudioClip>("se_timelimit"));
		ses.Add(GetSeName(SeIds.TimeOver), Resources.Load<AudioClip>("se_timeover"));
		ses.Add(GetSeName(SeIds.Wind), Resources.Load<AudioClip>("se_wind"));
		ses.Add(GetSeName(SeIds.Yes), Resources.Load<AudioClip>("se_yes"));
	}

	//
	// Funtion to convert an enum element into the string
	//
	private static string GetBgmName(BgmIds bgmId)
	{
		// Maps a track id to its resource name under Resources.
		switch(bgmId)
		{
		case BgmIds.Title: return "bgm_title";
		case BgmIds.Stage1: return "bgm_stage1";
		case BgmIds.Stage2: return "bgm_stage2";
		case BgmIds.Stage3: return "bgm_stage3";
		case BgmIds.Stage4: return "bgm_stage4";
		case BgmIds.Stage5: return "bgm_stage5";
		case BgmIds.Stage6: return "bgm_stage6";
		default: return string.Empty;
		}
	}
	
	/// <summary>
	/// Each name returned here needs a matching Add in Awake for PlaySE to find its clip.
	/// </summary>
	private static string GetSeName(SeIds seId)
	{
		switch(seId)
		{
		case SeIds.Accelarate1: return "se_accelarate1";
		case SeIds.Accelarate2: return "se_accelarate2";
		case SeIds.Applause: return "se_applause";
		case SeIds.Cannon: return "se_cannon";
		case SeIds.Coin: return "se_coin";
		case SeIds.Countdown1: return "se_countdown1";
		case SeIds.Countdown2: return "se_countdown2";
		case SeIds.Countdown3: return "se_countdown3";
		case SeIds.Explode1: return "se_explosion1";
		case SeIds.Explode2: return "se_explosion2";
		case SeIds.Explode3: return "se_explosion3";
		case SeIds.Explode4: return "se_explosion4";
		case SeIds.Goat1: return "se_goat1";
		case SeIds.Goat2: return "se_goat2";
		case SeIds.Goat3: return "se_goat3";
		case SeIds.Iyopon: return "se_iyo";
		case SeIds.Man: return "se_man";
		case SeIds.Marker: return "se_marker";
		case SeIds.RotateRoom: return "se_rotate_room";
		case SeIds.TimeLimit: return "se_timelimit";
		case SeIds.TimeOver: return "se_timeover";
		case SeIds.Wind: return "se_wind";
		case SeIds.Yes: return "se_yes";
		default: return string.Empty;
		}
	}

	//
	// Public static method
	//
	public static void PlayBGM(BgmIds bgmId)
	{
		// Loads the clip fresh on each call and replaces whatever was playing, looping it until
		// paused or replaced.
		AudioSource audioSource = instance.audio;
		audioSource.clip = Resources.Load<AudioClip>(GetBgmName(bgmId));
		audioSource.loop = true;
		audioSource.Play();
	}

	public static void PauseBGM()
	{
		GetInstance().audio.Pause();
	}

	public static void ResumeBGM()
	{
		GetInstance().audio.Play();	// Using Play() when the status is 'Pause', it works same as UnPause()
	}

	public static void PlaySE(SeIds seId)
	{
		// Looks up the preloaded clip by name rather than loading it, so it depends on Awake
		// having filled the table.
		GetInstance().audio.PlayOneShot(ses[GetSeName(seId)] as AudioClip);
	}
}
