/*
 * Defines how the album popup fills one bonus row without knowing that row's widgets.
 */
using UnityEngine;

public abstract class SkinAlbumBonusInfoPowerLabelAbstract : MonoBehaviour
{
    public abstract void SetDescription(string _msg);
    public abstract void SetIsActiveUI(bool _b);
    public abstract void SetActiveCount(int _count);

}
