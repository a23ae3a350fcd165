/*
 * Loads bond rules from a JSON object into pairs, keyed by the object's keys. Each rule holds a
 * requirement, an effect and tiered bonus values. Given a pet, a Pair picks the last tier whose
 * requirement passes and hands that tier's values to its effect, which raises the pet's stats.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Selvotro;
using SimpleJSON;

[Serializable]
public class Kizuna
{
    public void Setup(JSONNode node)
    {
        // Cleared first, so a reload drops old rules and a null node leaves no rules.
        pairs.Clear();

        if (node == null) {
            return;
        }

        foreach (var i in node.Keys) {
            var node2 = node[i];

            var pair = new Pair();
            pair.name = Localization.Get(node2["Name"].Value);
            pair.require = KizunaRequire.CreateFromID((KizunaRequire.ID)node2["Condition"].AsInt);
            pair.affect = KizunaAffect.FromID(node2["Affect"].AsInt);

            // Each Bonus entry is one tier, e.g. {"Require":3,"Value":[5]} yields require 3 and
            // value [5].
            for (int j = 0; j < node2["Bonus"].Count; j++) {
                var node3 = node2["Bonus"][j];
                var value = new Pair.Value();
                value.require = node3["Require"].AsInt;
                for (int k = 0; k < node3["Value"].Count; k++) {
                    value.value.Add(float.Parse(node3["Value"][k].Value, CultureInfo.InvariantCulture));
                }
                pair.values.Add(value);
            }

            pairs[i] = pair;
        }
    }

    public string whoIam = string.Empty;
    public Dictionary<string, Pair> pairs = new Dictionary<string, Pair>();

    public class Pair
    {
        public string name = string.Empty;
        public KizunaRequire require;
        public KizunaAffect affect;
        public List<Value> values = new List<Value>();

        public class Value
        {
            public int require;
            public List<float> value = new List<float>();
        }

        public string GetDesc(int i, bool isActive = false)
        {
            var str = string.Empty;
            if (i < values.Count && require != null && affect != null) {
                var str1 = require.GetDesc(values[i].require);
                var str2 = affect.GetDesc(values[i].value);
                if (string.IsNullOrEmpty(str1)) {
                    // When active, the text is wrapped in bracketed color codes closed by [-];
                    // otherwise the requirement and effect are joined by a full-width colon.
                    str = isActive ? "[008300]" + str2 + "[-]" : str2;
                } else {
                    str = isActive ? "[000000]" + str1 + "：[-][008300]" + str2 + "[-]" : str1 + "：" + str2;
                }
            }
            return str;
        }

        public Value Get(GameEngine_Pet.PetSerializedData_v2 pet)
        {
            if (require != null) {
                var array = values.ListChildren(v => v.require);
                // Walks tiers from last to first and returns the first that passes, so if tiers 0
                // and 1 of three pass, tier 1 wins; returns null when none passes.
                for (int i = array.Count - 1; i >= 0; i--) {
                    var flag = require.IsPass(pet, array[i]);
                    if (flag) {
                        return values[i];
                    }
                }
            }
            return null;
        }

        public Value Get(GameEngine_Pet.PetSerializedData_v2 pet, int level)
        {
            if (require != null && level < values.Count) {
                var node = values[level];
                var flag = require.IsPass(pet, node.require);
                return flag ? node : null;
            }
            return null;
        }

        public void Add(Pet pet)
        {
            if (affect != null) {
                // Nothing changes if affect is null, as FromID returns for ids without an effect,
                // or if no tier passes.
                var value = Get(pet.PetData);
                if (value != null) {
                    affect.AffectTo(pet, value.value);
                }
            }
        }
    }

    public class Battle
    {
        public string friend = string.Empty;
        public KizunaAffect affect;
        public List<float> value = new List<float>();
    }
}
