/*
 * A card that either shows a preview or buys a reward when tapped. Face up, a tap asks the
 * controller for the preview. Face down, a tap checks gems and starts a paid draw; on success it
 * shows the drawn reward, flips the card and reports it through updateCardController. While
 * inAnimation is set, Update keeps the visible sprite in step with the card's rotation. RotateCard
 * either ends in AnimationFinish or, for a shuffle, chains into CollectCard, and ShuffleCard later
 * returns the card to the position CollectCard saved. The static waitApi is shared by every
 * CardReward, so one pending draw blocks taps on all cards.
 */
using UnityEngine;

/// <summary>
/// A flip card. Face up, a tap ends the preview of the prizes (the controller turns every card over
/// and shuffles them). Face down, a tap spends gems to draw a reward from the server.
/// </summary>
public class CardReward : MonoBehaviour {

    public CardReward.UpdateCardControllerDelegate updateCardController;
    public CardReward.ShuffleRewardDelegate shuffleReward;
    public CardReward.CardAnimationDelegate cardAnimationEnd;
    public UISprite frontSprite;
    public UISprite backSprite;
    public RewardIconController rewardIcon;
    public UILabel rewardNameLabel;
    public TweenPosition collectTween, shuffleTween;
    public bool choosed, inAnimation;
    public static bool waitApi;
    int cardID;
    RewardData reward;
    Vector3 oriPos;

    bool isFront = true;
    PVPTowerCardController cardController;

    public void SetupData(int cardID, RewardData reward, PVPTowerCardController cardController)
    {
        this.cardID = cardID;
        this.cardController = cardController;
        RefreshReward(reward);
    }

    void Update()
    {
        if (inAnimation) {
            // Compares the quaternion y components, and a 90-degree turn about y gives about 0.707
            // (sin 45°), so the face switches when the card's y component crosses that value.
            if (transform.localRotation.y >= Quaternion.Euler(0, 90, 0).y) {
                isFront = true;
                frontSprite.gameObject.SetActive(true);
                backSprite.gameObject.SetActive(false);
            } else {
                isFront = false;
                frontSprite.gameObject.SetActive(false);
                backSprite.gameObject.SetActive(true);
            }
        }
    }

    public void RefreshReward(RewardData reward)
    {
        this.reward = reward;
        rewardIcon.SetupRewardData(reward);
        rewardNameLabel.text = Converter.GetAssetName(reward.RewardType, reward.AssetId);
    }

    public void ChooseCard()
    {
        // A card already drawn, one still turning, or any card waiting for the server ignores the
        // tap.
        if (choosed || inAnimation || waitApi) {
            return;
        }

        if (isFront) {
            cardController.CardPreView();
        } else {
            // Not enough gems opens a confirm dialog that can lead to the gem shop, and no request
            // is sent.
            if (cardController.GetOpenCost() > MainGameController.RunningGame.playerInfo.GemsAmount) {
                UIAlert alert = Utility.ShowConfirmDialog(Localization.Get("GemNoEnoughTitle"),
                    Localization.Get("GemNoEnoughAndAskMessage"), () => {
                        Utility.ShowGemShopDialog(true);
                    }, () => {
                        Utility.CloseLastAlert();
                    });
                alert.panel.transform.localPosition = new Vector3(0f,0f,-120f); // 修改UIAlert的位置為設定中間 (因為切換成UIRoot後位置寫死，會跑掉)
                alert.transform.Reset();
                alert.TouchBlocker(true);
                return;
            }
            // Both flags are set before the request so further taps on this or any other card are
            // ignored until a callback clears them.
            waitApi = true;
            inAnimation = true;
            // Requests the draw with the current cost and the next open count. The three callbacks
            // handle success, failure, and the case where the server returns a newer count and
            // reward list for the controller to resync.
            PVPTowerManager.instance.DrawCardReward(cardController.GetOpenCost(),cardController.openCount + 1,(data) => {
                waitApi = false;
                inAnimation = false;
                RefreshReward(data);
                // RotateCard must run after inAnimation is cleared and before choosed is set,
                // since its guard returns early on either flag.
                RotateCard();
                // Once choosed is set the card takes no more taps or rotations, and
                // AnimationFinish shows the reward popup and effect.
                choosed = true;
                if (updateCardController != null) {
                    updateCardController(this, data);
                }
            }, () => {
                waitApi = false;
                inAnimation = false;
            }, (newCount, newRewardList) => {
                waitApi = false;
                inAnimation = false;
                cardController.RefreshNotSyncData(newCount, newRewardList);
            });
        }
    }

    public void RotateCard(bool needShuffle = false)
    {
        if (choosed || inAnimation) {
            return;
        }
        inAnimation = true;
        Quaternion targetRotation = Quaternion.Euler(0, 0, 0);
        // A positive y component turns the card back to 0 degrees, otherwise it turns to -180;
        // with identity rotation (y = 0) it goes to -180.
        if (transform.localRotation.y > Quaternion.Euler(0, 0, 0).y) {
            targetRotation = Quaternion.Euler(0, 0, 0);
        } else {
            targetRotation = Quaternion.Euler(0, -180, 0);
        }
        if (needShuffle) {
            // A shuffle ends in CollectCard rather than AnimationFinish, so inAnimation stays set
            // and cardAnimationEnd does not fire here.
            CommonMethod.rotateTo(this.gameObject, targetRotation, 0.5f, 0, UITweener.Style.Once, UITweener.Method.Linear, CollectCard);
        } else {
            CommonMethod.rotateTo(this.gameObject, targetRotation, 0.5f, 0, UITweener.Style.Once, UITweener.Method.Linear, AnimationFinish);
        }
    }

    public delegate void CardAnimationDelegate();

    public delegate void ShuffleRewardDelegate();
    public delegate void UpdateCardControllerDelegate(CardReward card, RewardData reward);

    public void CollectCard()
    {
        // Saved so ShuffleCard can return the card here; tweenFactor 0 restarts the tween from its
        // beginning.
        oriPos = transform.localPosition;
        collectTween.from = oriPos;
        collectTween.tweenFactor = 0;
        collectTween.PlayForward();
    }

    public void ShuffleCard()
    {
        if (shuffleReward != null) {
            shuffleReward();
        }
        shuffleTween.to = oriPos;
        shuffleTween.tweenFactor = 0;
        // Staggers the cards by ID: card 0 waits 0.1 s, card 2 waits 0.3 s.
        shuffleTween.delay = 0.1f + (cardID * 0.1f);
        shuffleTween.PlayForward();
    }

    public void AnimationFinish()
    {
        inAnimation = false;
        if (cardAnimationEnd != null) {
            cardAnimationEnd();
        }
       
        if(choosed)
        {
            // The last argument grows by 5 per opened card, for example 10012 when openCount is 2.
            PopupAlert.ShowAlertMessage(Localization.Format("CardReward_GetReward", rewardNameLabel.text, reward.Value), 2.0f, "FF2B00FF", 10002 + cardController.openCount*5);
        }

        if (choosed) {
            // For a drawn card, spawns the level-up effect prefab over the reward icon.
            Lvup lv = Instantiate(Resources.Load<Lvup>("Prefabs/Other/LvUp"));
            Utility.ResetRenderOrder(lv.gameObject, 110, true);
            lv.Init(rewardIcon.transform, 1);
            lv.Play();
        }
    }
}
