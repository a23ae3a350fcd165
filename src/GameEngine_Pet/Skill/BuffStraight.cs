/*
 * Makes player attacks on the owning enemy show the immune text and return their negated damage
 * until the player has cleared a straight line of blocks. LetsDestroyBlocks watches non-trigger
 * clears in link-game mode. It turns each cleared stack into a 35-bit cell mask through
 * IndexTheBlock, and IsStraight compares that mask with fixed mask tables filtered by howlong,
 * plumb and slash. A match sets vaildAttack, which this class only ever ORs, so once it is set,
 * BeforeAttack lets player hits through. WriteFull records the flags along with the current
 * vaildAttack.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using Random = UnityEngine.Random;

namespace GameEngine_Pet.Skill
{
    public class BuffStraight : StatusLimit
    {
        /// <summary>
        /// Set by any qualifying clear that matches a listed mask. It is only updated with |=, so
        /// nothing in this class clears it again.
        /// </summary>
        public bool vaildAttack;
        /// <summary>
        /// Shortest group IsStraight accepts: it tests the groups of length howlong and longer. The
        /// default 4 therefore accepts lists matching the 4, 5, 6 or 7 tables but not the 3 table.
        /// With sameLong, the clear must also contain exactly this many blocks.
        /// </summary>
        public int howlong = 4;
        /// <summary>
        /// When true, only clears made while core.Mode.moveRound is 0 are examined.
        /// </summary>
        public bool firstOnly;
        /// <summary>
        /// Used here only to pick the description key in GetDescription.
        /// </summary>
        public bool basicOnly;
        /// <summary>
        /// plumb and slash each enable one family of mask tables in IsStraight. The groups for 6
        /// and 7 exist only in the slash family.
        /// </summary>
        public bool plumb = true;
        public bool slash = true;
        /// <summary>
        /// Requires the cleared stack's Count to equal howlong before IsStraight is consulted.
        /// </summary>
        public bool sameLong;

        /// <summary>
        /// Marks the buff positive with icon s3 whichever side owns it.
        /// </summary>
        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            this.isPositive = true;
            this.isNegative = false;
            this.defaultIcon = "s3";
        }
        /// <summary>
        /// Trigger clears and clears outside link-game mode are ignored entirely, including the
        /// base handling. Any other clear that passes the firstOnly and sameLong filters may set
        /// vaildAttack. Example: with howlong 4 and sameLong true, a 5-block clear is skipped
        /// whatever its shape.
        /// </summary>
        public override void LetsDestroyBlocks(List<Block> stack, int combo, bool isTrigger = false)
        {
            if (!isTrigger && core.modeLinkGame != null)
            {
                // With firstOnly off this always passes; with it on, only the first move of the
                // round counts.
                if (!firstOnly || core.Mode.moveRound == 0)
                {
                    base.LetsDestroyBlocks(stack, combo, isTrigger);
                    if (!sameLong || stack.Count == howlong)
                    {
                        // OR-ing keeps an earlier success, so a later non-matching clear does not
                        // undo it.
                        vaildAttack |= IsStraight(stack);
                    }
                }
            }
        }
        /// <summary>
        /// The base result is discarded. Only a hit from a player pet onto this buff's enemy owner
        /// is affected. If no valid straight has been seen yet, it shows the localized immune text
        /// and returns the damage negated, so 250 becomes -250. Every other case returns 0.
        /// </summary>
        public override int BeforeAttack(Pet attacker, Pet hitter, int damage, bool isSkill)
        {
            base.BeforeAttack(attacker, hitter, damage, isSkill);
            if (attacker.IsPlayer && pet.IsEnemy && !vaildAttack)
            {
                core.displayBuffText(BuffAffectText(), pet, 0);
                return -damage;
            }
            return 0;
        }

        /// <summary>
        /// Builds mark with one bit per board cell, taking each bit position from IndexTheBlock,
        /// and then requires mark to equal one listed mask exactly. A stack covering any extra cell
        /// therefore matches nothing. Each length group L is tried only when howlong &lt;= L and
        /// the list holds at least L entries. Duplicate cells in the list still raise Count but set
        /// the same bit.
        /// </summary>
        public bool IsStraight(List<Block> list)
        {
            var mark = 0L;
            foreach (var item in list)
            {
                // A cell off the 7 by 5 grid gives -1. C# masks a long shift count to its low six
                // bits, so 1L << -1 sets bit 63, which makes mark negative and unequal to every
                // listed mask.
                var i = IndexTheBlock(item);
                // Example: cells (0,0), (0,2) and (1,1) give indices 0, 2 and 6, so mark = 1 | 4 |
                // 64 = 69.
                mark |= (1L << i);
            }
            // b carries across all groups. With howlong 3, a 5-block list is tested against the 3,
            // 4 and 5 tables in turn, and the first exact match short-circuits every later
            // comparison.
            var b = false;
            if (howlong <= 3 && list.Count >= 3)
            {
                if (plumb)
                {
                    b = b || mark == 7;
                    b = b || mark == 14;
                    b = b || mark == 28;
                    b = b || mark == 224;
                    b = b || mark == 448;
                    b = b || mark == 896;
                    b = b || mark == 7168;
                    b = b || mark == 14336;
                    b = b || mark == 28672;
                    b = b || mark == 229376;
                    b = b || mark == 458752;
                    b = b || mark == 917504;
                    b = b || mark == 7340032;
                    b = b || mark == 14680064;
                    b = b || mark == 29360128;
                    b = b || mark == 234881024;
                    b = b || mark == 469762048;
                    b = b || mark == 939524096;
                    b = b || mark == 7516192768;
                    b = b || mark == 15032385536;
                    b = b || mark == 30064771072;
                }
                if (slash)
                {
                    b = b || mark == 68190208;
                    b = b || mark == 2215641088;
                    b = b || mark == 66592;
                    b = b || mark == 2163712;
                    b = b || mark == 136380416;
                    b = b || mark == 4431282176;
                    b = b || mark == 2113;
                    b = b || mark == 133184;
                    b = b || mark == 4327424;
                    b = b || mark == 272760832;
                    b = b || mark == 8862564352;
                    b = b || mark == 4226;
                    b = b || mark == 266368;
                    b = b || mark == 8654848;
                    b = b || mark == 545521664;
                    b = b || mark == 17725128704;
                    b = b || mark == 8452;
                    b = b || mark == 532736;
                    b = b || mark == 17309696;
                    b = b || mark == 16904;
                    b = b || mark == 1090;
                    b = b || mark == 33856;
                    b = b || mark == 2180;
                    b = b || mark == 67712;
                    b = b || mark == 1116160;
                    b = b || mark == 34668544;
                    b = b || mark == 4360;
                    b = b || mark == 135424;
                    b = b || mark == 2232320;
                    b = b || mark == 69337088;
                    b = b || mark == 1142947840;
                    b = b || mark == 8720;
                    b = b || mark == 270848;
                    b = b || mark == 4464640;
                    b = b || mark == 138674176;
                    b = b || mark == 2285895680;
                    b = b || mark == 8929280;
                    b = b || mark == 277348352;
                    b = b || mark == 4571791360;
                    b = b || mark == 9143582720;
                }
            }
            if (howlong <= 4 && list.Count >= 4)
            {
                if (plumb)
                {
                    b = b || mark == 15;
                    b = b || mark == 30;
                    b = b || mark == 480;
                    b = b || mark == 960;
                    b = b || mark == 15360;
                    b = b || mark == 30720;
                    b = b || mark == 491520;
                    b = b || mark == 983040;
                    b = b || mark == 15728640;
                    b = b || mark == 31457280;
                    b = b || mark == 503316480;
                    b = b || mark == 1006632960;
                    b = b || mark == 16106127360;
                    b = b || mark == 32212254720;
                }
                if (slash)
                {
                    b = b || mark == 33858;
                    b = b || mark == 67716;
                    b = b || mark == 1116288;
                    b = b || mark == 34670592;
                    b = b || mark == 135432;
                    b = b || mark == 2232576;
                    b = b || mark == 69341184;
                    b = b || mark == 1143078912;
                    b = b || mark == 270864;
                    b = b || mark == 4465152;
                    b = b || mark == 138682368;
                    b = b || mark == 2286157824;
                    b = b || mark == 277364736;
                    b = b || mark == 4572315648;
                    b = b || mark == 2215673856;
                    b = b || mark == 2163744;
                    b = b || mark == 136381440;
                    b = b || mark == 4431347712;
                    b = b || mark == 133185;
                    b = b || mark == 4327488;
                    b = b || mark == 272762880;
                    b = b || mark == 8862695424;
                    b = b || mark == 266370;
                    b = b || mark == 8654976;
                    b = b || mark == 545525760;
                    b = b || mark == 17725390848;
                    b = b || mark == 532740;
                    b = b || mark == 17309952;
                }
            }
            if (howlong <= 5 && list.Count >= 5)
            {
                if (plumb)
                {
                    b = b || mark == 31;
                    b = b || mark == 992;
                    b = b || mark == 31744;
                    b = b || mark == 1015808;
                    b = b || mark == 32505856;
                    b = b || mark == 1040187392;
                    b = b || mark == 33285996544;
                }
                if (slash)
                {
                    b = b || mark == 136381472;
                    b = b || mark == 4431348736;
                    b = b || mark == 4327489;
                    b = b || mark == 272762944;
                    b = b || mark == 8862697472;
                    b = b || mark == 8654978;
                    b = b || mark == 545525888;
                    b = b || mark == 17725394944;
                    b = b || mark == 17309956;
                    b = b || mark == 1116292;
                    b = b || mark == 34670720;
                    b = b || mark == 2232584;
                    b = b || mark == 69341440;
                    b = b || mark == 1143083008;
                    b = b || mark == 4465168;
                    b = b || mark == 138682880;
                    b = b || mark == 2286166016;
                    b = b || mark == 4572332032;
                }
            }
            // The groups for 6 and 7 exist only under slash. With slash false and howlong 6 or 7,
            // IsStraight always returns false, because the groups for 3 to 5 are skipped by the
            // howlong test.
            if (howlong <= 6 && list.Count >= 6 && slash)
            {
                b = b || mark == 272762945;
                b = b || mark == 8862697536;
                b = b || mark == 545525890;
                b = b || mark == 17725395072;
                b = b || mark == 4431348768;
                b = b || mark == 34670724;
                b = b || mark == 69341448;
                b = b || mark == 1143083264;
                b = b || mark == 138682896;
                b = b || mark == 2286166528;
            }
            // Longest group, checked only for lists of 7 or more with slash on.
            if (howlong <= 7 && list.Count >= 7 && slash)
            {
                b = b || mark == 8862697537;
                b = b || mark == 17725395074;
                b = b || mark == 1143083272;
                b = b || mark == 2286166544;
            }
            return b;
        }

        /// <summary>
        /// Maps board position (x, y), with x from 0 to 6 and y from 0 to 4, to x * 5 + y. Indices
        /// therefore run from 0 to 34 and fit in the long mask; for example, (3, 2) gives 17.
        /// Coordinates are truncated to int first, and anything outside the grid returns -1.
        /// </summary>
        private int IndexTheBlock(Block blk)
        {
            var i = (int)blk._posInBoard.x;
            var j = (int)blk._posInBoard.y;
            switch (i)
            {
                case 0:
                    {
                        switch (j)
                        {
                            case 0:
                                return 0;
                            case 1:
                                return 1;
                            case 2:
                                return 2;
                            case 3:
                                return 3;
                            case 4:
                                return 4;
                            default:
                                break;
                        }
                        break;
                    }
                case 1:
                    {
                        switch (j)
                        {
                            case 0:
                                return 5;
                            case 1:
                                return 6;
                            case 2:
                                return 7;
                            case 3:
                                return 8;
                            case 4:
                                return 9;
                            default:
                                break;
                        }
                        break;
                    }
                case 2:
                    {
                        switch (j)
                        {
                            case 0:
                                return 10;
                            case 1:
                                return 11;
                            case 2:
                                return 12;
                            case 3:
                                return 13;
                            case 4:
                                return 14;
                            default:
                                break;
                        }
                        break;
                    }
                case 3:
                    {
                        switch (j)
                        {
                            case 0:
                                return 15;
                            case 1:
                                return 16;
                            case 2:
                                return 17;
                            case 3:
                                return 18;
                            case 4:
                                return 19;
                            default:
                                break;
                        }
                        break;
                    }
                case 4:
                    {
                        switch (j)
                        {
                            case 0:
                                return 20;
                            case 1:
                                return 21;
                            case 2:
                                return 22;
                            case 3:
                                return 23;
                            case 4:
                                return 24;
                            default:
                                break;
                        }
                        break;
                    }
                case 5:
                    {
                        switch (j)
                        {
                            case 0:
                                return 25;
                            case 1:
                                return 26;
                            case 2:
                                return 27;
                            case 3:
                                return 28;
                            case 4:
                                return 29;
                            default:
                                break;
                        }
                        break;
                    }
                case 6:
                    {
                        switch (j)
                        {
                            case 0:
                                return 30;
                            case 1:
                                return 31;
                            case 2:
                                return 32;
                            case 3:
                                return 33;
                            case 4:
                                return 34;
                            default:
                                break;
                        }
                        break;
                    }
            }
            return -1;
        }

        /// <summary>
        /// Localized text that BeforeAttack shows whenever it returns the negated damage.
        /// </summary>
        public string BuffAffectText()
        {
            return Localization.Get("immune");
        }

        /// <summary>
        /// Chooses one of four keys from the firstOnly and basicOnly pair, each formatted with
        /// howlong.
        /// </summary>
        public override string GetDescription()
        {
            if (!firstOnly && !basicOnly)
                return Localization.Format("buff_stronly1", howlong);
            else if (firstOnly && !basicOnly)
                return Localization.Format("buff_stronly2", howlong);
            else if (!firstOnly && basicOnly)
                return Localization.Format("buff_stronly3", howlong);
            else if (firstOnly && basicOnly)
                return Localization.Format("buff_stronly4", howlong);
            return base.GetDescription();
        }

        /// <summary>
        /// Writes the configuration plus the current vaildAttack state under short keys such as
        /// long, vaild and same.
        /// </summary>
        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["long"] = new JSONData(howlong);
            writer["vaild"] = new JSONData(vaildAttack);
            writer["first"] = new JSONData(firstOnly);
            writer["basic"] = new JSONData(basicOnly);
            writer["plumb"] = new JSONData(plumb);
            writer["slash"] = new JSONData(slash);
            writer["same"] = new JSONData(sameLong);
        }
    }

}
