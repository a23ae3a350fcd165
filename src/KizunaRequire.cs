using System;
using GameEngine_Pet;

/// <summary>
/// The condition of a bond tier (Kizuna.Pair): each tier names a required amount, and a pet
/// passes when its own value of that kind reaches it. CreateFromID maps a setting's Condition id to
/// one kind; None always passes and has no description, so a pair shows only its effect.
/// </summary>
[Serializable]
public abstract class KizunaRequire
{
    public enum ID
    {
        None = 0,
        Level = 1,
        Star = 2,
        Quality = 3,
    }

    public ID id { get; protected set; }

    public static KizunaRequire CreateFromID(ID id)
    {
        switch (id)
        {
            case ID.Level:
                return new RequireLevel { id = id };
            case ID.Star:
                return new RequireStar { id = id };
            case ID.Quality:
                return new RequireQuality { id = id };
            default:
                return new RequireNone { id = ID.None };
        }
    }

    /// <summary>The pet's own value of this kind (its level, star or quality).</summary>
    protected abstract int ValueOf(PetSerializedData_v2 pet);

    public virtual bool IsPass(PetSerializedData_v2 pet, int require)
    {
        return pet != null && ValueOf(pet) >= require;
    }

    public virtual string GetDesc(int require)
    {
        return string.Empty;
    }

    public class RequireNone : KizunaRequire
    {
        protected override int ValueOf(PetSerializedData_v2 pet)
        {
            return 0;
        }

        public override bool IsPass(PetSerializedData_v2 pet, int require)
        {
            return true;
        }
    }

    public class RequireLevel : KizunaRequire
    {
        protected override int ValueOf(PetSerializedData_v2 pet)
        {
            return pet.currentLv;
        }

        public override string GetDesc(int require)
        {
            return Localization.Format("buddy_req_level", require);
        }
    }

    public class RequireStar : KizunaRequire
    {
        protected override int ValueOf(PetSerializedData_v2 pet)
        {
            return pet.starId;
        }

        public override string GetDesc(int require)
        {
            return Localization.Format("buddy_req_star", require);
        }
    }

    public class RequireQuality : KizunaRequire
    {
        protected override int ValueOf(PetSerializedData_v2 pet)
        {
            return pet.qualityId;
        }

        public override string GetDesc(int require)
        {
            return Localization.Format("buddy_req_quality", require);
        }
    }
}
