/*
 * Positions a Spine skeleton's object and starts its looping animations, taking each animation's
 * position, rotation, scale and speed from nested serialized dictionaries and falling back to
 * static defaults. Playing an animation applies its transform first, then either queues the
 * animation or replaces the current one on track 0, with no crossfade. Sound effects come from
 * "PlaySound" event markers, which are read once into a map keyed by animation name. A
 * self-renewing UniRx timer chain then keeps playing random entries from that map, and only one
 * chain runs at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using System;
using TMPro;
using Newtonsoft.Json;
using GalroVioFrameWork;
using UnityEngine.Events;
using Galvalor.Manager;
using UniRx;
using TMPEffect;
using System.Linq;

public class CompanionAnimationProxy : MonoBehaviour
{
    [SerializeField] public CompanionAniNameDictionary animationSpeedMaping;
    [SerializeField] public CompanionAniNameTransformDictionary animationTransformMaping;

    public int EpisodeId = 1; // Default Value 1

    public float PlaySoundSpeed = 1f; // 撥放音效的速度


    /// <summary>
    /// Selected animation used only by the editor helpers below, not the animation currently
    /// playing.
    /// </summary>
    public CompanionAnimationName showCase;
    public CompanionAnimationSpeed showSpeed;

    public bool IsDebugMode;

    [SerializeField] public SkeletonAnimation skeleton;

    /// <summary>
    /// Keys are Spine animation names, matched against enum names through ToString; an empty list
    /// means the animation has no PlaySound events.
    /// </summary>
    Dictionary<string, List<string>> SoundMap = new Dictionary<string, List<string>>();
    /// <summary>
    /// Holds the single active sound loop, which is disposed before a new one starts.
    /// </summary>
    IDisposable autoPlaySoundStream;

    CompanionAnimationName lastShowCase;

    /// <summary>
    /// Reads 0 when no skeleton is assigned, and writes are then ignored.
    /// </summary>
    public float PlaybackSpeed
    {
        get
        {
            if (skeleton != null)
            {
                return skeleton.timeScale;
            }
            return 0;
        }
        set
        {
            if (skeleton != null)
            {
                skeleton.timeScale = value;
            }
        }
    }

    bool IsClicking = false;
    /// <summary>
    /// Both dictionary levels must contain an entry, otherwise the static default is used; for
    /// example, a Click speed with no mapping gives 3.5.
    /// </summary>
    public float GetSpeedSetting(CompanionAnimationName name, CompanionAnimationSpeed speed)
    {
        if (animationSpeedMaping.ContainsKey(name) && animationSpeedMaping[name].ContainsKey(speed))
        {
            return animationSpeedMaping[name][speed];
        }
        return CompanionAniDefaultSetting.GetDefaultSpeed(speed);
    }


    /// <summary>
    /// Missing entries fall back through borrowed mappings, Train_Touch to Train_Idle and
    /// animation04 to animation03, before the static default: scale (1,1,1), position and rotation
    /// zero.
    /// </summary>
    public Vector3 GetTransformSetting(CompanionAnimationName name, CompanionAnimationTransform transform)
    {
        if (animationTransformMaping.ContainsKey(name) && animationTransformMaping[name].ContainsKey(transform))
        {
            return animationTransformMaping[name][transform];
        }

        if (name == CompanionAnimationName.Train_Touch)
        {
            return GetTransformSetting(CompanionAnimationName.Train_Idle, transform);
        }

        if (name == CompanionAnimationName.animation04)
        {
            return GetTransformSetting(CompanionAnimationName.animation03, transform);
        }

        return CompanionAniDefaultSetting.GetDefaultTransform(transform);
    }

    public bool HasAnimation(CompanionAnimationName ani)
    {
        // Enum member names must equal the skeleton's animation names exactly, or nothing plays.
        return skeleton != null && skeleton.state != null && skeleton.state.Data.SkeletonData.FindAnimation(ani.ToString()) != null;
    }

    public void PlaySoundAuto(CompanionAnimationName ani)
    {
        // Lazy first load; with no skeleton the map stays empty and the load is retried on every
        // call.
        if (SoundMap.Count == 0)
        {
            FetchSoundEffect();
        }

        if (autoPlaySoundStream != null)
        {
            autoPlaySoundStream.Dispose();
        }

        string aniName = ani.ToString();
        if (SoundMap.ContainsKey(aniName))
        {
            var soundList = SoundMap[aniName];
            if (soundList == null || soundList.Count == 0)
            {
                return;
            }


            // Waits a random 0–1.5 s, then PlaySoundSpeed seconds, so with PlaySoundSpeed 1 sounds
            // are 1–2.5 s apart. Completion, whether after a sound or because the object is
            // inactive, restarts the chain, which runs until it is replaced or the component is
            // destroyed through AddTo.
            autoPlaySoundStream = Observable.Timer(TimeSpan.FromSeconds(UnityEngine.Random.Range(0, 1.5f))).TakeWhile(x => this.gameObject.activeInHierarchy)
            .Delay(TimeSpan.FromSeconds(PlaySoundSpeed))
            .Do(x => {
                if (this.gameObject.activeInHierarchy)
                {
                    // Stopping the shared source first keeps sounds from overlapping.
                    SoundManger.Instance._sfxAudioSource.Stop();
                    SoundManger.PlaySound(soundList[UnityEngine.Random.Range(0, soundList.Count)]);
                }
            })
            .DoOnCompleted(() => {
                this.PlaySoundAuto(ani);
            })
            .Subscribe().AddTo(this);
        }
    }

    public void PlayAnimation(CompanionAnimationName ani, float delay = 0.3f)
    {
        if (HasAnimation(ani))
        {
            // The transform is applied before the animation starts so the pose appears at its
            // mapped place.
            var tempCharacter = this.gameObject.transform;
            tempCharacter.localPosition = GetTransformSetting(ani, CompanionAnimationTransform.Position);
            tempCharacter.localRotation = Quaternion.Euler(GetTransformSetting(ani, CompanionAnimationTransform.Rotation));
            tempCharacter.localScale = GetTransformSetting(ani, CompanionAnimationTransform.Scale);

            // A zero default mix makes animations switch instantly instead of blending.
            skeleton.state.Data.DefaultMix = 0f;
            // Queued after the current entry on track 0 and always looped; delay is in seconds.
            skeleton.state.AddAnimation(0, ani.ToString(), true, delay);
        }
    }

    public void SetAnimation(CompanionAnimationName ani, bool loop = true)
    {
        if (HasAnimation(ani))
        {
            var tempCharacter = this.gameObject.transform;
            tempCharacter.localPosition = GetTransformSetting(ani, CompanionAnimationTransform.Position);
            tempCharacter.localRotation = Quaternion.Euler(GetTransformSetting(ani, CompanionAnimationTransform.Rotation));
            tempCharacter.localScale = GetTransformSetting(ani, CompanionAnimationTransform.Scale);

            skeleton.state.Data.DefaultMix = 0f;
            // Replaces the current animation at once, and TrackTime 0 restarts it from its first
            // frame.
            skeleton.state.SetAnimation(0, ani.ToString(), loop).TrackTime = 0;
        }
    }

    public void FetchSoundEffect()
    {
        if (skeleton == null)
        {
            return;
        }
        var state = skeleton.state;
        if (state != null)
        {
            // Rebuilt from scratch; if an exception is swallowed below, the animations read so far
            // stay in the map.
            SoundMap = new Dictionary<string, List<string>>();
            try
            {
                foreach (var animation in state.Data.SkeletonData.Animations)
                {
                    List<string> soundList = new List<string>();
                    foreach (var timeline in animation.Timelines)
                    {
                        if (timeline is EventTimeline)
                        {
                            var eventTimeline = (timeline as EventTimeline);
                            // Duplicate sound names are kept, so they are picked more often by the
                            // random choice.
                            for (int i = 0; i < eventTimeline.FrameCount; i ++)
                            {
                                var ev = eventTimeline.Events[i];
                                if (ev.Data.name == "PlaySound")
                                {
                                    soundList.Add(ev.String);
                                }
                            }
                        }
                    }

                    // Every animation gets an entry, even an empty one, which PlaySoundAuto treats
                    // as silent.
                    SoundMap[animation.name] = soundList;
                }
            }

            catch (Exception)
            {
            }
        }

    }
    void Start()
    {

    }

    public void UpdateEditorPlaySpeed(CompanionAnimationSpeed speed)
    {
        if (skeleton != null)
        {
            // Applies the showCase animation's mapped speed for the given state.
            skeleton.timeScale = GetSpeedSetting(showCase, speed);
        }
    }

    public void UpdateEditorTransform()
    {
        var tempCharacter = this.gameObject.transform;
        tempCharacter.localPosition = GetTransformSetting(showCase, CompanionAnimationTransform.Position);
        tempCharacter.localRotation = Quaternion.Euler(GetTransformSetting(showCase, CompanionAnimationTransform.Rotation));
        tempCharacter.localScale = GetTransformSetting(showCase, CompanionAnimationTransform.Scale);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
// speed
public static class CompanionAniDefaultSetting
{
    /// <summary>
    /// Fallback playback speeds, used when an animation has no mapped speed for a state.
    /// </summary>
    public static float NormalSpeed = 1f;
    public static float ClickSpeed = 3.5f;
    public static float MaxSpeed = 2f;
    public static float FinishSpeed = 1f;

    /// <summary>
    /// Unknown states default to NormalSpeed.
    /// </summary>
    public static float GetDefaultSpeed(this CompanionAnimationSpeed speedState)
    {
        switch (speedState)
        {
            case CompanionAnimationSpeed.Click:
                return ClickSpeed;
            case CompanionAnimationSpeed.Normal:
                return NormalSpeed;
            case CompanionAnimationSpeed.Max:
                return MaxSpeed;
            case CompanionAnimationSpeed.Finish:
                return FinishSpeed;
            default:
                return NormalSpeed;
        }
    }

    public static Vector3 GetDefaultTransform(this CompanionAnimationTransform transform)
    {
        if (transform == CompanionAnimationTransform.Scale)
        {
            return new Vector3(1, 1, 1);
        }
        else
        {
            return new Vector3(0, 0, 0);
        }
    }
}

/// <summary>
/// Concrete subclasses let the nested maps be edited in the Inspector.
/// </summary>
[Serializable]
public class CompanionAniSpeedDictionary : SerializableDictionary<CompanionAnimationSpeed, float> { }

[Serializable]
public class CompanionAniNameDictionary : SerializableDictionary<CompanionAnimationName, CompanionAniSpeedDictionary> { }

[Serializable]
public class CompanionAniNameTransformDictionary : SerializableDictionary<CompanionAnimationName, CompanionAniTransformDictionary> { }

[Serializable]
public class CompanionAniTransformDictionary : SerializableDictionary<CompanionAnimationTransform, Vector3> { }
