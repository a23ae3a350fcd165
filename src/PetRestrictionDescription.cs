/*
 * Pairs a restriction icon with a label. A battle restriction shows its ToString text, while a
 * team restriction fills {0} of the localized forceUsePet text with the pet's configured name.
 */
using UnityEngine;
using GameEngine_Pet;

public class PetRestrictionDescription : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public PetRestrictionIcon icon;
    public UILabel label;

    public void setRestriction(GameEngine_Battle.PetRestriction restriction)
    {
        icon.setRestriction(restriction);
        label.text = restriction.ToString();
    }

    public void setTeamRestriction(string petId)
    {
        icon.setTeamRestriction();
        label.text = Localization.Get("forceUsePet").Replace("{0}", GameEngine_Pet.PetConfigDataHelper.toPetConfig(petId).Name);
    }
}
