/*
 * Loads and plays the game's audio through one persistent SoundManger object with three
 * AudioSources: looping background music, sound effects and voice. A sound is played by name or by
 * SoundEffectType key; a name is first looked up in the bgmDict or sfxDict cache, and on a miss a
 * coroutine loads the file and plays it once loading finishes. Files are looked for under
 * Config.PersistentAssetsDirectory and then in Resources, and asset bundles can fill both caches
 * at once. requestedBgm, playingBgm, coBGM and coFade are shared between the music methods so that
 * a late load or a running fade cannot override a newer request. Volumes come from
 * Config.CurrentSetting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;

/// <summary>
/// Reached mostly through the static Instance, which builds the game object and its sources on
/// first use; the static Play/Stop helpers forward to private instance methods.
/// </summary>
public class SoundManger : MonoBehaviour
{
	/// <summary>
	/// Music file names resolved under the /bgm/ folder by PlayBackgroundMusic(string); they are
	/// also the keys stored in bgmDict.
	/// </summary>
	public static string LandingBackgroundMusicName = "bgm_landing.mp3";

	public static string MainSceneBackgroundMusicName = "bgm_main.mp3";

	public static string BattleSceneBackgroundMusicName = "battle_1.mp3";

	public static string BossWaveBackgroundMusicName = "bgm_boss.mp3";

	public static string PlayRoomMusic = "bgm_playroom.mp3";

	/// <summary>
	/// Maps each effect key to a file name that is loaded from the /sfx/ folder and cached in
	/// sfxDict under that name. Several keys share a file, for example btn_confirm and
	/// btn_nonFooter both use s08_1.wav, so they also share one cache entry. None has no entry.
	/// </summary>
	protected Dictionary<SoundManger.SoundEffectType, string> dict_SoundEffectFileNameMapping = new Dictionary<SoundManger.SoundEffectType, string>
	{
		{
			SoundManger.SoundEffectType.func_summon,
			"s97.wav"
		},
		{
			SoundManger.SoundEffectType.func_achievement_reach,
			"s45.wav"
		},
		{
			SoundManger.SoundEffectType.battle_connet_new_rune,
			"tick3.wav"
		},
		{
			SoundManger.SoundEffectType.battle_roll_back_rune,
			"s31.wav"
		},
		{
			SoundManger.SoundEffectType.battle_success,
			"s95_2.wav"
		},
		{
			SoundManger.SoundEffectType.battle_fail_01,
			"s99_1.wav"
		},
		{
			SoundManger.SoundEffectType.battle_fail_02,
			"s99_1.wav"
		},
		{
			SoundManger.SoundEffectType.battle_remove_rune,
			"block-destroy-1_2.wav"
		},
		{
			SoundManger.SoundEffectType.battle_turn_end,
			"s33.wav"
		},
		{
			SoundManger.SoundEffectType.battle_boss_wave,
			"s42.wav"
		},
		{
			SoundManger.SoundEffectType.battle_skill_ready,
			"s09.wav"
		},
		{
			SoundManger.SoundEffectType.battle_treasure_chest,
			"s46.wav"
		},
		{
			SoundManger.SoundEffectType.battle_get_coin,
			"s47.wav"
		},
		{
			SoundManger.SoundEffectType.battle_god_btn_click,
			"s48.wav"
		},
		{
			SoundManger.SoundEffectType.battle_skill_cut_scene,
			"s49.wav"
		},
		{
			SoundManger.SoundEffectType.battle_get_crown,
			"s91.wav"
		},
		{
			SoundManger.SoundEffectType.battle_retry_btn_click,
			"s92.wav"
		},
		{
			SoundManger.SoundEffectType.battle_result_add_exp,
			"s93.wav"
		},
		{
			SoundManger.SoundEffectType.battle_acc_rank_up,
			"s94_1.wav"
		},
		{
			SoundManger.SoundEffectType.battle_buff01,
			"s34_1.wav"
		},
		{
			SoundManger.SoundEffectType.battle_debuff01,
			"s35_1.wav"
		},
		{
			SoundManger.SoundEffectType.battle_buff02,
			"s36_1.wav"
		},
		{
			SoundManger.SoundEffectType.battle_debuff02,
			"s37_1.wav"
		},
		{
			SoundManger.SoundEffectType.battle_rune_bomb,
			"s38_o.wav"
		},
		{
			SoundManger.SoundEffectType.battle_rune_thunder,
			"lightning-4.wav"
		},
		{
			SoundManger.SoundEffectType.battle_rune_line,
			"s40_1.wav"
		},
		{
			SoundManger.SoundEffectType.battle_hp_recover,
			"s41_1.wav"
		},
		{
			SoundManger.SoundEffectType.battle_continue,
			"s43.wav"
		},
		{
			SoundManger.SoundEffectType.btn_blocked,
			"s01.wav"
		},
		{
			SoundManger.SoundEffectType.btn_valueChange,
			"s02.wav"
		},
		{
			SoundManger.SoundEffectType.btn_confirm,
			"s08_1.wav"
		},
		{
			SoundManger.SoundEffectType.btn_cancel,
			"s04_1.wav"
		},
		{
			SoundManger.SoundEffectType.popup_show_alert,
			"s05.wav"
		},
		{
			SoundManger.SoundEffectType.popup_show_normal,
			"s05.wav"
		},
		{
			SoundManger.SoundEffectType.page_change,
			"s06_1.wav"
		},
		{
			SoundManger.SoundEffectType.btn_footer,
			"s07_1.wav"
		},
		{
			SoundManger.SoundEffectType.btn_nonFooter,
			"s08_1.wav"
		},
		{
			SoundManger.SoundEffectType.popup_close,
			"s09_1.wav"
		},
		{
			SoundManger.SoundEffectType.btn_back,
			"s10.wav"
		},
		{
			SoundManger.SoundEffectType.func_dailyReward_clear,
			"s100.wav"
		},
		{
			SoundManger.SoundEffectType.reward_getOnce,
			"s11_1.wav"
		},
		{
			SoundManger.SoundEffectType.reward_getAll,
			"s12_2.wav"
		},
		{
			SoundManger.SoundEffectType.reward_seal,
			"s13_1.wav"
		},
		{
			SoundManger.SoundEffectType.func_pet_levelUp,
			"s14.wav"
		},
		{
			SoundManger.SoundEffectType.func_pet_qualityUp,
			"s15.wav"
		},
		{
			SoundManger.SoundEffectType.func_pet_potentia,
			"s16.wav"
		},
		{
			SoundManger.SoundEffectType.func_pet_starUp,
			"s17.wav"
		},
		{
			SoundManger.SoundEffectType.func_summon_backpack,
			"s18.wav"
		},
		{
			SoundManger.SoundEffectType.func_god_starUp,
			"s19.wav"
		},
		{
			SoundManger.SoundEffectType.func_god_levelUp_normal,
			"s20.wav"
		},
		{
			SoundManger.SoundEffectType.func_god_levelUp_bigPoint,
			"s21.wav"
		},
		{
			SoundManger.SoundEffectType.btn_changeTeam,
			"s25.wav"
		},
		{
			SoundManger.SoundEffectType.func_buy_success,
			"s23.wav"
		},
		{
			SoundManger.SoundEffectType.func_buy_fail,
			"s24.wav"
		},
		{
			SoundManger.SoundEffectType.func_guild_buildingEXP,
			"s22.wav"
		},
		{
			SoundManger.SoundEffectType.func_guild_buildingLevelUp,
			"s26.wav"
		},
		{
			SoundManger.SoundEffectType.func_guild_worship,
			"s27_1.wav"
		},
		{
			SoundManger.SoundEffectType.btn_battle,
			"s28.wav"
		},
		{
			SoundManger.SoundEffectType.btn_guild_editor,
			"s29_1.wav"
		},
		{
			SoundManger.SoundEffectType.story_shake,
			"s1000.wav"
		}
	};

	/// <summary>
	/// Set to loop when Instance creates it; PlayBGM overrides loop for each track and
	/// StopCurrentBackgroundMusic disables the component.
	/// </summary>
	public AudioSource _bgmAudioSource;

	/// <summary>
	/// Carries one-shot effects, and also the single looping effect started by PlayLoopSound.
	/// </summary>
	public AudioSource _sfxAudioSource;

	/// <summary>
	/// Voice lines; its volume follows the SFX setting, not a separate one.
	/// </summary>
	public AudioSource voiceSource;

	/// <summary>
	/// Music clips keyed by the exact name passed in after newline stripping, or by the file name
	/// when filled from a bundle in Preload.
	/// </summary>
	public Dictionary<string, AudioClip> bgmDict = new Dictionary<string, AudioClip>();

	public Dictionary<string, AudioClip> sfxDict = new Dictionary<string, AudioClip>();

	/// <summary>
	/// Bundles opened by Preload, keyed by file path, so that UnloadAll can unload them and their
	/// assets.
	/// </summary>
	public Dictionary<string, AssetBundle> soundBundles = new Dictionary<string, AssetBundle>();

	private static SoundManger _instance;

	/// <summary>
	/// Name of the track actually playing, set only by PlayBGM after Play() and cleared on stop;
	/// UnloadBGM spares this clip.
	/// </summary>
	public string playingBgm = string.Empty;

	public bool isBGMPause;

	/// <summary>
	/// The pending or running PlayBGM coroutine; it is stopped before a new one starts so that only
	/// one can assign the clip.
	/// </summary>
	private Coroutine coBGM;

	/// <summary>
	/// The fade started by BGM_FadeOut; a new music request stops it so that the fade cannot keep
	/// lowering the new track.
	/// </summary>
	private Coroutine coFade;

	/// <summary>
	/// The most recent music name asked for; a load that finishes after the request has changed or
	/// music was stopped compares against this and drops its result.
	/// </summary>
	private string requestedBgm = string.Empty;

	public AudioSource BGAudioSource
	{
		get
		{
			return this._bgmAudioSource;
		}
	}

	/// <summary>
	/// Lazy singleton. On first access it finds or creates the "_soundManager" object, attaches the
	/// component with NGUITools.AddMissingComponent, and creates a BGM, SFX or Voice child source
	/// for each field that is still null.
	/// </summary>
	public static SoundManger Instance
	{
		get
		{
			if (SoundManger._instance == null)
			{
				// An object of that name already in the scene is reused, so sources assigned in
				// the inspector are kept and not recreated.
				GameObject gameObject = GameObject.Find("_soundManager");
				if (!gameObject)
				{
					gameObject = new GameObject("_soundManager");
				}
				SoundManger._instance = NGUITools.AddMissingComponent<SoundManger>(gameObject);
				if (SoundManger._instance._bgmAudioSource == null)
				{
					GameObject gameObject2 = new GameObject("BGM");
					gameObject2.transform.parent = gameObject.transform;
					gameObject2.transform.Reset();
					SoundManger._instance._bgmAudioSource = gameObject2.AddComponent<AudioSource>();
					SoundManger._instance._bgmAudioSource.loop = true;
				}
				if (SoundManger._instance._sfxAudioSource == null)
				{
					GameObject gameObject3 = new GameObject("SFX");
					gameObject3.transform.parent = gameObject.transform;
					gameObject3.transform.Reset();
					SoundManger._instance._sfxAudioSource = gameObject3.AddComponent<AudioSource>();
					SoundManger._instance._sfxAudioSource.loop = false;
				}
				if (SoundManger._instance.voiceSource == null)
				{
					GameObject gameObject4 = new GameObject("Voice");
					gameObject4.transform.parent = gameObject.transform;
					gameObject4.transform.Reset();
					SoundManger._instance.voiceSource = gameObject4.AddComponent<AudioSource>();
					SoundManger._instance.voiceSource.loop = false;
				}
				// Volumes are applied only after all three sources exist, since ResetVolumn skips
				// any null source.
				SoundManger._instance.ResetVolumn();
				// Keeps the manager and its sources alive across scene loads, so cached clips and
				// playing music persist.
				UnityEngine.Object.DontDestroyOnLoad(gameObject);
			}
			return SoundManger._instance;
		}
	}

	/// <summary>
	/// Copies the current settings into the volumes; call it after the settings change. Voice
	/// shares the SFX setting.
	/// </summary>
	public void ResetVolumn()
	{
		if (this._bgmAudioSource != null)
		{
			this._bgmAudioSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingBGM].AsFloat;
		}
		if (this._sfxAudioSource != null)
		{
			this._sfxAudioSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
		}
		if (this.voiceSource != null)
		{
			this.voiceSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
		}
	}

	public static void PlaySound(string soundName)
	{
		SoundManger.Instance.PlaySoundWithName(soundName);
	}

	/// <summary>
	/// None (value 0) is filtered here, so a default-initialised key plays nothing.
	/// </summary>
	public static void PlaySound(SoundManger.SoundEffectType key)
	{
		if (key != SoundManger.SoundEffectType.None)
		{
			SoundManger.Instance.PlaySoundWithKey(key);
		}
	}

	/// <summary>
	/// The key must be in dict_SoundEffectFileNameMapping, because the lookup uses the indexer; an
	/// unmapped key such as None throws KeyNotFoundException.
	/// </summary>
	public static void PlayBackgroundMusic(SoundManger.SoundEffectType key, bool isLoop = true)
	{
		SoundManger.Instance.PlayBackgroundMusicWithKey(key, isLoop);
	}

	public static void PlayBackgroundMusic(string soundName)
	{
		SoundManger.Instance.PlayBackgroundMusicWithName(soundName, true);
	}

	public static void StopBackgroundMusic()
	{
		SoundManger.Instance.StopCurrentBackgroundMusic();
	}

	public static void PauseBackgroundMusic()
	{
		SoundManger.Instance.PauseCurrentBackgroundMusic();
	}

	public static void ResumeBackgroundMusic()
	{
		SoundManger.Instance.ResumeCurrentBackgroundMusic();
	}

	/// <summary>
	/// Only the fade's handle is kept in coFade; a later PlayBackgroundMusicWithName stops it and
	/// restores the setting volume.
	/// </summary>
	public static void BGM_FadeOut(float durnation = 1f)
	{
		SoundManger.Instance.coFade = SoundManger.Instance.StartCoroutine(SoundManger.Instance.BGM_VolumnFade(0f, durnation));
	}

	/// <summary>
	/// Moves the music volume linearly from its current value to vol over durnation seconds of
	/// Time.time, one step per frame. Example: from 0.8 to 0 over 1 second gives amount 0.5 and
	/// volume 0.4 at the half-second mark.
	/// </summary>
	public IEnumerator BGM_VolumnFade(float vol, float durnation)
	{
		WaitForEndOfFrame eof = new WaitForEndOfFrame();
		float from = this._bgmAudioSource.volume;
		float start = Time.time;
		float end = start + durnation;
		// If durnation is 0 or less the loop never runs and the volume jumps straight to vol
		// below.
		while ((double)Time.time < (double)end)
		{
			float amount = Mathf.InverseLerp(start, end, Time.time);
			this._bgmAudioSource.volume = Mathf.Lerp(from, vol, amount);
			yield return eof;
		}
		// Sets the exact target, since the last frame inside the loop usually falls short of
		// amount 1.
		this._bgmAudioSource.volume = vol;
		yield break;
	}

	/// <summary>
	/// Stops and detaches only the voice clip; music and effects keep playing.
	/// </summary>
	public void StopSource()
	{
		if (this.voiceSource != null)
		{
			this.voiceSource.Stop();
			this.voiceSource.clip = null;
		}
	}

	public void PreloadBattleUse()
	{
	}

	/// <summary>
	/// Starts a background load into sfxDict without playing anything. Names already cached are
	/// skipped, but two calls made before the first load finishes will both load.
	/// </summary>
	public void PreloadSoundWithName(string soundName)
	{
		soundName = soundName.RemoveNewLine();
		if (!string.IsNullOrEmpty(soundName) && !this.sfxDict.ContainsKey(soundName))
		{
			base.StartCoroutine(this.LoadSFX(soundName));
		}
	}

	/// <summary>
	/// Plays one effect on repeat through _sfxAudioSource.clip, which replaces any earlier looping
	/// clip; one-shot effects still play over it.
	/// </summary>
	public void PlayLoopSound(string soundName)
	{
		soundName = soundName.ReplaceNewLine();
		if (!string.IsNullOrEmpty(soundName))
		{
			if (this.sfxDict.ContainsKey(soundName))
			{
				AudioClip audioClip = this.sfxDict[soundName];
				// Skipped while the loading screen is shown, so a cached loop requested then is
				// not started.
				if (this._sfxAudioSource != null && !SceneLoading.isShowLoading)
				{
					this._sfxAudioSource.clip = audioClip;
					// This loop flag stays set on the shared SFX source after this call.
					this._sfxAudioSource.loop = true;
					this._sfxAudioSource.Play();
				}
			}
			else
			{
				// On a cache miss the clip is loaded first, and the coroutine then calls this
				// method again.
				base.StartCoroutine(this.playSoundAfterLoaded(soundName, true));
			}
		}
	}

	/// <summary>
	/// Cached clips play at once; uncached ones play after an asynchronous load, so the first
	/// request for a sound is delayed by the load.
	/// </summary>
	private void PlaySoundWithName(string soundName)
	{
		soundName = soundName.ReplaceNewLine();
		if (!string.IsNullOrEmpty(soundName))
		{
			if (this.sfxDict.ContainsKey(soundName))
			{
				AudioClip audioClip = this.sfxDict[soundName];
				this.PlayClip(audioClip);
			}
			else
			{
				base.StartCoroutine(this.playSoundAfterLoaded(soundName, false));
			}
		}
	}

	/// <summary>
	/// Keys not found in the mapping, None among them, are ignored here.
	/// </summary>
	private void PlaySoundWithKey(SoundManger.SoundEffectType key)
	{
		if (this.dict_SoundEffectFileNameMapping.ContainsKey(key))
		{
			string soundName = this.dict_SoundEffectFileNameMapping[key];
			this.PlaySoundWithName(soundName);
		}
	}

	/// <summary>
	/// Uses PlayOneShot so that overlapping effects do not cut each other off; nothing plays while
	/// SceneLoading.isShowLoading is true.
	/// </summary>
	public void PlayClip(AudioClip clip)
	{
		if (this._sfxAudioSource != null && clip != null && !SceneLoading.isShowLoading)
		{
			this._sfxAudioSource.PlayOneShot(clip);
		}
	}

	private void PlayBackgroundMusicWithKey(SoundManger.SoundEffectType key, bool isLoop = true)
	{
		this.PlayBackgroundMusicWithName(this.dict_SoundEffectFileNameMapping[key], isLoop);
	}

	/// <summary>
	/// Starts a music track, reusing the one already playing when the name matches. A cached clip
	/// goes to PlayBGM; otherwise playBgMusicAfterLoaded loads it, and requestedBgm decides whether
	/// it still plays when the load ends.
	/// </summary>
	private void PlayBackgroundMusicWithName(string soundName, bool isLoop = true)
	{
		// Newlines are stripped so the name matches the bgmDict key and the playingBgm comparison
		// below.
		soundName = soundName.Replace(Environment.NewLine, string.Empty).Trim(new char[]
		{
			'\r',
			'\n'
		});
		// A running fade would otherwise keep writing the volume after the new track starts.
		if (this.coFade != null)
		{
			base.StopCoroutine(this.coFade);
			this.coFade = null;
		}
		this.requestedBgm = soundName;
		if (this._bgmAudioSource == null)
		{
			// Only reached when the field is null: the new source goes on this object and not on a
			// BGM child, and it is not set to loop.
			this._bgmAudioSource = base.gameObject.AddComponent<AudioSource>();
		}
		else if (this._bgmAudioSource.isActiveAndEnabled && this._bgmAudioSource.isPlaying)
		{
			// Asking again for the track that is already playing only restores its volume (for
			// example after a fade) and does not restart it.
			if (this.playingBgm == soundName)
			{
				this._bgmAudioSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingBGM].AsFloat;
				return;
			}
			// Stopping clears requestedBgm and disables the source, so the name is set again on
			// the next line and PlayBGM re-enables the source.
			SoundManger.StopBackgroundMusic();
			this.requestedBgm = soundName;
		}
		// Resets the volume to the setting before playback, which also undoes a finished fade to
		// 0.
		this._bgmAudioSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingBGM].AsFloat;
		if (this.bgmDict.ContainsKey(soundName))
		{
			if (this.coBGM != null)
			{
				base.StopCoroutine(this.coBGM);
			}
			this.coBGM = base.StartCoroutine(this.PlayBGM(soundName, isLoop));
		}
		else
		{
			base.StartCoroutine(this.playBgMusicAfterLoaded(soundName, isLoop));
		}
	}

	/// <summary>
	/// Defers playback until the loading screen closes. playingBgm is cleared first, so it stays
	/// empty if the clip has been removed from bgmDict in the meantime.
	/// </summary>
	private IEnumerator PlayBGM(string soundName, bool isLoop)
	{
		while (SceneLoading.isShowLoading)
		{
			yield return null;
		}
		this.playingBgm = string.Empty;
		if (this._bgmAudioSource != null && this.bgmDict.ContainsKey(soundName))
		{
			AudioClip audioClip = this.bgmDict[soundName];
			// Needed because StopCurrentBackgroundMusic disables the source.
			this._bgmAudioSource.enabled = true;
			this._bgmAudioSource.clip = audioClip;
			this._bgmAudioSource.loop = isLoop;
			this._bgmAudioSource.Play();
			this.playingBgm = soundName;
		}
		// Clearing coBGM marks that no start is pending; StopCurrentBackgroundMusic and new
		// requests test this field.
		this.isBGMPause = false;
		this.coBGM = null;
		yield break;
	}

	/// <summary>
	/// Cancels a pending PlayBGM and clears requestedBgm, so a load already running in
	/// playBgMusicAfterLoaded finds a mismatch and does not start its track.
	/// </summary>
	public void StopCurrentBackgroundMusic()
	{
		if (this.coBGM != null)
		{
			base.StopCoroutine(this.coBGM);
			this.coBGM = null;
		}
		this.requestedBgm = string.Empty;
		if (this._bgmAudioSource != null)
		{
			this._bgmAudioSource.Stop();
			// Disabling the source is undone only by PlayBGM; ResumeCurrentBackgroundMusic does
			// not re-enable it.
			this._bgmAudioSource.enabled = false;
		}
		this.isBGMPause = false;
		this.playingBgm = string.Empty;
	}

	/// <summary>
	/// Only pauses; the clip and playingBgm stay, so ResumeCurrentBackgroundMusic continues from
	/// the same position.
	/// </summary>
	public void PauseCurrentBackgroundMusic()
	{
		this.isBGMPause = true;
		this._bgmAudioSource.Pause();
	}

	public void ResumeCurrentBackgroundMusic()
	{
		this.isBGMPause = false;
		if (this._bgmAudioSource != null)
		{
			this._bgmAudioSource.UnPause();
		}
	}

	public void StopVoice()
	{
		this.voiceSource.Stop();
		this.voiceSource.clip = null;
	}

	/// <summary>
	/// The voice is loaded without a cache unless cache is true. The volume is set right after the
	/// coroutine is started, and playback begins only after the file is read.
	/// </summary>
	public void PlayVoice(string audio, bool cache = false)
	{
		base.StartCoroutine(this.PlayClip(this.voiceSource, audio, cache));
		this.voiceSource.volume = Config.CurrentSetting[ConfigKey.kLocalSettingSFX].AsFloat;
	}

	/// <summary>
	/// Builds a path relative to the asset directories, for PlayVoice or VoiceExists; for petId
	/// "12" it gives "/voice/voice_skill_12.mp3".
	/// </summary>
	public string PetSkillVoicePath(string petId)
	{
		return string.Format("/voice/voice_skill_{0}.mp3", petId);
	}

	public string PetSummonVoicePath(string petId)
	{
		return string.Format("/sfx/Pet_Summon_Voice_{0}.mp3", petId);
	}

	public string GodSummonVoicePath(string id)
	{
		return string.Format("/sfx/God_Summon_Voice_{0}.mp3", id);
	}

	/// <summary>
	/// True when the exact file exists under the persistent directory, or when Resources holds a
	/// clip at the same path without its extension. This checks the name as given and not the other
	/// extensions that PlayClip tries.
	/// </summary>
	public bool VoiceExists(string audio)
	{
		string path = (Config.PersistentAssetsDirectory + audio.Trim(new char[]
		{
			'\r',
			'\n'
		})).Replace(Environment.NewLine, string.Empty);
		AudioClip audioClip = Resources.Load<AudioClip>(Path.ChangeExtension((Config.ResourceAssetsDirectory + audio.Trim(new char[]
		{
			'\r',
			'\n'
		})).Replace(Environment.NewLine, string.Empty), null));
		return File.Exists(path) || audioClip != null;
	}

	/// <summary>
	/// Resolves an audio path in this order: the sfxDict cache (only when cache is true), the exact
	/// file under the persistent directory, the same name with .ogg, .wav and then .mp3, and
	/// finally Resources without an extension. File loads play inside LoadSoundToAudioClip; the
	/// cache and Resources results play at the end of this method.
	/// </summary>
	public IEnumerator PlayClip(AudioSource source, string audio, bool cache = false)
	{
		if (audio == null)
		{
			Utility.Log(string.Format("PlayClip() audio = null!", new object[0]));
			yield break;
		}
		string trimmedAudio = audio.Trim(new char[]
		{
			'\r',
			'\n'
		}).Replace(Environment.NewLine, string.Empty);
		string path = Config.PersistentAssetsDirectory + trimmedAudio;
		AudioClip clip = null;
		// The cache is keyed by the untrimmed audio string, the same key that LoadSoundToAudioClip
		// and the end of this method store under.
		if (cache && this.sfxDict.ContainsKey(audio))
		{
			clip = this.sfxDict[audio];
		}
		else if (File.Exists(path))
		{
			// Any extension other than .wav or .ogg is decoded as MPEG.
			AudioType audioType = AudioType.MPEG;
			if (Path.GetExtension(path).Equals(".wav"))
			{
				audioType = AudioType.WAV;
			}
			else if (Path.GetExtension(path).Equals(".ogg"))
			{
				audioType = AudioType.OGGVORBIS;
			}
			yield return base.StartCoroutine(this.LoadSoundToAudioClip(source, audio, path, audioType, cache));
		}
		else
		{
			// Example: "/voice/a.mp3" that is missing becomes a.ogg, a.wav and a.mp3; the .mp3
			// variant is the same path and is checked last.
			string pathWav = Path.ChangeExtension(path, ".wav");
			string pathMp3 = Path.ChangeExtension(path, ".mp3");
			string pathOgg = Path.ChangeExtension(path, ".ogg");
			if (File.Exists(pathOgg))
			{
				path = pathOgg;
				AudioType audioType2 = AudioType.OGGVORBIS;
				yield return base.StartCoroutine(this.LoadSoundToAudioClip(source, audio, path, audioType2, cache));
			}
			else if (File.Exists(pathWav))
			{
				path = pathWav;
				AudioType audioType3 = AudioType.WAV;
				yield return base.StartCoroutine(this.LoadSoundToAudioClip(source, audio, path, audioType3, cache));
			}
			else if (File.Exists(pathMp3))
			{
				path = pathMp3;
				AudioType audioType4 = AudioType.MPEG;
				yield return base.StartCoroutine(this.LoadSoundToAudioClip(source, audio, path, audioType4, cache));
			}
			else
			{
				// Resources paths are relative to a Resources folder and have no extension, so
				// ".mp3" is dropped here.
				string resPath = Config.ResourceAssetsDirectory + trimmedAudio;
				resPath = Path.ChangeExtension(resPath, null);
				ResourceRequest audioClipRequest = Resources.LoadAsync<AudioClip>(resPath);
				yield return audioClipRequest;
				AudioClip audioClip = audioClipRequest.asset as AudioClip;
				if (audioClip == null)
				{
					Utility.Log(string.Format("Play clip error: clip == null!, audio = {0}", path));
					yield break;
				}
				if (audioClip != null && (double)audioClip.length > 0.0)
				{
					// A copy of the Resources clip is kept, so destroying it later in UnloadSFX
					// leaves the original asset intact.
					clip = UnityEngine.Object.Instantiate<AudioClip>(audioClip);
				}
			}
		}
		// Only the cache and Resources branches reach this point with a clip; file loads have
		// already played in LoadSoundToAudioClip and leave clip null.
		if (clip != null)
		{
			if ((double)clip.length > 0.0)
			{
				if (source != null)
				{
					source.clip = clip;
					source.Play();
				}
				else
				{
					// A null source falls back to a one-shot on the voice source, which does not
					// replace its current clip.
					this.voiceSource.PlayOneShot(clip);
				}
				if (cache)
				{
					this.sfxDict[audio] = clip;
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Works out the decoder from the text after the last '.', for example ".wav" from "s97.wav"
	/// gives WAV, and loads the file into dict.
	/// </summary>
	private IEnumerator LoadSoundFromWeb(string key, string folder, Dictionary<string, AudioClip> dict)
	{
		string path = Config.PersistentAssetsDirectory + folder + key.RemoveNewLine();
		int index = path.LastIndexOf('.');
		AudioType type = AudioType.MPEG;
		string ext = path.Substring(index);
		if (ext.Equals(".wav"))
		{
			type = AudioType.WAV;
		}
		else if (ext.Equals(".ogg"))
		{
			type = AudioType.OGGVORBIS;
		}
		yield return this.LoadSoundWWW(path, key, type, dict);
		yield break;
	}

	/// <summary>
	/// Fills dict[key] for a file under folder, with the same extension fallback order as PlayClip:
	/// exact name, then .ogg, .wav, .mp3, then a Resources copy. When nothing is found or the clip
	/// is empty, dict is left unchanged, which callers use to tell failure apart from success.
	/// </summary>
	private IEnumerator LoadSound(string key, string folder, Dictionary<string, AudioClip> dict)
	{
		string path = Config.PersistentAssetsDirectory + folder + key.RemoveNewLine();
		if (File.Exists(path))
		{
			AudioType type = AudioType.MPEG;
			if (Path.GetExtension(path).Equals(".wav"))
			{
				type = AudioType.WAV;
			}
			else if (Path.GetExtension(path).Equals(".ogg"))
			{
				type = AudioType.OGGVORBIS;
			}
			yield return this.LoadSoundWWW(path, key, type, dict);
		}
		else
		{
			string pathWav = Path.ChangeExtension(path, ".wav");
			string pathMp3 = Path.ChangeExtension(path, ".mp3");
			string pathOgg = Path.ChangeExtension(path, ".ogg");
			if (File.Exists(pathOgg))
			{
				path = pathOgg;
				yield return this.LoadSoundWWW(path, key, AudioType.OGGVORBIS, dict);
			}
			else if (File.Exists(pathWav))
			{
				path = pathWav;
				yield return this.LoadSoundWWW(path, key, AudioType.WAV, dict);
			}
			else if (File.Exists(pathMp3))
			{
				path = pathMp3;
				yield return this.LoadSoundWWW(path, key, AudioType.MPEG, dict);
			}
			else
			{
				// Resources.Load is synchronous, so this branch ends within the same frame.
				AudioClip sfx = Resources.Load<AudioClip>(Path.ChangeExtension(Config.ResourceAssetsDirectory + folder + key.RemoveNewLine(), null));
				if (sfx == null)
				{
					yield break;
				}
				if (sfx != null && (double)sfx.length > 0.0)
				{
					dict[key] = UnityEngine.Object.Instantiate<AudioClip>(sfx);
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Reads a local file through WWW, plays it on source (or as a voice one-shot when source is
	/// null) and optionally caches it under audio. A failed read or an empty clip produces nothing
	/// and logs nothing.
	/// </summary>
	public IEnumerator LoadSoundToAudioClip(AudioSource source, string audio, string path, AudioType audioType, bool cache)
	{
		// WWW needs a URL, so the absolute file path is prefixed with the file scheme.
		string @protected = "file:///";
		WWW musicFile = new WWW(@protected + path);
		yield return musicFile;
		if (musicFile != null && musicFile.isDone && string.IsNullOrEmpty(musicFile.error))
		{
			// Arguments are threeD false and stream true, with the decoder chosen by the caller.
			AudioClip audioClip = musicFile.GetAudioClip(false, true, audioType);
			if (audioClip != null && (double)audioClip.length > 0.0)
			{
				if (source != null)
				{
					source.clip = audioClip;
					source.Play();
				}
				else
				{
					this.voiceSource.PlayOneShot(audioClip);
				}
				if (cache)
				{
					this.sfxDict[audio] = audioClip;
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Same read as LoadSoundToAudioClip, but it only stores the clip in dict and plays nothing. An
	/// empty clip is logged; a WWW error is not.
	/// </summary>
	public IEnumerator LoadSoundWWW(string path, string key, AudioType audioType, Dictionary<string, AudioClip> dict)
	{
		string @protected = "file:///";
		WWW musicFile = new WWW(@protected + path);
		yield return musicFile;
		if (musicFile != null && musicFile.isDone && string.IsNullOrEmpty(musicFile.error))
		{
			AudioClip audioClip = musicFile.GetAudioClip(false, true, audioType);
			if (audioClip != null && (double)audioClip.length > 0.0)
			{
				dict[key] = audioClip;
			}
			else
			{
				Debug.LogError("clip: " + audioClip);
			}
		}
		yield break;
	}

	/// <summary>
	/// Loads into bgmDict from /bgm/ for Bgm; every other SoundType, Unknown included, goes to
	/// sfxDict from /sfx/.
	/// </summary>
	public void LoadSound(Subject<AudioClip> promise, string path, SoundManger.SoundType type)
	{
		if (type == SoundManger.SoundType.Bgm)
		{
			base.StartCoroutine(this.LoadSound(promise, "/bgm/", path, this.bgmDict));
		}
		else
		{
			base.StartCoroutine(this.LoadSound(promise, "/sfx/", path, this.sfxDict));
		}
	}

	/// <summary>
	/// Emits the clip through the UniRx subject when the load filled dict, then completes in every
	/// case; a subscriber sees a completion with no value when the file was not found.
	/// </summary>
	private IEnumerator LoadSound(Subject<AudioClip> soundPromise, string folder, string key, Dictionary<string, AudioClip> dict)
	{
		yield return this.LoadSound(key, folder, dict);
		if (dict.ContainsKey(key))
		{
			soundPromise.OnNext(dict[key]);
		}
		soundPromise.OnCompleted();
		yield break;
	}

	/// <summary>
	/// Returns the loader without starting it; the caller must run it with StartCoroutine.
	/// </summary>
	public IEnumerator LoadSFX(string key)
	{
		return this.LoadSound(key, "/sfx/", this.sfxDict);
	}

	public IEnumerator LoadBGM(string key)
	{
		return this.LoadSound(key, "/bgm/", this.bgmDict);
	}

	/// <summary>
	/// Loads an effect that missed the cache, then plays it once or as a loop. When the load fails,
	/// the sound is dropped and only the editor warns about it.
	/// </summary>
	private IEnumerator playSoundAfterLoaded(string soundName, bool loop = false)
	{
		if (!this.sfxDict.ContainsKey(soundName))
		{
			yield return base.StartCoroutine(this.LoadSFX(soundName));
		}
		// Re-enters PlayLoopSound, which then plays from the cache.
		if (loop && this.sfxDict.ContainsKey(soundName))
		{
			this.PlayLoopSound(soundName);
		}
		else if (this.sfxDict.ContainsKey(soundName))
		{
			this.PlayClip(this.sfxDict[soundName]);
		}
		else if (Application.isEditor)
		{
			Debug.LogWarning("Sound(SFX) Not Found:" + soundName);
		}
		yield break;
	}

	/// <summary>
	/// Loads music that missed the cache and then starts it through PlayBGM, unless another track
	/// was requested or music was stopped while the load ran.
	/// </summary>
	private IEnumerator playBgMusicAfterLoaded(string soundName, bool isLoop)
	{
		if (!this.bgmDict.ContainsKey(soundName))
		{
			yield return base.StartCoroutine(this.LoadBGM(soundName));
		}
		// Example: track A starts loading, then B is requested; when A's load finishes
		// requestedBgm is B, so A is stored in bgmDict but not played.
		if (this.requestedBgm != soundName)
		{
			yield break;
		}
		if (this.bgmDict.ContainsKey(soundName))
		{
			if (this.coBGM != null)
			{
				base.StopCoroutine(this.coBGM);
			}
			this.coBGM = base.StartCoroutine(this.PlayBGM(soundName, isLoop));
		}
		else if (Application.isEditor)
		{
			Debug.LogWarning("Sound(BGM) Not Found:" + soundName);
		}
		yield break;
	}

	public IEnumerator LoadSoundBundle()
	{
		yield return null;
		yield break;
	}

	/// <summary>
	/// Opens the bundle at path once and files every AudioClip in it into bgmDict when its folder
	/// name ends with "bgmusic", and into sfxDict otherwise. Clips are keyed by file name including
	/// the extension; a later clip with the same name overwrites an earlier one. A missing file
	/// does nothing.
	/// </summary>
	public void Preload(string path)
	{
		if (!this.soundBundles.ContainsKey(path))
		{
			if (File.Exists(path))
			{
				AssetBundle assetBundle = AssetBundle.LoadFromMemory(File.ReadAllBytes(path));
				foreach (string text in assetBundle.GetAllAssetNames())
				{
					FileInfo fileInfo = new FileInfo(text);
					string name = fileInfo.Name;
					AudioClip audioClip = assetBundle.LoadAsset<AudioClip>(text);
					if (audioClip)
					{
						if (fileInfo.DirectoryName.EndsWith("bgmusic"))
						{
							this.bgmDict[name] = audioClip;
						}
						else
						{
							this.sfxDict[name] = audioClip;
						}
					}
				}
				// The bundle stays loaded so that its clips remain valid until UnloadAll.
				this.soundBundles[path] = assetBundle;
			}
		}
	}

	/// <summary>
	/// Unloading the bundles with true also destroys the clips loaded from them; the dictionaries
	/// are then cleared. UnloadBGM still keeps the entry for the playing track.
	/// </summary>
	public void UnloadAll()
	{
		foreach (KeyValuePair<string, AssetBundle> keyValuePair in this.soundBundles)
		{
			keyValuePair.Value.Unload(true);
		}
		this.soundBundles.Clear();
		this.UnloadBGM();
		this.UnloadSFX();
	}

	/// <summary>
	/// Destroys every cached effect clip, including any that is playing or looping on the SFX
	/// source.
	/// </summary>
	public void UnloadSFX()
	{
		foreach (KeyValuePair<string, AudioClip> keyValuePair in this.sfxDict)
		{
			UnityEngine.Object.Destroy(keyValuePair.Value);
		}
		this.sfxDict.Clear();
	}

	/// <summary>
	/// Destroys and removes all cached music except playingBgm, so the current track keeps playing
	/// and a repeat request for it hits the cache.
	/// </summary>
	public void UnloadBGM()
	{
		// Keys are collected first because removing from a Dictionary while enumerating it throws
		// InvalidOperationException.
		List<string> list = new List<string>();
		foreach (KeyValuePair<string, AudioClip> keyValuePair in this.bgmDict)
		{
			if (!keyValuePair.Key.Equals(this.playingBgm))
			{
				UnityEngine.Object.Destroy(keyValuePair.Value);
				list.Add(keyValuePair.Key);
			}
		}
		foreach (string key in list)
		{
			this.bgmDict.Remove(key);
		}
	}

	/// <summary>
	/// Inspector context-menu action that logs the counts and names of both caches, as two separate
	/// log entries.
	/// </summary>
	[ContextMenu("PrintLoadedSound")]
	public void PrintLoadedSound()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine("BGM:" + this.bgmDict.Count);
		foreach (string value in this.bgmDict.Keys)
		{
			stringBuilder.AppendLine(value);
		}
		Debug.Log(stringBuilder.ToString());
		// Setting Length to 0 empties the builder so it can be reused for the SFX list.
		stringBuilder.Length = 0;
		stringBuilder.AppendLine("SFX:" + this.sfxDict.Count);
		foreach (string value2 in this.sfxDict.Keys)
		{
			stringBuilder.AppendLine(value2);
		}
		Debug.Log(stringBuilder.ToString());
	}

	/// <summary>
	/// Opens the bundle file, stores the clip named key into dict and unloads the bundle with
	/// false, which keeps the loaded clip usable. audioType is not used, and a missing file or clip
	/// leaves dict unchanged.
	/// </summary>
	public IEnumerator LoadSoundFormAB(string path, string key, AudioType audioType, Dictionary<string, AudioClip> dict)
	{
		string path2 = path;
		string text = Path.GetFileNameWithoutExtension(key);
		Debug.Log(path2 + ", " + text);
		if (File.Exists(path2))
		{
			AssetBundle soundBundle = AssetBundle.LoadFromFile(path2);
			if (soundBundle != null)
			{
				AudioClip audioClip = soundBundle.LoadAsset<AudioClip>(key);
				if (audioClip != null)
				{
					dict[key] = audioClip;
					Debug.Log("load audio success: " + audioClip.name);
				}
				soundBundle.Unload(false);
			}
		}
		yield return null;
		yield break;
	}

	/// <summary>
	/// Keys for dict_SoundEffectFileNameMapping; None is the default value and has no file.
	/// </summary>
	public enum SoundEffectType
	{
		None,
		func_summon,
		func_achievement_reach,
		battle_connet_new_rune,
		battle_roll_back_rune,
		battle_success,
		battle_fail_01,
		battle_fail_02,
		battle_remove_rune,
		battle_turn_end,
		battle_boss_wave,
		battle_skill_ready,
		battle_treasure_chest,
		battle_get_coin,
		battle_god_btn_click,
		battle_skill_cut_scene,
		battle_get_crown,
		battle_retry_btn_click,
		battle_result_add_exp,
		battle_acc_rank_up,
		battle_buff01,
		battle_debuff01,
		battle_buff02,
		battle_debuff02,
		battle_rune_bomb,
		battle_rune_thunder,
		battle_rune_line,
		battle_hp_recover,
		battle_continue,
		btn_blocked,
		btn_valueChange,
		btn_confirm,
		btn_cancel,
		popup_show_alert,
		popup_show_normal,
		page_change,
		btn_footer,
		btn_nonFooter,
		popup_close,
		btn_back,
		func_dailyReward_clear,
		reward_getOnce,
		reward_getAll,
		reward_seal,
		func_pet_levelUp,
		func_pet_qualityUp,
		func_pet_potentia,
		func_pet_starUp,
		func_summon_backpack,
		func_god_starUp,
		func_god_levelUp_normal,
		func_god_levelUp_bigPoint,
		btn_changeTeam,
		func_buy_success,
		func_buy_fail,
		func_guild_buildingEXP,
		func_guild_buildingLevelUp,
		func_guild_worship,
		btn_battle,
		btn_guild_editor,
		story_shake
	}

	/// <summary>
	/// Chooses the target cache in LoadSound(Subject, ...); only Bgm is treated specially.
	/// </summary>
	public enum SoundType
	{
		Unknown,
		Sfx,
		Bgm
	}
}
