/*
 * Fills one summon result card and later reveals it. SetResultData sets the reward icon, rarity
 * cover, new badge and name for one reward. RemoveCover hides the cover and plays a reveal
 * animation. DataReward returns the stored reward, which the page reads to decide how to reveal
 * the card.
 */
using UnityEngine;

public class SummonMultiResultIcon : SummonResultIcon
{
    [SerializeField]
    protected UISprite  m_NewIcon;
    [SerializeField]
    protected UISprite  m_RarityCover;
    
    private const string RARITY_COVER_SPRITENAME = "Summon_Card_";

    private RewardData _rewardData;
    private TweenScale tween;

    private void setRarityCover(int Rarity)
    {
        // The sprite name is the fixed prefix plus the rarity name for the given star count.
        m_RarityCover.spriteName = RARITY_COVER_SPRITENAME + Converter.GetRarityName(Rarity);
    }

    public void SetResultData(RewardData data)
    {
        _rewardData = data;

        m_RewardIcon.SetupRewardData(_rewardData);

        m_RewardIcon.disablePopupTips = true;

        // Colliders on both the icon and the cover are disabled, so neither takes taps.
        m_RewardIcon.GetComponent<BoxCollider>().enabled = false;

        m_RarityCover.gameObject.SetActive(true);
        m_RarityCover.GetComponent<BoxCollider>().enabled = false;

        // Rarity comes from the pet's default star count, or 0 when the reward has no pet data.
        setRarityCover(m_RewardIcon.petIcon.PetData != null ? m_RewardIcon.petIcon.PetData.defaultStar : 0);

        // The new badge shows only for Pet and GodPet rewards.
        m_NewIcon.gameObject.SetActive(_rewardData.RewardType == RewardType.GodPet || _rewardData.RewardType == RewardType.Pet);

        // The pulsing scale tween is created once per card and only re-enabled when the card is
        // reused.
        if (tween == null)
        {
            tween = CommonMethod.scaleTo(m_NewIcon.gameObject,
                                    EAnimation.BATTLE_SELECTION_NEW_ICON_SCALE,
                                    EAnimation.BATTLE_SELECTION_NEW_ICON_SCALE_TWEEN_DURATION,
                                    0f,
                                    UITweener.Style.PingPong,
                                    UITweener.Method.EaseOut,
                                    null);
        }
        tween.enabled = true;

        if (m_PetName != null)
        {
            string assetName = Converter.GetAssetName(_rewardData.RewardType, _rewardData.AssetId);
            if (_rewardData.RewardType == RewardType.PetFragment
                || _rewardData.RewardType == RewardType.GodFragment)
            {
                // Fragment rewards get a fixed suffix on their name.
                assetName += "(碎片)";
            }
            m_PetName.text = assetName;
        }
    }

    public void RemoveCover()
    {
        if (m_RarityCover != null)
        { 
            m_RarityCover.gameObject.SetActive(false);
        }

        StartCoroutine(AnimationManager.PlayLevelUpAnimation(gameObject.transform, 0, Vector3.zero, 2000));
    }

    public RewardData DataReward
    {
        get { return _rewardData; }
    }
}
