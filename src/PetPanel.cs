using UnityEngine;

/// <summary>
/// The holder of one pet's animated figure on the battle field (or a boss on a detail page):
/// the figure object, the pet id, its stand-by position and which side it faces.
/// </summary>
public class PetPanel : MonoBehaviour
{
    public GameObject _petObject;
    public string petId = "";
    public bool isPlayer = true;
    public Vector3 standByPosition;

    /// <summary>Places the figure at pos (local to the panel) and keeps it as its resting spot.</summary>
    public void setStandByPostion(Vector3 pos)
    {
        standByPosition = pos;
        if (_petObject != null)
            _petObject.transform.localPosition = pos;
    }

    /// <summary>Player pets face right, enemies face left (the figure is mirrored on x).</summary>
    public void setIsPlayer(bool player)
    {
        isPlayer = player;
        if (_petObject == null)
            return;
        Vector3 s = _petObject.transform.localScale;
        float x = Mathf.Abs(s.x);
        _petObject.transform.localScale = new Vector3(player ? x : -x, s.y, s.z);
    }

    /// <summary>The Pet on the figure; null while there is no figure.</summary>
    public Pet PetObj
    {
        get { return _petObject != null ? _petObject.GetComponent<Pet>() : null; }
    }
}
