using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's menu, radio, siren and music sounds, one AudioSource per SoundList entry.
/// Entries named *Music* are music; the rest are sounds. Each kind is muted while the saved settings
/// turn it off. Fades run on unscaled time, so they finish while the game is paused.
/// </summary>
public class SoundManager : MonoBehaviour
{
	#region Enums
	public enum SoundList
	{
		BikeUnlock,
		BirdAmbience,
		CancelSelect,
		ConfirmSelect,
		EnterVehicle,
		ErrorSelect,
		ExitVehicle,
		HighSelect,
		LeftMove,
		MenuMusic,
		MissionMusic_Chase,
		MissionMusic_Escort,
		MissionMusic_ShooterIntro,
		MissionMusic_ShooterMain,
		Radio_AcceptJob1,
		Radio_AcceptJob2,
		RightMove,
		ShopMusic,
		SirenStinger,
		SirenWail,
		SirenYelp
	}
	#endregion

	#region LifeCycle
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;

		foreach (SoundList Sound in Enum.GetValues(typeof(SoundList)))
		{
			PlaySoundAudioData Data = new PlaySoundAudioData();
			Data.Obj = new GameObject("Sound" + Sound.ToString());
			Data.Obj.transform.SetParent(transform);
			Data.Source = Data.Obj.AddComponent<AudioSource>();
			Data.Source.clip = GetClip(Sound.ToString());
			Data.SoundRef = Sound;
			Sounds.Add(Data);
		}

		Fades = new Coroutine[Sounds.Count];

		GameObject OneShotObj = new GameObject("OneShot");
		OneShotObj.transform.SetParent(transform);
		OneShotSource = OneShotObj.AddComponent<AudioSource>();
	}

	private void Update()
	{
		ApplyEnabledState();
	}
	#endregion

	#region Settings
	public bool SoundEnabled
	{
		get { return SaveDataManager.Instance.PlayerSettings.SoundEnabled; }
	}

	public bool MusicEnabled
	{
		get { return SaveDataManager.Instance.PlayerSettings.MusicEnabled; }
	}

	public void SetSoundEnabled(bool WantEnabled)
	{
		SaveDataManager.Instance.PlayerSettings.SoundEnabled = WantEnabled;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
		ApplyEnabledState();
	}

	public void SetMusicEnabled(bool WantEnabled)
	{
		SaveDataManager.Instance.PlayerSettings.MusicEnabled = WantEnabled;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
		ApplyEnabledState();
	}

	private static bool IsMusic(SoundList Sound)
	{
		return Sound.ToString().Contains("Music");
	}

	private bool IsEnabled(SoundList Sound)
	{
		return IsMusic(Sound) ? MusicEnabled : SoundEnabled;
	}

	private void ApplyEnabledState()
	{
		foreach (PlaySoundAudioData Data in Sounds)
		{
			Data.Source.mute = !IsEnabled(Data.SoundRef);
		}

		OneShotSource.mute = !SoundEnabled;
	}
	#endregion

	#region Playback
	public void PlaySound(SoundList Sound)
	{
		PlaySound(Sound, 1f, 1f, false);
	}

	public void PlaySound(SoundList Sound, Vector3 Position)
	{
		Sounds[(int)Sound].Obj.transform.position = Position;
		PlaySound(Sound, 1f, 1f, false);
	}

	public void PlaySound(SoundList Sound, float Volume, float Pitch, bool hasLoop = false)
	{
		PlaySoundAudioData Data = Sounds[(int)Sound];
		StopFade(Sound);

		Data.Source.volume = Volume;
		Data.Source.pitch = Pitch;
		Data.Source.loop = hasLoop;
		Data.IsPlaying = true;
		Data.IsPaused = false;
		Data.Source.Play();
	}

	/// <summary>
	/// Plays a clip that has no SoundList entry (the radio calls) once, from the target's position.
	/// </summary>
	public void PlayOneShot(string ClipName, Transform Target)
	{
		OneShotSource.transform.position = Target.position;
		OneShotSource.PlayOneShot(GetClip(ClipName));
	}

	public void StopSound(SoundList Sound)
	{
		PlaySoundAudioData Data = Sounds[(int)Sound];
		StopFade(Sound);

		Data.IsPlaying = false;
		Data.IsPaused = false;
		Data.Source.Stop();
	}

	public void PauseSound(SoundList Sound)
	{
		PlaySoundAudioData Data = Sounds[(int)Sound];

		if (Data.IsPlaying && !Data.IsPaused)
		{
			Data.IsPaused = true;
			Data.Source.Pause();
		}
	}

	public void UnPauseSound(SoundList Sound)
	{
		PlaySoundAudioData Data = Sounds[(int)Sound];

		if (Data.IsPaused)
		{
			Data.IsPaused = false;
			Data.Source.UnPause();
		}
	}
	#endregion

	#region Fades
	/// <summary>
	/// A stopped or paused sound starts again from silence; one already playing fades from its
	/// current volume.
	/// </summary>
	public void FadeInAudio(SoundList Sound, float FadeTime, float TargetVolume, bool hasLoop = false)
	{
		PlaySoundAudioData Data = Sounds[(int)Sound];

		if (!Data.IsPlaying || Data.IsPaused)
		{
			PlaySound(Sound, 0f, 1f, hasLoop);
		}
		else
		{
			Data.Source.loop = hasLoop;
		}

		StopFade(Sound);
		Fades[(int)Sound] = StartCoroutine(Fade(Data, TargetVolume, FadeTime, false));
	}

	/// <summary>
	/// The sound stops once silent; a paused one stops at once.
	/// </summary>
	public void FadeOutAudio(SoundList Sound, float FadeTime = 1f)
	{
		PlaySoundAudioData Data = Sounds[(int)Sound];

		if (!Data.IsPlaying)
		{
			return;
		}

		if (Data.IsPaused)
		{
			StopSound(Sound);
			return;
		}

		StopFade(Sound);
		Fades[(int)Sound] = StartCoroutine(Fade(Data, 0f, FadeTime, true));
	}

	private IEnumerator Fade(PlaySoundAudioData Data, float TargetVolume, float FadeTime, bool StopWhenDone)
	{
		float StartVolume = Data.Source.volume;

		for (float Elapsed = 0f; Elapsed < FadeTime; Elapsed += Time.unscaledDeltaTime)
		{
			Data.Source.volume = Mathf.Lerp(StartVolume, TargetVolume, Elapsed / FadeTime);
			yield return null;
		}

		Data.Source.volume = TargetVolume;
		Fades[(int)Data.SoundRef] = null;

		if (StopWhenDone)
		{
			Data.IsPlaying = false;
			Data.IsPaused = false;
			Data.Source.Stop();
		}
	}

	private void StopFade(SoundList Sound)
	{
		if (Fades[(int)Sound] != null)
		{
			StopCoroutine(Fades[(int)Sound]);
			Fades[(int)Sound] = null;
		}
	}
	#endregion

	#region Clips
	/// <summary>
	/// Clips are found by name. The art is not here, so each name gets a blank clip of its own.
	/// </summary>
	private AudioClip GetClip(string ClipName)
	{
		AudioClip Clip;

		if (!Clips.TryGetValue(ClipName, out Clip))
		{
			Clip = AudioClip.Create(ClipName, 1, 1, 44100, false);
			Clips.Add(ClipName, Clip);
		}

		return Clip;
	}
	#endregion

	#region Vars
	private List<PlaySoundAudioData> Sounds = new List<PlaySoundAudioData>();
	private Coroutine[] Fades;
	private AudioSource OneShotSource;
	private Dictionary<string, AudioClip> Clips = new Dictionary<string, AudioClip>();

	public static SoundManager Instance;
	#endregion
}
