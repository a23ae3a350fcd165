/*
 * Keeps the guild altar's donation points and redraws the bar and label whenever the points or
 * reward settings change. The full bar is the highest "point" among the rewards.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The guild altar's oblation-point bar with its reward boxes.
/// </summary>
public class DonateProgressPage : MonoBehaviour
{
    public UIProgressBar progressBar;
    public UILabel pointLabel;
    public JSONNode rewardData;
    int currentDonationPoint;

    public int CurrentDonationPoint
    {
        get { return currentDonationPoint; }
        set
        {
            currentDonationPoint = value;
            Refresh();
        }
    }

    /// <summary>The reward settings, each with the oblation points it needs ("point").</summary>
    public void SetRewardBoxData(JSONNode rewards)
    {
        rewardData = rewards;
        Refresh();
    }

    public void DidAppear()
    {
        Refresh();
    }

    public void PointIncreaseAnimation(int add)
    {
        // Sets the new total through the property, which refreshes the bar at once.
        CurrentDonationPoint = currentDonationPoint + add;
    }

    int MaxPoint()
    {
        // Stays 0 when there are no reward settings.
        int max = 0;
        if (rewardData != null)
        {
            foreach (JSONNode r in rewardData.Childs)
            {
                max = Mathf.Max(max, r["point"].AsInt);
            }
        }
        return max;
    }

    void Refresh()
    {
        int max = MaxPoint();
        // For example, 150 points with a maximum of 200 gives a bar of 0.75 and the label
        // "150/200". Points above the maximum fill the bar. With a maximum of 0 the bar is empty
        // and the label shows only the points.
        if (progressBar != null) progressBar.value = max > 0 ? Mathf.Clamp01((float)currentDonationPoint / max) : 0f;
        if (pointLabel != null) pointLabel.text = max > 0 ? currentDonationPoint + "/" + max : currentDonationPoint.ToString();
    }
}
