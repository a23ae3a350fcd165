using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Time-limited mall packages that the server has triggered for the player: a purchase record
/// (the running game's packageNormal) whose expiry_time is still ahead of the server time opens
/// the package for that long. Each trigger pops up once: the expiry already shown is kept in
/// PlayerPrefs per player and package.
/// </summary>
public static class TimeLimitPackageUtility
{
    const string ShownKey = "TimeLimitPackageShown_";

    /// <summary>
    /// The triggered packages not yet popped up for their current trigger, ordered by id; each one
    /// returned is marked as shown. Packages bought up to their limit are left out.
    /// </summary>
    public static List<MallPackageSetting> GetTriggerTimeLimitPackage()
    {
        List<MallPackageSetting> result = new List<MallPackageSetting>();
        MainGameController game = MainGameController.RunningGame;
        if (game == null || game.packageNormal == null || game.playerInfo == null)
        {
            return result;
        }
        long now = GameTime.Instance.ServerUnixForCountDown;
        foreach (PurchasedPackage record in game.packageNormal.Values)
        {
            if (record == null || record.expiryTime <= now)
            {
                continue;
            }
            int id;
            MallPackageSetting package;
            if (!int.TryParse(record.packageId, out id)
                || !ServerSettingManager.Instance.dict_MallPackageSetting.TryGetValue(id, out package)
                || package == null)
            {
                continue;
            }
            if (package.purchaseLimit > 0 && record.purchaseCount >= package.purchaseLimit)
            {
                continue;
            }
            string key = ShownKey + game.playerInfo.UserID + "_" + id;
            if (PlayerPrefs.GetString(key, "") == record.expiryTime.ToString())
            {
                continue;
            }
            PlayerPrefs.SetString(key, record.expiryTime.ToString());
            result.Add(package);
        }
        result.Sort((a, b) => a.id.CompareTo(b.id));
        return result;
    }
}
