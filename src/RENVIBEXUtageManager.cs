using System.Collections.Generic;
using UnityEngine;
using Utage;

/// <summary>
/// Plays a companion episode's Utage scenario (its "video") over the game and brings the game back
/// when it ends. One object, made on first use and kept across scenes; the Utage engine sits on it.
/// OnClickVideo starts scenario label (e.g. "123": companion 12, episode 3), hiding the pages while
/// it plays when sethidden; the engine's OnClear, or Close when the player shuts it early, ends it:
/// the pages come back and the BGM queued by AddPlayBGMOnClear starts.
/// ForceClose marks that the last scenario was shut before its end; callers then open the
/// episode's detail page directly instead of the scenario.
/// </summary>
public class RENVIBEXUtageManager : MonoBehaviour
{
    static RENVIBEXUtageManager instance;

    public static RENVIBEXUtageManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("RENVIBEXUtageManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<RENVIBEXUtageManager>();
            }
            return instance;
        }
    }

    public AdvEngine engine;
    public bool ForceClose;

    /// <summary>The scenario running now (null when none), its kind (e.g. "Chapter") and whether it may be skipped.</summary>
    public string CurrentScenario { get; private set; }
    public string ScenarioType { get; private set; }
    public bool CanSkip { get; private set; }

    public bool IsPlaying
    {
        get { return CurrentScenario != null; }
    }

    bool pagesHidden;
    readonly List<string> bgmOnClear = new List<string>();

    void Awake()
    {
        instance = this;
        if (engine == null)
        {
            engine = gameObject.GetComponent<AdvEngine>() ?? gameObject.AddComponent<AdvEngine>();
        }
        engine.OnClear.AddListener(OnEngineClear);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void OnClickVideo(string scenarioLabel, bool sethidden, string scenarioType, bool canSkip)
    {
        if (IsPlaying)
        {
            Finish(true);
        }
        ForceClose = false;
        CurrentScenario = scenarioLabel;
        ScenarioType = scenarioType;
        CanSkip = canSkip;
        bgmOnClear.Clear();
        pagesHidden = sethidden;
        if (sethidden)
        {
            MainSceneController.ActivateMainScene(false);
        }
        SoundManger.StopBackgroundMusic();
        engine.JumpScenario(scenarioLabel);
    }

    /// <summary>Plays bgm once the running scenario ends.</summary>
    public void AddPlayBGMOnClear(string bgm)
    {
        if (!string.IsNullOrEmpty(bgm))
        {
            bgmOnClear.Add(bgm);
        }
    }

    /// <summary>The player shuts the scenario before its end.</summary>
    public void Close()
    {
        if (IsPlaying)
        {
            Finish(true);
        }
    }

    void OnEngineClear(AdvEngine advEngine)
    {
        if (IsPlaying)
        {
            Finish(false);
        }
    }

    void Finish(bool forced)
    {
        ForceClose = forced;
        CurrentScenario = null;
        if (pagesHidden)
        {
            pagesHidden = false;
            MainSceneController.ActivateMainScene(true);
        }
        foreach (string bgm in bgmOnClear)
        {
            SoundManger.PlayBackgroundMusic(bgm);
        }
        bgmOnClear.Clear();
    }
}
