/*
 * Holds a team's five numbered attribute values plus hp, rhp, speed and battlePower as floats.
 * importData fills the five attributes from a dictionary keyed 1 to 5 and sets hp and rhp, while
 * speed and battlePower change only through their properties or the operators. The + and -
 * operators build a new instance field by field and leave both operands as they were, so sums and
 * differences can be chained from Zero. Equality compares all nine fields exactly, while ToString
 * shows only the first seven.
 */
using System.Collections.Generic;

public class TeamCombatPower
{
    /// <summary>
    /// Slots for keys 1 to 5 of importData; a key missing from the dictionary leaves its slot at
    /// the old value.
    /// </summary>
    protected float property1;
    protected float property2;
    protected float property3;
    protected float property4;
    protected float property5;
    protected float hp;
    protected float rhp;
    protected float speed;
    protected float battlePower;

    public float Property1
    {
        get
        {
            return property1;
        }
        set
        {
            property1 = value;
        }
    }
    public float Property2
    {
        get
        {
            return property2;
        }
        set
        {
            property2 = value;
        }
    }
    public float Property3
    {
        get
        {
            return property3;
        }
        set
        {
            property3 = value;
        }
    }
    public float Property4
    {
        get
        {
            return property4;
        }
        set
        {
            property4 = value;
        }
    }
    public float Property5
    {
        get
        {
            return property5;
        }
        set
        {
            property5 = value;
        }
    }
    public float HP
    {
        get
        {
            return hp;
        }
        set
        {
            hp = value;
        }
    }
    public float RHP
    {
        get
        {
            return rhp;
        }
        set
        {
            rhp = value;
        }
    }
    public float Speed
    {
        get
        {
            return speed;
        }
        set
        {
            speed = value;
        }
    }
    public float BattlePower
    {
        get
        {
            return battlePower;
        }
        set
        {
            battlePower = value;
        }
    }

    /// <summary>
    /// Each key from 1 to 5 writes its int value, widened to float, into the matching slot, and
    /// other keys are skipped. For example {1: 10, 7: 3} sets property1 to 10 and ignores key 7,
    /// while property2 to property5 keep what they held before, so reusing an instance can mix old
    /// and new values. hp and rhp are always overwritten. A null ATK makes the foreach throw.
    /// </summary>
    public void importData(Dictionary<int, int> ATK, int HP, int RHP)
    {
        foreach (KeyValuePair<int, int> item in ATK)
        {
            switch (item.Key)
            {
                case 1:
                    property1 = item.Value;
                    break;
                case 2:
                    property2 = item.Value;
                    break;
                case 3:
                    property3 = item.Value;
                    break;
                case 4:
                    property4 = item.Value;
                    break;
                case 5:
                    property5 = item.Value;
                    break;
            }
        }
        hp = HP;
        rhp = RHP;
    }

    /// <summary>
    /// Subtracts each of cb2's nine fields from cb1's into a fresh object, e.g. property1 10 - 4
    /// gives 6; a null operand throws when its properties are read.
    /// </summary>
    public static TeamCombatPower operator -(TeamCombatPower cb1, TeamCombatPower cb2)
    {
        return new TeamCombatPower {
            Property1 = cb1.Property1 - cb2.Property1,
            Property2 = cb1.Property2 - cb2.Property2,
            Property3 = cb1.Property3 - cb2.Property3,
            Property4 = cb1.Property4 - cb2.Property4,
            Property5 = cb1.Property5 - cb2.Property5,
            HP = cb1.HP - cb2.HP,
            RHP = cb1.RHP - cb2.RHP,
            speed = cb1.speed - cb2.speed,
            battlePower = cb1.battlePower - cb2.battlePower
        };
    }

    /// <summary>
    /// Field-by-field sum into a new object; adding Zero gives equal values in a separate instance.
    /// </summary>
    public static TeamCombatPower operator +(TeamCombatPower cb1, TeamCombatPower cb2)
    {
        return new TeamCombatPower
        {
            Property1 = cb1.Property1 + cb2.Property1,
            Property2 = cb1.Property2 + cb2.Property2,
            Property3 = cb1.Property3 + cb2.Property3,
            Property4 = cb1.Property4 + cb2.Property4,
            Property5 = cb1.Property5 + cb2.Property5,
            HP = cb1.HP + cb2.HP,
            RHP = cb1.RHP + cb2.RHP,
            speed = cb1.speed + cb2.speed,
            battlePower = cb1.battlePower + cb2.battlePower
        };
    }

    /// <summary>
    /// Returns a new all-zero instance on each read, so a caller can modify the result without
    /// changing any shared value.
    /// </summary>
    public static TeamCombatPower Zero
    {
        get
        {
            return new TeamCombatPower();
        }
    }

    public static bool operator ==(TeamCombatPower cb1, TeamCombatPower cb2)
    {
        // Casting to object compares references, so these null checks do not call this operator
        // again.
        bool nullA = ((object)cb1 == null);
        bool nullB = ((object)cb2 == null);

        if (nullA && nullB)
        {
            return true;
        }
        else if (nullA && !nullB)
        {
            return false;
        }
        else if (!nullA && nullB)
        {
            return false;
        }

        // Exact float comparison of all nine fields; values reached by different arithmetic can
        // differ in the last bits and compare unequal.
        return cb1.Property1 == cb2.Property1 &&
        cb1.Property2 == cb2.Property2 &&
        cb1.Property3 == cb2.Property3 &&
        cb1.Property4 == cb2.Property4 &&
        cb1.Property5 == cb2.Property5 &&
        cb1.HP == cb2.HP &&
        cb1.RHP == cb2.RHP &&
        cb1.speed == cb2.speed &&
        cb1.battlePower == cb2.battlePower;
    }

    /// <summary>
    /// Gives the negation of == under the same null rules.
    /// </summary>
    public static bool operator !=(TeamCombatPower cb1, TeamCombatPower cb2)
    {
        bool nullA = ((object)cb1 == null);
        bool nullB = ((object)cb2 == null);

        if (nullA && nullB)
        {
            return false;
        }
        else if (nullA && !nullB)
        {
            return true;
        }
        else if (!nullA && nullB)
        {
            return true;
        }

        return cb1.Property1 != cb2.Property1 ||
        cb1.Property2 != cb2.Property2 ||
        cb1.Property3 != cb2.Property3 ||
        cb1.Property4 != cb2.Property4 ||
        cb1.Property5 != cb2.Property5 ||
        cb1.HP != cb2.HP ||
        cb1.RHP != cb2.RHP ||
        cb1.speed != cb2.speed ||
        cb1.battlePower != cb2.battlePower;
    }

    public override string ToString()
    {
        // speed and battlePower are left out of the text.
        return string.Format("[火={0}, 水={1}, 木={2}, 雷={3}, 虛無={4}, 血量={5}, 回復={6}]", property1, property2, property3, property4, property5, hp, rhp);
    }
}
