/*
 * Edits up to four PVP skill ids held in labels. Saved values are loaded from player prefs by
 * index. Continue parses the labels, saves non-zero values, deletes zeros and passes the array to
 * OnContinue. Reset clears both the prefs and the labels.
 */
using UnityEngine;
using System;
using System.Linq;

public class PVPSkillTestWindow : PopupPageContainer {
    public Action<int[]> OnContinue;
    public UILabel[] skills;

    protected override void Start() {
        base.Start();
    }

    private string[] playerPrefKeys = new string[] {
        "PVPSkillTest1",
        "PVPSkillTest2",
        "PVPSkillTest3",
        "PVPSkillTest4",
    };

    public void loadDefault() {
        for (var i = 0; i < playerPrefKeys.Length; i++) {
            if (PlayerPrefs.HasKey(playerPrefKeys[i]) && i<skills.Length) {
                skills[i].text = PlayerPrefs.GetInt(playerPrefKeys[i]).ToString();
            }
        }
    }

    public void setSkills(int[] passives) {
        // passives must not be longer than skills, or the index goes out of range.
        for (int i = 0; i < passives.Length; i++) {
            var passive = passives[i];
            skills[i].text = passives[i]+"";
        }
    }

    public void OnContinueClicked() {

        if (OnContinue != null) {
            var output = skills.Select(x => {
                try {
                    // Blank or unparsable text becomes 0, so abc gives 0 and deletes its saved
                    // key.
                    if (string.IsNullOrEmpty(x.text)) {
                        return 0;
                    }
                    return int.Parse(x.text);
                } catch {
                    return 0;
                }
            }).ToArray();

            // The loop reads four entries, so skills must hold at least four labels.
            for (int i = 0; i < playerPrefKeys.Length; i++) {
                if (output[i] == 0) {
                    PlayerPrefs.DeleteKey(playerPrefKeys[i]);
                } else {
                    PlayerPrefs.SetInt(playerPrefKeys[i], output[i]);
                }
            }

            OnContinue(output);
        };
    }

    public void OnResetClicked() {
        foreach(var skill in playerPrefKeys) {
            PlayerPrefs.DeleteKey(skill);
        }
        foreach (var skillLabel in skills) {
            skillLabel.text="";
        }
    }
}
