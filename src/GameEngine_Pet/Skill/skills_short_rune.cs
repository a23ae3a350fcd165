/*
 * Places board hazards at round end. StraightAppend takes up to line columns of the 7 by 5 board
 * in shuffled order and calls a per-cell Append hook on each free cell. Its nested subclasses fill
 * that hook with fire, chain locks or thorn locks. Buff821 instead rock-locks one whole column
 * every wallRound rounds, and Buff824 damages its own owner each round.
 */
using System;
using System.Linq;

using SimpleJSON;
using Mathf = UnityEngine.Mathf;

namespace GameEngine_Pet.Skill
{
    public class StraightAppend : StatusLimit
    {
        public SecretInt line = 1;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            // Counts as positive when owned by an enemy, with icon s1, and negative otherwise,
            // with icon s2.
            this.isPositive = pet.IsEnemy;
            this.isNegative = !this.isPositive;
            this.defaultIcon = this.isPositive ? "s1" : "s2";
        }
        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();
            Append();
        }
        /// <summary>
        /// Skipped in PVP or when the appendage controller refuses. A line above 7 is written back
        /// as 7, and a line of 0 or less places nothing.
        /// </summary>
        public virtual void Append()
        {
            if (core.IsPVP)
                return;
            var ctrl = core.blocks.appendage;
            if (!ctrl.CouldAppend()) return;
            if (line > 7) line.Value = 7;

            // Shuffles the 7 column indices, then reshuffles them with a seed of actionTotal plus
            // this pet's entry in dx. pet.listIndex must therefore be a valid index into dx.
            var dx = core.ShuffleIndex(7, RandomTable.RT_KEY_TARGET);
            core.ShuffleList(dx, RandomTable.RT_KEY_TARGET, core.Mode.actionTotal + dx[pet.listIndex]);

            for (int i = 0; i < line; i++)
            {
                // Each of the 5 rows in a chosen column gets the hook unless AnyHoldAppend reports
                // an appendage there already.
                var dxi = dx[i] % 7;
                for (int j = 0; j < 5; j++)
                {
                    if (ctrl.AnyHoldAppend(dxi, j))
                        continue;
                    Append(ctrl, dxi, j);
                }
            }
        }
        /// <summary>
        /// The base hook places nothing and returns null; each subclass creates its own hazard.
        /// </summary>
        public virtual AppendageObject Append(BlockAppendage ctrl,int x,int y)
        {
            return null;
        }
        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["line"] = new JSONData(line.Value);
        }

        public class Flame : StraightAppend
        {
            public SecretFloat v = 10f;
            public SecretInt u = 1;
            public SecretInt round = 1;

            public override AppendageObject Append(BlockAppendage ctrl, int x, int y)
            {
                base.Append(ctrl, x, y);
                // Fire may return null, in which case v, u and the countdown are left unset and
                // null is returned.
                var flame = ctrl.Fire(x, y, round);
                if (flame != null)
                {
                    flame.v = v;
                    flame.u = u;
                    flame.Countdown(round);
                }
                return flame;
            }

            public override void WriteFull(BattleBuffWriter writer)
            {
                base.WriteFull(writer);
                writer["v"] = new JSONData(v.Value.ToString("0.0##"));
                writer["u"] = new JSONData(u.Value);
                writer["round"] = new JSONData(round.Value);
            }
        }

        public class Chain : StraightAppend
        {
            public SecretInt times = 1;

            public override AppendageObject Append(BlockAppendage ctrl, int x, int y)
            {
                base.Append(ctrl, x, y);
                // Chains the tile already at the cell, passing times to LockByChain.
                var b = core._tiles[x, y];
                var l = ctrl.LockByChain(b, times);
                return l;
            }

            public override void WriteFull(BattleBuffWriter writer)
            {
                base.WriteFull(writer);
                writer["times"] = new JSONData(times.Value);
            }
        }

        public class Thorns : StraightAppend
        {
            public SecretInt times = 1;
            public SecretFloat percent = 0.1f;

            public override AppendageObject Append(BlockAppendage ctrl, int x, int y)
            {
                base.Append(ctrl, x, y);
                var b = core._tiles[x, y];
                // Thorns are set up the same way, and percent is copied only when a lock was
                // actually created.
                var l = ctrl.LockByThorns(b, times);
                if (l != null)
                    l.percent.Value = percent;
                return l;
            }

            public override void WriteFull(BattleBuffWriter writer)
            {
                base.WriteFull(writer);
                writer["times"] = new JSONData(times.Value);
                writer["percent"] = new JSONData(percent.Value.ToString("0.0##"));
            }
        }
    }

    public class Buff820 : StraightAppend.Flame
    {
        /// <summary>
        /// Calls Append again after the base round end, which has already run it once, so two
        /// placement passes happen. The second pass skips cells that the first one filled.
        /// </summary>
        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();
            Append();
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_820_desc", this.round);
        }
    }

    public class Buff821 : StatusLimit
    {
        public SecretInt wallRound;

        public override void Setup(CoreGameSystem core, Pet pet, bool passive)
        {
            base.Setup(core, pet, passive);
            this.isPositive = true;
            this.isNegative = false;
            this.defaultIcon = "s3";
        }
        public override void WhenRoundEnd()
        {
            base.WhenRoundEnd();
            // Builds on rounds where the rounds since the pet entered divide evenly by wallRound.
            // Example: wallRound 3 and entry round 2 build at rounds 2, 5 and 8.
            if ((core.Mode.roundTotal - pet.petEntryRound) % wallRound == 0)
            {
                BuildWall();
            }
        }
        public void BuildWall()
        {
            if (core.IsPVP)
                return;
            var ctrl = core.blocks.appendage;
            if (!ctrl.CouldAppend())
                return;
            var LockTime = wallRound.Value;
            // Column choice starts from 821 plus moveTotal. When _arcR.base64 has entries, the
            // entry at moveTotal modulo its length is added, and the result is then taken modulo
            // 7. Example with an empty base64 and moveTotal 10: 831 % 7 = 5.
            var k = core.Mode.moveTotal.Int32;
            var ve = 821 + k;
            if (core._arcR.base64.Length > 0)
            {
                k %= (int)core._arcR.base64.Length;
                ve += core._arcR.base64[(int)k];
            }
            ve %= 7;
            for (int i = 0; i < 5; i++)
            {
                // Every row of the column is replaced: any existing locker is destroyed first,
                // then a rock lock is added with wallRound as its time.
                var b = core._tiles[ve, i];
                var lock0 = ctrl.GetLocker(b);
                if (lock0 != null) lock0.SelfDestroy();
                ctrl.LockByRock(b, LockTime);
            }
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_821_desc", wallRound);
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["wall"] = new JSONData(wallRound.Value);
        }
    }

    public class Buff824 : BuffDamage.Self
    {
        public SecretFloat v;
        public SecretInt u;

        /// <summary>
        /// Each Round call damages the owner through HitMeBaby with v and u.
        /// </summary>
        public override void Round()
        {
            HitMeBaby(v, u);
        }

        public override string GetDescription()
        {
            return Localization.Format("buff_824_desc", DescVU(v, u));
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["v"] = new JSONData(v.Value.ToString("0.0##"));
            writer["u"] = new JSONData(u.Value);
        }
    }
}
