/*
 * Displays a death-match result panel and reports when it is finished through an observable that
 * only completes and never emits. Show turns on the labels, the win or lose object and its music,
 * then plays the Spine entry animation with idle queued after it. Without a confirm button, the
 * observable completes 3 seconds after the entry animation ends. With one, it completes on
 * OnConfirmClicked. Each Show call replaces the subject, so only the latest caller is completed.
 */
using System;
using GameEngine_Battle;
using Spine.Unity;
using UniRx;
using UnityEngine;

public class DeathMatchResultPage : MonoBehaviour
{
    public GameObject winObj;
    public GameObject loseObj;
    public UILabel scoreReward;
    public UILabel currencyReward;
    public DeathMatchBattleCell[] battleResultCellList;
    public UIButton confirmBtn;
    
    private global::UniRx.Subject<global::UniRx.Unit> context = default ( global::UniRx.Subject<UniRx.Unit> );
    
    public UniRx.IObservable<Unit> Show(bool win, bool showConfirmBtn = false, int scoreEarn = 0, int currencyEarn = 0)
    {
        gameObject.SetActive(true);
        if (scoreEarn != 0) {
            scoreReward.gameObject.SetActive(true);
            // Negative scores are written with a separated sign, for example -5 becomes "- 5". A
            // zero value leaves the label's active state untouched.
            this.scoreReward.text = scoreEarn > 0 ? "+ " + scoreEarn : "- " + (-scoreEarn);
        }
        if (currencyEarn != 0) {
            currencyReward.gameObject.SetActive(true);
            this.currencyReward.text = "+ " + currencyEarn;
        }
        if (showConfirmBtn) {
            confirmBtn.gameObject.SetActive(true);
        }
        context = new Subject<Unit> ();
        var result = loseObj;
        if (win) {
            result = winObj;
            SoundManger.PlayBackgroundMusic (SoundManger.SoundEffectType.battle_success);
        } else {
            SoundManger.PlayBackgroundMusic(SoundManger.SoundEffectType.battle_fail_02);
        }
        result.gameObject.SetActive(true);
        var anim = result.GetComponentInChildren<SkeletonAnimation>();
        if (anim) {
            anim.state.SetAnimation(0, ECoreGameComp.ANI_NAME_KEY_ENTRY, false);
            // Idle loops on the same track once the single entry play ends.
            anim.state.AddAnimation(0, ECoreGameComp.ANI_NAME_KEY_IDLE, true, 0);
            if (!showConfirmBtn)
            {
                // Declared before assignment so the handler can remove itself from End.
                Spine.AnimationState.TrackEntryDelegate onEnd = null;
                onEnd = delegate(Spine.TrackEntry entry) {
                    // End also fires for other track entries, such as idle, so only the entry
                    // animation starts the timer.
                    if (entry.Animation.Name == ECoreGameComp.ANI_NAME_KEY_ENTRY)
                    {
                        anim.state.End -= onEnd;
                        // AddTo(this) ties the timer subscription to this component's lifetime.
                        Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(x => {
                            context.OnCompleted();
                        }).AddTo(this);
                    }
                };
                anim.state.End += onEnd;
            }
        }
        return context.AsObservable();
    }

    public void setBattleResults(GameEngine_Battle.DeathMatchBattle[] results) {
        // Assumes battleResultCellList has at least as many cells as results.
        for (int i = 0; i < results.Length; i++) {
            battleResultCellList[i].gameObject.SetActive (true);
            battleResultCellList[i].SetupBattleDetail(results[i]);
        }
    }

    public void OnConfirmClicked() {
        // context is null until Show has run once.
        if (context != null) {
            context.OnCompleted();
        }
    }

    public void ShowFinalResult() {
	
    }
}
