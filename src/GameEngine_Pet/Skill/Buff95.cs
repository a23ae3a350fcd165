/*
 * Round-based block exchange that copies bombTime, v and u into any lock that is a LockBomb, and
 * records those three values in the full battle record.
 */
using UnityEngine;

namespace GameEngine_Pet.Skill
{
    /// <summary>
    /// 특정속성 블럭을 하이픈으로 변경하고 카운팅
    /// </summary>
    public class Buff95 : BuffBlockExchange.Round
    {
        protected override void LockIt(BlockLock locker)
        {
            base.LockIt(locker);

            // Other lock types keep only what the base LockIt set.
            if (locker is LockBomb)
            {
                (locker as LockBomb).times = bombTime;
                (locker as LockBomb).v = v;
                (locker as LockBomb).u = u;

            }
        }

        public override void WriteFull(BattleBuffWriter writer)
        {
            base.WriteFull(writer);
            writer["bomb"] = new SimpleJSON.JSONData(bombTime.Value);
            writer["v"] = new SimpleJSON.JSONData(v.Value.ToString("0.0##"));
            writer["u"] = new SimpleJSON.JSONData(u.Value);
        }

        public SecretInt bombTime = 1;
        public SecretFloat v = 1.0f;
        public SecretInt u = 1;
    }
}
