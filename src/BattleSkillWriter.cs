using System.Collections.Generic;

/// <summary>
/// Battle-log record of one skill cast: the attacks it made (damage, damage type, element,
/// target serial ids, buff bits: self buff 1, self debuff 2, target buff 4, target debuff 8)
/// and the effect ids it applied.
/// </summary>
public class BattleSkillWriter : BattleWriter
{
    public List<Attack> attack = new List<Attack>();
    public List<Affect> affect = new List<Affect>();

    public class Attack : BattleWriter
    {
        public int damage;
        public PetDamageType type;
        public BlockType rune;
        public List<string> targets = new List<string>();
        public int buff;

        public override SimpleJSON.JSONNode Write()
        {
            this["damage"] = new SimpleJSON.JSONData(damage);
            this["type"] = new SimpleJSON.JSONData((int)type);
            this["rune"] = new SimpleJSON.JSONData((int)rune);
            this["targets"] = GetJSON(targets);
            this["buff"] = new SimpleJSON.JSONData(buff);
            return base.Write();
        }
    }

    public class Affect : BattleWriter
    {
        public string id;

        public override SimpleJSON.JSONNode Write()
        {
            if (id != null)
                this["id"] = new SimpleJSON.JSONData(id);
            return base.Write();
        }
    }

    public override SimpleJSON.JSONNode Write()
    {
        this["attack"] = GetJSON(attack);
        this["affect"] = GetJSON(affect);
        return base.Write();
    }
}
