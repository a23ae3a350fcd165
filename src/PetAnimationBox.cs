using Spine.Unity;
using UnityEngine;

/// <summary>
/// A pet shown over a summon banner (BannerData.EAddon.PetAnimation): the pet's Spine animation
/// when its object has one, else the pet's large picture.
/// </summary>
public class PetAnimationBox : MonoBehaviour
{
    /// <summary>The Spine part of the box.</summary>
    public class SpineView
    {
        public SkeletonAnimation SkeletonAnim;
    }

    public UITexture petTexture;

    private SpineView m_PetSpine;
    private string m_PetId = "";

    public SpineView PetSpine
    {
        get
        {
            if (m_PetSpine == null)
            {
                SkeletonAnimation anim = GetComponentInChildren<SkeletonAnimation>(true);
                if (anim != null) m_PetSpine = new SpineView { SkeletonAnim = anim };
            }
            return m_PetSpine;
        }
    }

    public string PetId
    {
        get { return m_PetId; }
    }

    public void SetPet(string petId)
    {
        m_PetId = petId ?? "";
        if (PetSpine == null)
        {
            if (petTexture == null) petTexture = NGUITools.AddMissingComponent<UITexture>(gameObject);
            petTexture.mainTexture = AssetsManager.CreatePetBigIconSpriteWithPetId(m_PetId);
        }
    }
}
