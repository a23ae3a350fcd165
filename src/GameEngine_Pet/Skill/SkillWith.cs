/*
 * Static classes named by skill number, each holding a With enum of slot indexes and, for Skill30
 * and Skill50, a second enum of option codes. Because names in one With share values, converting a
 * number back to With and printing it yields just one of those names, so look slots up by name.
 */
namespace GameEngine_Pet.Skill
{
    // Slot indexes of the EffectProperty_v2 lists read by CoreGameSystem's SAC17..SAC52 and SAC8x.
    // Each With value is the index into the list its name is read from (a round count and its unit
    // share one index); several names share an index because they live in different lists.
    public static class Skill17 { public enum With { From = 0, Round = 1, To = 1 } }
    /// <summary>
    /// Every target filter and Effect_From read slot 0; Round and Effect_To both read slot 1.
    /// </summary>
    public static class Skill18 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, Effect_From = 0, Round = 1, Effect_To = 1 } }
    public static class Skill19 { public enum With { Combo = 0, From = 0, To = 1 } }
    /// <summary>
    /// Skill20 uses three slots: the filters and Round at 0, then one rune at 1 and one at 2.
    /// </summary>
    public static class Skill20 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0, Round = 0, Rune_1 = 1, Rune_2 = 2 } }
    public static class Skill21 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0 } }
    /// <summary>
    /// Round and Rune_INT share slot 0, Rune_OST and Extra share slot 1.
    /// </summary>
    public static class Skill22 { public enum With { Round = 0, Rune_INT = 0, Rune_OST = 1, Extra = 1 } }
    public static class Skill23 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0, Round = 0 } }
    public static class Skill24 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0, Round = 0 } }
    public static class Skill25 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0, Round = 0 } }
    public static class Skill26 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0, Round = 0 } }
    public static class Skill27 { public enum With { Round = 0, From = 0, To = 1, Percentage = 1 } }
    /// <summary>
    /// No target filters here, only a round count and a percentage.
    /// </summary>
    public static class Skill29 { public enum With { Round = 0, Percentage = 1 } }
    /// <summary>
    /// Action starts at 1, so a default or zero Action matches neither User nor AI.
    /// </summary>
    public static class Skill30
    {
        /// <summary>
        /// Everything but To reads slot 0.
        /// </summary>
        public enum With { Swap = 0, Combo = 0, Targets = 0, From = 0, To = 1 }
        // The player action in A: the player picks the runes, or they are picked for them.
        public enum Action { User = 1, AI = 2 }
    }
    public static class Skill31 { public enum With { Swap = 0, Combo = 0, From = 0, To = 1, Round = 1 } }
    /// <summary>
    /// Skill32, Skill33 and Skill34 share this layout, with Column and Which both at slot 0.
    /// </summary>
    public static class Skill32 { public enum With { Column = 0, Which = 0 } }
    public static class Skill33 { public enum With { Column = 0, Which = 0 } }
    public static class Skill34 { public enum With { Column = 0, Which = 0 } }
    public static class Skill35 { public enum With { Heal = 0 } }
    public static class Skill36 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0, Rounds = 0 } }
    /// <summary>
    /// Only property and clan filters apply here, with no faction or chara filter.
    /// </summary>
    public static class Skill37 { public enum With { PropertyTarget = 0, ClanTarget = 0, Rounds = 0 } }
    public static class Skill38 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0 } }
    public static class Skill39 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0, MSG = 0, TheChase = 1 } }
    /// <summary>
    /// HowMany is the only name at slot 1; Percentage shares slot 0 with the filters.
    /// </summary>
    public static class Skill40 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, Percentage = 0, HowMany = 1 } }
    public static class Skill41 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0 } }
    public static class Skill42 { public enum With { Round = 0 } }
    /// <summary>
    /// Skill44 has the same layout: filters, buff, source ability and percentage at 0, round at 1.
    /// </summary>
    public static class Skill43 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0, Buff = 0, FromAbility = 0, Percentage = 0, Round = 1 } }
    public static class Skill44 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0, Buff = 0, FromAbility = 0, Percentage = 0, Round = 1 } }
    public static class Skill45 { public enum With { StopWhen = 0, UseHPPercentage = 1 } }
    /// <summary>
    /// Names pair up by slot: ClanAppear with TransAtrributed at 0, ClanAppear2 with TransAfter at
    /// 1.
    /// </summary>
    public static class Skill46 { public enum With { ClanAppear = 0, TransAtrributed = 0, ClanAppear2 = 1, TransAfter = 1 } }
    public static class Skill47 { public enum With { HowMany = 0, Which = 0, Percentage = 1 } }
    public static class Skill50
    {
        /// <summary>
        /// HealMulti is the only name at slot 1. Type starts at 1, so zero matches no member.
        /// </summary>
        public enum With { FactionTarget = 0, CharaTarget = 0, AbilityReference = 0, HealPercentage = 0, HealRefAdd = 0, HealMulti = 1 }
        // How the heal value (unit in HealRefAdd) applies to the summed ability.
        public enum Type { Percentage = 1, Multiply = 2, Pure = 3 }
    }
    public static class Skill51 { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0, HowMany = 0 } }
    public static class Skill52 { public enum With { QTE = 0, Percentage = 1 } }
    /// <summary>
    /// Same layout as Skill21, Skill38 and Skill41: the four target filters only, all at slot 0.
    /// </summary>
    public static class Skill8X { public enum With { FactionTarget = 0, CharaTarget = 0, PropertyTarget = 0, ClanTarget = 0 } }
}
