/*
 * Shows a pet's potential skills in a popup with one solid slot and two succinct slots, and lets
 * the player re-roll a succinct skill for stones. setUpTargetPetSkillInfo fills the slots and
 * wires their click callback to succinctPSkill, which prices the re-roll and opens a
 * SuccinctSkillConfirmPopup. Confirming that popup calls onConfirmSuccinctSkill, which posts the
 * request and refills the slots and the parent detail page from the response. OnClick_Show and
 * OnClick_Hide run the scale and alpha tweens and switch the object on or off.
 */
using UnityEngine;
using System.Collections;

public class PetPotentialPopup : PopupPageContainer
{
    /// <summary>
    /// WholeSkill replaces the whole passive skill and ValueOnly replaces only its value; the
    /// member's int value is sent as "mode", which is 0 for WholeSkill and 1 for ValueOnly.
    /// </summary>
    public enum ReplayerSkillMode
    {
        WholeSkill,
        ValueOnly,
    }

    /// <summary>
    /// May be null; when it is set, it is asked to redraw its pet data after a successful re-roll.
    /// </summary>
    public PetDetailPage_v2 parent;
    public TweenAlpha popAlpha;
    public TweenScale popScale;

    [SerializeField] protected UILabel lb_SuccinctStoneAmount;
    [SerializeField] protected UITable pSkill_table;
    [SerializeField] protected PetPotentialSkillContainer solidPSkill;
    [SerializeField] protected PetPotentialSkillContainer _1stSuccinctPSkill;
    [SerializeField] protected PetPotentialSkillContainer _2ndSuccinctPSkill;
    [SerializeField] protected GameObject succinctSkillConfirmPrefab;

    /// <summary>
    /// Keeps the last non-null pet passed in; onConfirmSuccinctSkill does nothing while this is
    /// null.
    /// </summary>
    protected GameEngine_Pet.PetSerializedData_v2 petData = null;
    /// <summary>
    /// Reads 0 when there is no player info.
    /// </summary>
    protected int PlayerSuccinctStone
    {
        get
        {
            if (MainGameController.RunningGame.playerInfo != null)
            {
                return MainGameController.RunningGame.playerInfo.SuccinctStoneAmount;
            }
            return 0;
        }
    }

    /// <summary>
    /// All three slots start locked. The solid slot unlocks once the star opens it, each succinct
    /// slot when the pet has a passive skill for it. A null petData leaves the previous petData
    /// and stone label untouched.
    /// </summary>
    public void setUpTargetPetSkillInfo(GameEngine_Pet.PetSerializedData_v2 petData)
    {
        solidPSkill.IsLock = true;
        _1stSuccinctPSkill.IsLock = true;
        _2ndSuccinctPSkill.IsLock = true;
        // Only the two succinct slots get the click handler here; the solid slot is given none.
        _1stSuccinctPSkill.sccinctSkillClicked = succinctPSkill;
        _2ndSuccinctPSkill.sccinctSkillClicked = succinctPSkill;
        if (petData != null)
        {
            this.petData = petData;
            // The solid slot unlocks only when the star opens it and the pet has at least one
            // solid skill.
            if (petData.starData.IsSolidSkillOpen)
            {
                if (petData.SolidSkill.Count > 0)
                {
                    solidPSkill.importSkill(petData.SolidSkill[0]);
                }
            }
            if (petData.PassiveSkills.Count > 0)
            {
                _1stSuccinctPSkill.importSkill(petData.PassiveSkills[0]);
            }
            // A pet with a single passive skill leaves the second slot locked.
            if (petData.PassiveSkills.Count > 1)
            {
                _2ndSuccinctPSkill.importSkill(petData.PassiveSkills[1]);
            }
            lb_SuccinctStoneAmount.text = this.PlayerSuccinctStone.ToString();
        }
    }

    protected void succinctPSkill(PetPotentialSkillContainer sender, PetPotentialPopup.ReplayerSkillMode mode)
    {
        if (sender != null)
        {
            Utility.Trace("[" + sender.name + "] clicked in " + mode.ToString());
            int stoneAmount = 0;
            // ValueOnly costs 16 stones and WholeSkill costs 8, the same figures
            // PetPotentialSkillContainer shows; the amount is only displayed and is not sent with
            // the request.
            if (mode == PetPotentialPopup.ReplayerSkillMode.ValueOnly)
            {
                stoneAmount = 16;
            }
            else if (mode == PetPotentialPopup.ReplayerSkillMode.WholeSkill)
            {
                stoneAmount = 8;
            }
            var confirmPage = CommonMethod.ShowPopUpPage(succinctSkillConfirmPrefab).GetComponent<SuccinctSkillConfirmPopup>();
            confirmPage.Reorder(220);
            if (confirmPage != null)
            {
                confirmPage.setupConfirmInfo(sender.MySkillInfo, stoneAmount, mode, sender.skillTypeSprite.spriteName);
                confirmPage.onConfirmed = onConfirmSuccinctSkill;
            }
        }
    }

    /// <summary>
    /// Asks the server for a new passive skill in the refined slot (the whole skill, or its value
    /// only); the answer's pet and stone count replace the shown ones.
    /// </summary>
    protected void onConfirmSuccinctSkill(GameEngine_Pet.Skill.SkillInfo_v2 targetSkill, PetPotentialPopup.ReplayerSkillMode mode)
    {
        if (petData == null || targetSkill == null)
        {
            return;
        }
        System.Collections.Hashtable args = new System.Collections.Hashtable();
        args.Add("pet_serial_id", petData.SerialId);
        args.Add("skill_id", targetSkill.SkillID);
        // The slot index is the skill's position in PassiveSkills, so the second slot's skill
        // gives 1; IndexOf returns -1 for a skill that is not in the list.
        args.Add("skill_index", petData.PassiveSkills.IndexOf(targetSkill));
        args.Add("mode", (int)mode);
        Utility.showLoadingIndicator(false, 0.5f);
        APIRequester.Instance.SendAPIRequestWithResponse(new APIRequest(APIPath.PetSuccinctPassiveSkill, NetworkHandler.HTTP_METHOD_POST, args), delegate (SimpleJSON.JSONNode response)
        {
            Utility.hideHalfLoadingIndicator();
            // The user data is applied before the redraw, so the stone label refreshed by
            // setUpTargetPetSkillInfo shows the new amount.
            MainGameController.RunningGame.playerInfo.UpdateData(response["user"]);
            petData.setupData(response["target_pet"]);
            setUpTargetPetSkillInfo(petData);
            if (parent != null)
            {
                parent.setupPetData(true);
            }
        }, delegate (WWW www, APIError error)
        {
            // On failure only the loading indicator is hidden, and the slots keep showing the old
            // skills.
            Utility.hideHalfLoadingIndicator();
        });
    }

    public void OnClick_Show()
    {
        // The object is activated before StartCoroutine because Unity cannot start a coroutine on
        // an inactive GameObject; the render order is reset to 100 first.
        this.gameObject.SetActive(true);
        Utility.ResetRenderOrder(this.gameObject, 100);
        StartCoroutine(PopupOpen());
    }

    public IEnumerator PopupOpen()                                                  
    {
        this.popScale.PlayForward();
        this.popAlpha.PlayForward();
        yield return new WaitForSeconds(0.15f);
        // The table is repositioned after the 0.15 s wait, once the tweens have started.
        pSkill_table.Reposition();
    }

    public void OnClick_Hide()
    {
        SoundManger.PlaySound(SoundManger.SoundEffectType.btn_cancel);
        StartCoroutine(PopupClose());
    }
    public IEnumerator PopupClose()
    {
        this.popScale.PlayReverse();
        this.popAlpha.PlayReverse();
        yield return new WaitForSeconds(0.15f);
        // Deactivates after the same 0.15 s window used to play the tweens in reverse.
        this.gameObject.SetActive(false);
    }
}
