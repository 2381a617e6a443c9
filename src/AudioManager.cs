/*
 * Plays sound effects on eight child AudioSources and crossfades between two looping background
 * themes. Awake caches the sources and Start subscribes to camera mode changes. Until Initialize
 * starts the surface theme, mode changes are only recorded. Each effect type maps by index to a
 * resource name and a channel, so effects that share a channel cut each other off. Switching to
 * the soil theme disables channel 1, so Play ignores the effects routed there until the surface
 * theme re-enables it.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class AudioManager : MonoBehaviour {
	/// <summary>
	/// Each value indexes both SoundFileNameArray and SoundChannel, so a new entry must be added at
	/// the same position in both arrays.
	/// </summary>
	public enum ESFXType {
		NewBody,
		OpenMouth,
		CloseMouth,
		EatFood,
		FoodHitBody,
		BombFly,
		BombHead,
		BombBody,
		LevelUpTwist,
		GrowBody,
		BribelixDropToPot,
		BribelixJumpFromPot,
		ButtonCommon,
		StarFly,
		StarAte,
		GemSpend,
		GemCollect,
		Bucket,
		CameraShot,
		intro4,
		PowerFly,
		PowerAte,
		MAX
	}
	private const float SURFACE_SOIL_FADE_DURATION = 0.2f;
	private const string SOUND_PATH = "Audio/Sound/";
	private const int MAX_CHANNEL = 8;
	public AudioListener audioListener;

	/// <summary>
	/// These are in ESFXType order; for example, EatFood (3) loads Audio/Sound/SFX_BribelixEat.
	/// </summary>
	private string[] SoundFileNameArray  = new string[]{
		"sfx_newbody",
		"SFX_BribelixOpen",
		"SFX_BribelixClose",
		"SFX_BribelixEat",
		"SFX_FoodHit",
		"SFX_BombFly",
		"SFX_BribelixHeadExplode",
		"SFX_BribelixBodyExplode",
		"SFX_BribelixLevel",
		"SFX_BribelixGrow",
		"SFX_BribelixDrop",
		"SFX_PotJump",
		"SFX_Button",
		"SFX_StarFly",
		"SFX_StarAte",
		"SFX_GemSpend",
		"SFX_GemCollect",
		"SFX_Bucket" ,
		"SFX_Camera" ,
		"SFX_Intro4",
		"SFX_PowerFly",
		"SFX_PowerAte"
	};
	/// <summary>
	/// This array is in ESFXType order. OpenMouth and CloseMouth share channel 0, so playing one
	/// stops the other.
	/// </summary>
	private int[] SoundChannel  = new int[]{
		3, //NewBody,
		0, //OpenMouth,
		0, //CloseMouth,
		1, //EatFood,
		1, //FoodHitBody,
		2, //BombFly,
		2, //BombHead,
		3, //BombBody,
		3, //LevelUpTwist,
		4, //GrowBody,
		5, //BribelixDropToPot,
		5, //BribelixJumpFromPot,
		5, //ButtonCommon,
		6, //StarFly,
		2, //StarAte,
		2, //GemSpend,
		6, //GemCollect,
		6 ,//Bucket,
		6 ,//CameraShot,
		6 ,//intro4,
		6, //PowerFly,
		2, //PowerAte,
		2
	};
	private AudioSource _audioSource;
	private AudioSource _surfaceTheme;
	private AudioSource _soilTheme;
	private Dictionary<int, AudioSource> _channelDict = new Dictionary<int, AudioSource>();

	public bool isSoundMute = false;
	public bool isMusicMute = false;

	private static AudioManager _instance = null;
	public static AudioManager Instance { get { return _instance; } }
	public bool isInitialized = false;
	void Awake() {
		if(_instance == null) {
			_instance = this;
		}
		BuildObjReference();
	}

	// Use this for initialization
	void Start () {
		RegisterDelegates();
	}

	public void Initialize() {
		isInitialized = true;
		FadeToSurfaceTheme();
	}

	/// <summary>
	/// Needs an AudioSource on this object and on children named Surface, Soil and 0 to 7. A
	/// missing child throws when its gameObject is read.
	/// </summary>
	public void BuildObjReference() {
		_audioSource = gameObject.GetComponent<AudioSource>();
		_surfaceTheme = transform.FindChild("Surface").gameObject.GetComponent<AudioSource>();
		_soilTheme = transform.FindChild("Soil").gameObject.GetComponent<AudioSource>();
		for(int i = 0 ; i            < MAX_CHANNEL ; i ++ ) {
			_channelDict[i]  = transform.FindChild(string.Empty + i ).gameObject.GetComponent<AudioSource>();
		}
	}
	
	public void RegisterDelegates() {
		CameraMover.Instance.onCameraModeChange -= OnCameraModeChange;
		CameraMover.Instance.onCameraModeChange += OnCameraModeChange;
	}


	private CameraMover.ECameraMode _lastCameraMode;

	/// <summary>
	/// The first change after Menu, and any change before Initialize, only records the mode. For
	/// example, Menu then Soil keeps the current theme, and a later Eating fades to surface.
	/// </summary>
	public void OnCameraModeChange(CameraMover.ECameraMode mode) {
		if(!isInitialized || _lastCameraMode == CameraMover.ECameraMode.Menu) {
			_lastCameraMode = mode;
			return;
		} 
		_lastCameraMode = mode;
		if(mode == CameraMover.ECameraMode.Eating) {
			FadeToSurfaceTheme();
		}
		else if(mode == CameraMover.ECameraMode.Soil) {
			FadeToSoilTheme();
		}
	}


	public void FadeToSurfaceTheme() {
		EnableChannel(1);
		FadeThemeAtoB(_surfaceTheme, _soilTheme);
	}

	public void FadeToSoilTheme() {
		DisableChannel(1);
		FadeThemeAtoB(_soilTheme, _surfaceTheme);
	}
	/// <summary>
	/// Fades themeA in and themeB out over SURFACE_SOIL_FADE_DURATION. A silent themeA starts
	/// looping from volume 0. If themeB is playing, themeA jumps to themeB's playback time so the
	/// music carries on at the same point. themeB is faded to 0 but never stopped.
	/// </summary>
	public void FadeThemeAtoB(AudioSource themeA, AudioSource themeB) {
		if(!themeA.isPlaying) {
			themeA.loop = true;
			themeA.volume = 0;
		}
		if(themeB.isPlaying) {
			themeA.time = themeB.time;
			HOTween.To(themeB, SURFACE_SOIL_FADE_DURATION, new TweenParms().Prop("volume", 0));
		}
		themeA.Play();
		HOTween.To(themeA, SURFACE_SOIL_FADE_DURATION, new TweenParms().Prop("volume", 1f));
	}


	/// <summary>
	/// Returns when the clip fails to load or the same clip is already playing on its channel, so
	/// repeated calls do not restart it.
	/// </summary>
	public void PlayNonInterrupt(ESFXType type) {
		AudioClip clip = null;
		clip = Resources.Load(SOUND_PATH + SoundFileNameArray[(int)type]) as AudioClip;
		
		if(clip == null || (_channelDict[SoundChannel[(int)type]].clip == clip && _channelDict[SoundChannel[(int)type]].isPlaying)) {
			return;
		}
		Play(type, false);
	}

	/// <summary>
	/// Loads the clip on every call and puts it on the type's channel, replacing and restarting
	/// whatever that channel played.
	/// </summary>
	public void Play(ESFXType type, bool isLoop = false) {
		AudioClip clip = null;
		clip = Resources.Load(SOUND_PATH + SoundFileNameArray[(int)type]) as AudioClip;
		
		if(clip == null) {
			Debug.LogError("Unknwon audio type: " + type);
			return;
		}

		if(!_channelDict[SoundChannel[(int)type]].enabled) {
			return;
		}
		_channelDict[SoundChannel[(int)type]].loop = isLoop;
		_channelDict[SoundChannel[(int)type]].clip = clip;
		_channelDict[SoundChannel[(int)type]].Play();


	}

	public void Stop() {
		_audioSource.Stop();
	}

	public void Stop(int channel) {
		_channelDict[channel].Stop();
	}

	public void EnableChannel(int channel) {
		_channelDict[channel].enabled = true;
	}

	public void DisableChannel(int channel) {
		_channelDict[channel].enabled = false;
	}

	/// <summary>
	/// Only the two themes are muted here; effect channels follow MuteSound.
	/// </summary>
	public void MuteMusic(bool isMute) {
		isMusicMute = isMute;
		_soilTheme.mute = isMute;
		_surfaceTheme.mute = isMute;
	}

	public void MuteSound(bool isMute) {
		isSoundMute = isMute;
		foreach(KeyValuePair<int, AudioSource> pair in _channelDict) {
			pair.Value.mute = isMute;
		}
	}
}
