using GameEngine_Pet;
using UnityEngine;

/// <summary>
/// One boosted pet of the running subspace event: its icon and name, and its attack and token
/// bonuses at 1, 3 and 5 stars (stars 2 and 4 share the lower tier).
/// </summary>
public class SubspaceBoostedPetBar : MonoBehaviour
{
    public UITexture petIcon;
    public UILabel petNameLabel;
    public UILabel[] atkBonusLabels = new UILabel[3];
    public UILabel[] tokenBonusLabels = new UILabel[3];

    static readonly int[] stars = { 1, 3, 5 };

    public void SetData(string petId)
    {
        petIcon.mainTexture = AssetsManager.CreatePetIconSpriteWithPetId(petId, -1, true);
        CharacterBaseInfo_v2 info;
        petNameLabel.text = ServerSettingManager.Instance.dict_AllPetBaseInfo.TryGetValue(petId, out info) && info != null ? info.Name : "";
        for (int i = 0; i < stars.Length; i++)
        {
            if (i < atkBonusLabels.Length && atkBonusLabels[i] != null)
            {
                atkBonusLabels[i].text = SubspaceManager.GetPetBonusText(petId, 0, stars[i]);
            }
            if (i < tokenBonusLabels.Length && tokenBonusLabels[i] != null)
            {
                tokenBonusLabels[i].text = SubspaceManager.GetPetBonusText(petId, 1, stars[i]);
            }
        }
    }
}
