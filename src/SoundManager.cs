/*
 * Keeps one persistent instance that plays short effects on soundAudio and music on musicAudio. At
 * start it loads the effect clips from Resources in parallel coroutines. When loading finishes it
 * applies the saved playlist setting, sets Ready, and runs any play requests queued on
 * OnLoadingDone. Theme methods choose a music path from the battle type, elite level or biome, and
 * cache each clip by path once it has loaded. In playlist mode those theme methods do nothing, and
 * a shuffled list of every music path plays track after track instead.
 */
using System;
using System.Collections.Generic;
using Common.Audio;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;
	public AudioSource musicAudio;
	public AudioSource soundAudio;
	public float musicVolume;
	public float soundVolume;
	public bool Ready;
	private AudioClip _victoryTheme;
	private AudioClip _eliteTheme;
	private AudioClip _reaversTheme;
	private AudioClip _retreatTheme;
	private AudioClip _drumSound;
	private AudioClip _hoverSound;
	private AudioClip _buySound;
	private AudioClip _rerollSound;
	private AudioClip _equipSound;
	private AudioClip _sellSound;
	private AudioClip _hammerAndAnvilSound;
	private AudioClip _clipBurp;
	private AudioClip _unlockChestSound;
	private AudioClip _bongoDrumRollSound;
	private AudioClip _alpenhornSound;
	private AudioClip _anvilSound;
	private AudioClip _clipBurpAlternative;
	private AudioClip _clipBannerSound;
	private AudioClip _trollTheme;
	private AudioClip _dragonTheme;
	private AudioClip _spiderTheme;
	private List<AudioClip> _battleThemes;
	private List<AudioClip> _menuThemes;
	private string _themeString;
	/// <summary>
	/// Play requests made before loading ends are queued here, then run once and cleared.
	/// </summary>
	private event Action OnLoadingDone;

	/// <summary>
	/// Non-null while LoadAllAudio runs, which keeps StartAsyncLoad from starting a second load.
	/// </summary>
	private Coroutine _routine;

	private void Awake()
	{
		// Any second instance destroys itself, so Instance always stays the first one.
		if (Instance != null)
		{
			Destroy(base.gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(base.gameObject);
		// Volumes start at 0, so theme methods stay silent until SetMusicVolume sets a positive
		// value.
		musicVolume = 0f;
		soundVolume = 0f;
	}

	private void Start()
	{
		// If from Bootstrapper is triggered, don't load music until it's done
		if (Common.Bootstrapper.Loading)
			return;

		// If loading is skipped here, StartAsyncLoad must be called later before any sound or
		// queued music can play.
		StartAsyncLoad();
	}

	public void StartAsyncLoad()
	{
		// If it is ongoing, just return the same process
		if (_routine is not null) return;
		// If loaded already, return immediately
		if (Ready) return;
		_routine = StartCoroutine(LoadAllAudio());
	}

	private string _previousStreamedPath;

	private System.Collections.IEnumerator LoadAllAudio()
	{
		Ready = false;

		// All loads are collected first and then started together, and WhenAll waits for every one
		// of them.
		var jobs = new List<System.Collections.IEnumerator>();
		// Individual sounds
		jobs.Add(LoadAudio("Sounds/big_drum", c => _drumSound = c));
		jobs.Add(LoadAudio("Sounds/anvil_hit", c => _hoverSound = c));
		jobs.Add(LoadAudio("Sounds/buy", c => _buySound = c));
		jobs.Add(LoadAudio("Sounds/sell", c => _sellSound = c));
		jobs.Add(LoadAudio("Sounds/reroll", c => _rerollSound = c));
		jobs.Add(LoadAudio("Sounds/equip_item", c => _equipSound = c));
		jobs.Add(LoadAudio("Sounds/hammer_and_anvil", c => _hammerAndAnvilSound = c));
		jobs.Add(LoadAudio("Sounds/burp", c => _clipBurp = c));
		jobs.Add(LoadAudio("Sounds/burp_alternative", c => _clipBurpAlternative = c));
		jobs.Add(LoadAudio("Sounds/unlock_chest", c => _unlockChestSound = c));
		jobs.Add(LoadAudio("Sounds/bongo_drum_roll", c => _bongoDrumRollSound = c));
		jobs.Add(LoadAudio("Sounds/alpenhorn", c => _alpenhornSound = c));
		jobs.Add(LoadAudio("Sounds/anvil_hit", c => _anvilSound = c));
		jobs.Add(LoadAudio("Sounds/banner", c => _clipBannerSound = c));

		yield return StartCoroutine(WhenAll(jobs));

		// This runs before Ready is set. Enabling playlist mode starts its first track
		// immediately, and the theme calls queued below then return early.
		SetPlaylistMode(SaveDataManager.Instance.playerSettings.enablePlaylistMode == "on");

		Ready = true;

		// Invoke the subscribed callback by other clips
		OnLoadingDone?.Invoke();
		OnLoadingDone = null;
		// With Ready now true and the handle cleared, later StartAsyncLoad calls return at once.
		_routine = null;
	}

	// Helper to preserve array indices
	private void QueueLoadsPreservingOrder(
	string[] paths,
	AudioClip[] buffer,
	List<System.Collections.IEnumerator> jobs)
	{
		for (int i = 0; i < paths.Length; i++)
		{
			// A fresh copy is made each iteration because a for loop shares one variable across
			// all closures. That way paths[2]'s clip lands in buffer[2] whatever order the loads
			// finish in.
			int index = i; // capture
			jobs.Add(LoadAudio(paths[index], clip => buffer[index] = clip));
		}
	}

	private System.Collections.IEnumerator LoadAudio(string path, Action<AudioClip> onLoaded)
	{
		var request = Resources.LoadAsync<AudioClip>(path);
		yield return request;

		var clip = request.asset as AudioClip;
		if (clip == null)
		{
			Debug.LogWarning($"LoadAudio failed for path: {path}");
		}
		// The callback runs even when loading failed and receives null. The target field is then
		// null, and WhenAll's count still drops.
		onLoaded?.Invoke(clip);
	}

	// Simple coroutine joiner to emulate Task.WhenAll
	private System.Collections.IEnumerator WhenAll(IEnumerable<System.Collections.IEnumerator> coroutines)
	{
		// Counts the jobs still running. For example, the 14 effect loads start this at 14, and
		// the wait ends when the last load finishes.
		int remaining = 0;
		foreach (var c in coroutines)
		{
			remaining++;
			// Each job runs as its own coroutine, so all of them progress at the same time.
			StartCoroutine(Wrap(c, () => remaining--));
		}
		yield return new WaitWhile(() => remaining > 0);
	}

	private System.Collections.IEnumerator Wrap(System.Collections.IEnumerator routine, Action onDone)
	{
		// Yielding the nested enumerator runs it to completion before onDone is called.
		yield return routine;
		onDone?.Invoke();
	}

	public void SetMusicVolume(float value)
	{
		musicVolume = value;
		musicAudio.volume = value;
	}

	public void SetSoundVolume(float value)
	{
		soundVolume = value;
		soundAudio.volume = value;
	}

	public void PlaySound(string soundName, bool pitch = false, float pitchLow = 0.8f, float pitchHigh = 1.2f)
	{
		if (!Ready) return;

		// Each play uses the current soundVolume.
		soundAudio.volume = soundVolume;

		if (pitch)
		{
			// With the defaults, each pitched play gets a pitch between 0.8 and 1.2. Unpitched
			// plays reset the pitch to 1, so an earlier random pitch does not carry over.
			soundAudio.pitch = UnityEngine.Random.Range(pitchLow, pitchHigh);
		}
		else
		{
			soundAudio.pitch = 1f;
		}

		bool stop = false;
		// The menu-sounds setting silences only the hover sound.
		if (SaveDataManager.Instance.playerSettings.menuSounds == "off")
		{
			stop = true;
		}
		switch (soundName)
		{
			case "sell":
				soundAudio.clip = _sellSound;
				break;
			case "buy":
				soundAudio.clip = _buySound;
				break;
			case "reroll":
				soundAudio.clip = _rerollSound;
				break;
			case "equip":
				soundAudio.clip = _equipSound;
				break;
			case "hover":
				if (stop) return;
				// Hover and banner are skipped while anything is playing on soundAudio, so they
				// never cut off another sound.
				if (soundAudio.isPlaying) return;
				soundAudio.clip = _hoverSound;
				break;
			case "anvil":
				soundAudio.clip = _anvilSound;
				break;
			case "drum":
				soundAudio.clip = _drumSound;
				break;
			case "forge":
				soundAudio.clip = _hammerAndAnvilSound;
				break;
			case "burp":
				// When burp sounds are off, the alternative clip plays instead, so this sound is
				// never silent.
				if (SaveDataManager.Instance.playerSettings.burpSounds == "on")
				{
					soundAudio.clip = _clipBurp;
				}
				else
				{
					soundAudio.clip = _clipBurpAlternative;
				}
				break;
			case "unlock":
				soundAudio.clip = _unlockChestSound;
				break;
			case "bongo":
				soundAudio.clip = _bongoDrumRollSound;
				break;
			case "alpenhorn":
				soundAudio.clip = _alpenhornSound;
				break;
			case "banner":
				if (soundAudio.isPlaying) return;
				soundAudio.clip = _clipBannerSound;
				break;
			default:
				// Unknown names fall back to the drum.
				soundAudio.clip = _drumSound;
				break;
		}

		// soundAudio holds one clip at a time, so this replaces whatever it was playing.
		soundAudio.Play();
	}

	public void PlayHoverSound()
	{
		if (!Ready) return;
		PlaySound("hover", false, 0.8f, 1.2f);
	}

	public void PlayMusic(bool musicOn)
	{
		if (!Ready)
		{
			// The lambda keeps musicOn, so the queued call repeats the same request after loading.
			OnLoadingDone += () => PlayMusic(musicOn);
			return;
		}
		if (musicOn)
		{
			if (!musicAudio.isPlaying)
				musicAudio.Play();
		}
		else
		{
			musicAudio.Stop();
		}
	}

	/// <summary>
	/// Indexed by biome number, so the biome must be 0 to 4. _menuPaths is indexed the same way.
	/// </summary>
	private string[] _battlePaths = new[]
	{
		"Music/first_battle",
		"Music/spears",
		"Music/warblade",
		"Music/timeworn_stone",
		"Music/frostcrag",
	};

	private string[] _menuPaths = new[]
	{
		"Music/grand_halls",
		"Music/voice_of_stone",
		"Music/drums_in_the_deep",
		"Music/stonehelm_ruins",
		"Music/darlum",
	};

	private string _victoryPath = "Music/wild_winds";
	private string _retreatPath = "Music/hamma";
	private string _elitePath = "Music/elites";
	private string _reaversPath = "Music/reavers";
	private string _trollPath = "Music/dark_deeds";
	private string _dragonPath = "Music/drakkon";
	private string _spiderPath = "Music/broodkin";

	private Dictionary<string, AudioClip> _cachedMusic = new();

	public void PlayBattleTheme()
	{
		if (_usePlaylistMode)
		{
			return;
		}

		// If not loaded, then don't process
		if (!Ready)
		{
			OnLoadingDone += PlayBattleTheme;
			return;
		}

		// This check comes before Stop, so with zero volume the current music is left playing.
		if (this.musicVolume <= 0) return;
		this._themeString = "battle";
		musicAudio.Stop();
		var eliteLevel = MainManager.Instance.GetEliteLevel(0);

		// Orc battles with any elite level use elite music. Odd levels from 11 upward (11, 13, 15
		// and so on) get the reavers theme, while levels such as 5 or 12 get the elite theme.
		if (MainManager.Instance.battleType == MainManager.BattleType.Orc && eliteLevel > 0)
		{
			// Specific elite boss every 11 battles and onwards
			if (eliteLevel >= 11 && eliteLevel % 2 == 1) // every 11, 13, 15 etc
			{
				PlayNewMusicClipFromPath(_reaversPath);
			}
			else
			{
				PlayNewMusicClipFromPath(_elitePath);
			}
			return;
		}

		// Raid types are checked only after the orc elite case, and any other battle type falls
		// through to the biome theme.
		if (MainManager.Instance.battleType == MainManager.BattleType.RaidTroll)
		{
			PlayNewMusicClipFromPath(_trollPath);
			return;
		}

		if (MainManager.Instance.battleType == MainManager.BattleType.RaidSpider)
		{
			PlayNewMusicClipFromPath(_spiderPath);
			return;
		}

		if (MainManager.Instance.battleType == MainManager.BattleType.RaidDragon)
		{
			PlayNewMusicClipFromPath(_dragonPath);
			return;
		}

		// Pick the battle theme of the current biome
		var biome = (int)MainManager.Instance.GetBiome();
		PlayNewMusicClipFromPath(_battlePaths[biome]);
	}

	public void PlayMenuTheme()
	{
		if (_usePlaylistMode)
		{
			return;
		}

		// Unlike the other theme methods, this stops music before the Ready check, so a menu
		// request during loading leaves music silent until the queued call runs.
		musicAudio.Stop();
		// If not loaded, then don't process
		if (!Ready)
		{
			OnLoadingDone += PlayMenuTheme;
			return;
		}

		if (this.musicVolume <= 0) return;
		this._themeString = "menu";
		int biome = (int)MainManager.Instance.GetBiome();
		PlayNewMusicClipFromPath(_menuPaths[biome]);
	}

	public void PlayVictoryTheme()
	{
		if (_usePlaylistMode)
		{
			return;
		}

		// If not loaded, then don't process
		if (!Ready)
		{
			OnLoadingDone += PlayVictoryTheme;
			return;
		}

		if (this.musicVolume <= 0) return;
		this._themeString = "victory";
		this.PlayNewMusicClipFromPath(_victoryPath);
	}

	public void PlayRetreatTheme()
	{
		if (_usePlaylistMode)
		{
			return;
		}

		// If not loaded, then don't process
		if (!Ready)
		{
			OnLoadingDone += PlayRetreatTheme;
			return;
		}

		if (this.musicVolume <= 0) return;
		this._themeString = "retreat";
		this.PlayNewMusicClipFromPath(_retreatPath);
	}

	private void PlayNewMusicClipFromPath(string path)
	{
		musicAudio.Stop();

		// Playlist tracks do not loop, so WaitForCurrentSongEnd can detect when they finish, while
		// theme music loops.
		var loop = !_usePlaylistMode;
		// Each path is loaded from Resources once and reused from _cachedMusic after that.
		if (_cachedMusic.TryGetValue(path, out var cachedClip))
		{
			LocalStreamingAudio.PlayClip(musicAudio, cachedClip, loop, musicVolume);
			// WaitForCurrentSongEnd reads _currentClip to get the track length.
			_currentClip = cachedClip;
		}
		else
		{
			// An uncached clip starts only when its async load finishes, and _currentClip is set
			// at that point.
			StartCoroutine(LoadAudio(path, loadedClip =>
			{
				// If two loads of the same path overlap, TryAdd keeps the first clip stored.
				_cachedMusic.TryAdd(path, loadedClip);
				LocalStreamingAudio.PlayClip(musicAudio, loadedClip, loop, musicVolume);
				_currentClip = loadedClip;
			}));
		}
	}

	public void FadeAudio(float duration, float targetVolume)
	{
		if (_usePlaylistMode)
		{
			return;
		}
		StartCoroutine(FadeAudioSource.StartFade(musicAudio, duration, targetVolume));
	}

	public string GetThemeString()
	{
		return _themeString;
	}

	private List<string> _playlistPaths = new();
	private void LoadPlaylist()
	{
		// A filled list means the paths were already added, so enabling the playlist again does
		// not duplicate them. The full list holds 17 paths: 5 battle, 5 menu and 7 single themes.
		if (_playlistPaths.Count > 1)
		{
			return;
		}
		_playlistPaths.AddRange(_battlePaths);
		_playlistPaths.AddRange(_menuPaths);
		_playlistPaths.Add(_victoryPath);
		_playlistPaths.Add(_retreatPath);
		_playlistPaths.Add(_elitePath);
		_playlistPaths.Add(_reaversPath);
		_playlistPaths.Add(_trollPath);
		_playlistPaths.Add(_dragonPath);
		_playlistPaths.Add(_spiderPath);
	}

	private void ShufflePlaylist()
	{
		for (int i = 0; i < _playlistPaths.Count; i++)
		{
			// Fisher–Yates shuffle: each slot swaps with a random slot at or after it, because the
			// int overload of Random.Range excludes its maximum.
			int rand = UnityEngine.Random.Range(i, _playlistPaths.Count);
			(_playlistPaths[i], _playlistPaths[rand]) = (_playlistPaths[rand], _playlistPaths[i]);
		}
	}

	private int _currentIndex;
	private Coroutine _musicRoutine;
	private bool _usePlaylistMode;
	private AudioClip _currentClip;
	private float _audioListenerVolume = 1;

	private System.Collections.IEnumerator WaitForCurrentSongEnd()
	{
		// Clip is not loaded yet
		while (_currentClip == null)
			yield return null;

		// The wait ends when playback stops or the play position reaches the clip's length in
		// samples, whichever comes first.
		int totalSamples = _currentClip.samples;

		// Wait until playback reaches near the end
		while (musicAudio.isPlaying && musicAudio.timeSamples < totalSamples)
			yield return null;

		// Move to next track
		PlayNextSong();
	}

	private void PlayNextSong()
	{
		_currentIndex++;
		// Past the last track the index wraps to 0 and the list is reshuffled, so index 16 of 17
		// is followed by index 0 in a new order.
		if (_currentIndex >= _playlistPaths.Count)
		{
			// Start again when reaching the end
			_currentIndex = 0;
			ShufflePlaylist();
		}
		// Clearing this makes the new watcher wait for the new track's clip instead of measuring
		// the previous one.
		_currentClip = null;
		PlayNewMusicClipFromPath(_playlistPaths[_currentIndex]);
		// Only one watcher runs at a time, so the previous one is stopped before a new one starts.
		if (_musicRoutine != null)
		{
			StopCoroutine(_musicRoutine);
		}
		_musicRoutine = StartCoroutine(WaitForCurrentSongEnd());
	}

	public void SetPlaylistMode(bool enabled)
	{
		// A call with the current value changes nothing, so a running playlist is not restarted.
		if (_usePlaylistMode == enabled)
		{
			// Don't process if no change is made
			return;
		}

		_usePlaylistMode = enabled;
		if (enabled)
		{
			musicAudio.loop = false;

			LoadPlaylist();
			ShufflePlaylist();

			// Set to -1 so PlayNextSong's increment starts at index 0.
			_currentIndex = -1;
			PlayNextSong();
		}
		else
		{
			// Disabling sets looping and stops the watcher but leaves the current track playing,
			// and a theme method must be called to switch music.
			musicAudio.loop = true;

			if (_musicRoutine != null)
			{
				StopCoroutine(_musicRoutine);
				_musicRoutine = null;
			}
		}
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		// Losing focus mutes and regaining it unmutes. Pause and resume work the same way.
		AdjustAudioListener(!hasFocus);
	}

	private void OnApplicationPause(bool paused)
	{
		AdjustAudioListener(paused);
	}

	private void AdjustAudioListener(bool mute)
	{
		// If SaveDataManager.Instance is null, the ?. yields null, which is not "off", so muting
		// still happens.
		if (SaveDataManager.Instance?.playerSettings.muteInBackground == "off")
		{
			return;
		}

		if (mute)
		{
			// The volume is saved only when it is above 0, so a second mute, such as focus loss
			// followed by pause, does not overwrite it. For example, 0.7 is saved, the volume is
			// set to 0, and later 0.7 is restored.
			if (AudioListener.volume > 0)
			{
				_audioListenerVolume = AudioListener.volume;
				AudioListener.volume = 0;
			}
		}
		else
		{
			// Restores the saved volume, or 1 if none was ever saved.
			AudioListener.volume = _audioListenerVolume;
		}
	}
}
