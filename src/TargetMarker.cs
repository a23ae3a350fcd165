using UnityEngine;

/// <summary>The aim marker over an enemy pet in battle: follows the pet and hides once it is gone.</summary>
public class TargetMarker : MonoBehaviour
{
    public CoreGameSystem core;
    public Pet pet;

    private void LateUpdate()
    {
        if (pet == null)
        {
            gameObject.SetActive(false);
            return;
        }
        transform.position = pet.transform.position;
    }
}
