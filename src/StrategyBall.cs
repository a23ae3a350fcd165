using System;
using UnityEngine;

/// <summary>
/// The god ball on the battle screen: tapping it selects the god's primary skill, a second tap
/// (OnClick_Trigger) casts it once its branch is charged. The core decides through CanSelect
/// whether the ball may be picked now.
/// </summary>
public class StrategyBall : MonoBehaviour
{
    /// <summary>One skill branch of the ball: charged (isReady) once its charge reaches max.</summary>
    public class Branch
    {
        public bool isReady;
        public int charge;
        public int maxCharge = 1;

        public void FullCD()
        {
            charge = maxCharge;
        }

        public void AddCharge(int value)
        {
            charge = Mathf.Clamp(charge + value, 0, maxCharge);
            if (charge >= maxCharge)
                isReady = true;
        }

        public bool CheckReady()
        {
            if (charge >= maxCharge)
                isReady = true;
            return isReady;
        }

        public void Use()
        {
            charge = 0;
            isReady = false;
        }
    }

    public CoreGameSystem core;
    public Action<StrategyBall> OnTriggerPrimarySkill;
    public Action<StrategyBall> OnTap;
    public Action<StrategyBall> OnCancelTrigger;
    public Func<StrategyBall, bool> CanSelect;

    public Branch primaryBranch = new Branch();
    public bool isPrimaryActive;
    public bool isSelected;
    public GameObject[] components;

    public Branch PrimarySkillBranch
    {
        get { return primaryBranch; }
    }

    public bool isShow
    {
        get { return gameObject.activeInHierarchy && isSelected; }
    }

    public void SetPrimarySkillActive(bool active)
    {
        isPrimaryActive = active;
    }

    public void hideComponents(bool hide)
    {
        if (hide)
            isSelected = false;
        if (components == null)
            return;
        foreach (GameObject go in components)
        {
            if (go != null)
                go.SetActive(!hide);
        }
    }

    private void OnClick()
    {
        if (!isPrimaryActive || (CanSelect != null && !CanSelect(this)))
            return;
        if (!isSelected)
        {
            isSelected = true;
            hideComponents(false);
            if (OnTap != null)
                OnTap(this);
            return;
        }
        OnClick_Trigger();
    }

    public void OnClick_Trigger()
    {
        isSelected = false;
        hideComponents(true);
        if (OnTriggerPrimarySkill != null)
            OnTriggerPrimarySkill(this);
    }

    public void OnClick_Cancel()
    {
        isSelected = false;
        hideComponents(true);
        if (OnCancelTrigger != null)
            OnCancelTrigger(this);
    }
}
