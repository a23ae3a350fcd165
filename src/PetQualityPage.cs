/*
 * Shows what one pet needs for its next quality step and sends the step to the server.
 * setupPetData does all the drawing: it fills reused material cells and sets the gold and level
 * labels, and it enables the confirm button only when every shown cell has enough, the gold is
 * enough and the level is high enough. OnClick_Confirm posts the request. Finish applies the
 * returned user and pet nodes, runs setupPetData again with the updated data, and then calls
 * onQualityUpFinished.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine_Pet;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Quality-up (evolution) popup of one owned pet: the materials its next quality step needs with
/// owned/required counts, the gold and pet level it requires (ServerSetingDefaultValue.
/// QualityRequirement[quality] = {gold, level}), and a confirm button that is enabled only when
/// everything is met. Confirming sends pet/evolution and takes the updated pet from the answer.
/// The open page is kept in instance so that other screens (a raid that granted materials) can
/// refresh it.
/// </summary>
public class PetQualityPage : PopupPageContainer
{
    public static PetQualityPage instance;

    public delegate void QualityUpFinishedDelegate(PetSerializedData_v2 pet);
    public QualityUpFinishedDelegate onQualityUpFinished;

    [SerializeField] private PetIconController_v2 petIcon;
    [SerializeField] private UIGrid materialGrid;
    [SerializeField] private GameObject materialCellPrefab;
    [SerializeField] private UILabel goldLabel;
    [SerializeField] private UILabel levelLabel;
    [SerializeField] private UIButton confirmBtn;

    private PetSerializedData_v2 petData;
    private readonly List<PetQualityMaterialCell> cells = new List<PetQualityMaterialCell>();

    public PetSerializedData_v2 PetData
    {
        get { return petData; }
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    private void OnDestroy()
    {
        // A newer page may have replaced instance already; only clear it if it still points here,
        // so that page stays reachable.
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>{gold, level} needed to leave the pet's current quality, or null at the top.</summary>
    public static int[] Requirement(PetSerializedData_v2 pet)
    {
        int q = pet.QualityData.Id;
        // Null means the pet cannot go higher: its quality is at or past the server's
        // pet_quality_limit, is negative, or has no row in the requirement table. For example,
        // with a limit of 5, quality 5 returns null and the page shows MAX.
        if (q >= ServerSettingManager.Instance.pet_quality_limit || q < 0 || q >= ServerSetingDefaultValue.QualityRequirement.Count)
        {
            return null;
        }
        return ServerSetingDefaultValue.QualityRequirement[q];
    }

    public void setupPetData(PetSerializedData_v2 pet)
    {
        petData = pet;
        PlayerData player = MainGameController.RunningGame.playerInfo;
        if (petIcon != null)
        {
            petIcon.setupIcon(pet, PetIconController_v2.Mode.PetDetailIcon, false, false, false);
        }

        List<ItemData> materials = PetQualityMaterialGenerator.GeneratePetQualityMaterials(pet);
        GameObject prefab = materialCellPrefab != null ? materialCellPrefab : Resources.Load("Prefabs/Pages UI/PetQuality/PetQualityMaterialCell") as GameObject;
        // The cell pool only grows. Cells beyond the current material count are hidden below
        // rather than destroyed, so they can be reused the next time the page is set up.
        while (cells.Count < materials.Count && prefab != null)
        {
            cells.Add(Instantiate(prefab, materialGrid.transform).GetComponent<PetQualityMaterialCell>());
        }
        bool enough = true;
        for (int i = 0; i < cells.Count; i++)
        {
            bool used = i < materials.Count;
            cells[i].gameObject.SetActive(used);
            if (!used)
            {
                continue;
            }
            ItemData item = materials[i];
            // An item the player has never held counts as 0 owned.
            int owned = player.itemDict.ContainsKey(item.Item_id) ? player.itemDict[item.Item_id].ItemQTY : 0;
            cells[i].setupItem(item, pet.pet_id, owned);
            // With no materials, enough stays true, so only gold and level decide the button.
            enough &= cells[i].isEnough;
        }
        materialGrid.Reposition();

        int[] need = Requirement(pet);
        if (need == null)
        {
            goldLabel.text = "-";
            levelLabel.text = "MAX";
            confirmBtn.isEnabled = false;
            return;
        }
        bool goldOk = player.Gold.Value >= need[0];
        bool levelOk = pet.currentLv >= need[1];
        // These are NGUI colour tags: green when met, red when short, and [-] closes the colour.
        // For example, with need {5000, 30} and 4000 gold, the gold label shows 5000 in red.
        goldLabel.text = (goldOk ? "[6CFF4FFF]" : "[FF6E6EFF]") + need[0] + "[-]";
        levelLabel.text = (levelOk ? "[6CFF4FFF]" : "[FF6E6EFF]") + "Lv." + need[1] + "[-]";
        confirmBtn.isEnabled = enough && goldOk && levelOk;
    }

    public void OnClick_Confirm()
    {
        // This reads the button state left by the last setupPetData, so the click is blocked
        // unless everything was met at that time.
        if (petData == null || !confirmBtn.isEnabled)
        {
            SoundManger.PlaySound(SoundManger.SoundEffectType.btn_blocked);
            return;
        }
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_confirm);
        Hashtable args = new Hashtable();
        args.Add("pet_serial_id", petData.SerialId);
        args.Add("current_quality", petData.QualityData.Id);
        APIRequest request = new APIRequest(APIPath.PetQualityUp, NetworkHandler.HTTP_METHOD_POST, args);
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequester.Instance.SendAPIRequestWithResponse(request, delegate (JSONNode response)
        {
            // Both the success answer (target_pet) and the update object (pet_serial) lead to
            // Finish. A failure only hides the loading indicator.
            Finish(response["target_pet"], response["user"]);
        }, delegate (WWW www, APIError error)
        {
            Utility.hideHalfLoadingIndicator();
        }, delegate (JSONNode updateObj)
        {
            Finish(updateObj["pet_serial"], updateObj["user"]);
        }, 10f, false);
    }

    private void Finish(JSONNode petNode, JSONNode userNode)
    {
        Utility.hideHalfLoadingIndicator();
        SoundManger.PlaySound(SoundManger.SoundEffectType.func_pet_levelUp);
        // The user node is applied before the redraw, so gold and item counts are checked again
        // against the player's new totals.
        if (userNode != null)
        {
            MainGameController.RunningGame.playerInfo.UpdateData(userNode);
        }
        if (petNode != null)
        {
            petData.setupData(petNode);
        }
        setupPetData(petData);
        if (onQualityUpFinished != null)
        {
            onQualityUpFinished(petData);
        }
    }
}
