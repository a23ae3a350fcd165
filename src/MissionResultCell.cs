/*
 * A result cell for one battle mission's reward. It shows the reward icon, a localized
 * description, and a crown and status sprite that follow Status. Setting Status redraws the cell
 * at once, and Awake sets Not_Get so a new cell starts with the status hidden. ImportMission fills
 * the icon and looks up the description key in the system config by mission ID. The Just_Get state
 * also runs a crown pop animation with a sound.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine_Battle;
using LitJson;
using UnityEngine;

public class MissionResultCell : MonoBehaviour {
    public enum MissionStatus {
        Not_Get = 0,
        Just_Get = 1,
        Got = 2
    }

    public RewardData RewardData;

    [SerializeField] protected RewardIconController  _rewardIcon;
    [SerializeField] protected UISprite              _crownSprite;
    [SerializeField] protected UILabel               _descriptionLabel;
    [SerializeField] protected UISprite              _statusSprite;

    [SerializeField] protected GameObject            _lightBurst;

    private MissionStatus _status;

    public MissionStatus Status {
        get { return _status; }
        // The setter redraws even when the value is unchanged, so setting Just_Get again starts
        // another animation coroutine.
        set {
            _status = value;
            updateStatusUI ();
        }
    }

    void Awake () {
        Status = MissionStatus.Not_Get;
    }

    void Start () {
    }

    void Update () {
    }

    public void ImportMission (BattleMission mission) {
        this.RewardData = mission.RewardData;
        _rewardIcon.SetupRewardData (mission.RewardData);
        // The config value found under battle_mission_setting, mission ID, description is a
        // localization key.
        _descriptionLabel.text = Localization.Get(Config.CurrentSetting [ConfigKey.kSysConfig]["battle_mission_setting"][mission.MissionId] ["description"].Value);
    }

    private void updateStatusUI () {
        switch (Status) {
        case MissionStatus.Just_Get: {
                _crownSprite.spriteName = "Crown_Off_B";
                _statusSprite.spriteName = "Text_Get";
                _statusSprite.width = 100;
                _statusSprite.height = 44;
                // Alpha is left for justGetAnimation to set, unlike the other states.
                StartCoroutine(justGetAnimation());
            }
            break;

        case MissionStatus.Got: {
                _crownSprite.spriteName = "Crown_On_B";
                _statusSprite.spriteName = "Got2";
                _statusSprite.alpha = 1;
                _statusSprite.width = 100;
                _statusSprite.height = 35;
            }
            break;

        // Covers Not_Get and hides the status text with an empty sprite and zero alpha.
        default: {
                _crownSprite.spriteName = "Crown_Off_B";
                _statusSprite.spriteName = "";
                _statusSprite.alpha = 0;
            }
            break;

        }
    }

    private IEnumerator justGetAnimation() {
        SoundManger.PlaySound (SoundManger.SoundEffectType.battle_get_crown);

        // Hidden first so the TweenScale and TweenAlpha enabled below start from an invisible
        // sprite.
        _statusSprite.alpha = 0;
        _lightBurst.gameObject.SetActive (true);
        AudioSource effect = _lightBurst.GetComponentInChildren<AudioSource>();
        if (effect != null) {
            // The burst's own audio is muted, leaving the crown sound played above.
            effect.volume = 0;
        }

        // Prepare the status sprite
        _statusSprite.GetComponent<TweenScale>().enabled = true;
        _statusSprite.GetComponent<TweenAlpha>().enabled = true;

        // Crown pops to 1.2 over 0.3 s, switches to the lit sprite, shrinks to 0.8 over 0.1 s,
        // then settles at 1 over 0.05 s.
        CommonMethod.scaleTo (_crownSprite.gameObject, new Vector3 (1.2f, 1.2f, 1.2f), 0.3f, 0, UITweener.Style.Once, UITweener.Method.Linear, null);
        yield return new WaitForSeconds (0.3f);
        _crownSprite.spriteName = "Crown_On_B";
        CommonMethod.scaleTo (_crownSprite.gameObject, new Vector3 (0.8f, 0.8f, 0.8f), 0.1f, 0, UITweener.Style.Once, UITweener.Method.Linear, null);
        yield return new WaitForSeconds (0.1f);
        CommonMethod.scaleTo (_crownSprite.gameObject, Vector3.one, 0.05f, 0, UITweener.Style.Once, UITweener.Method.Linear, null);
        yield return null;
    }
}
