/*
 * Holds one buff on a target identified by uid, with its kind, value kind, opposite kind and
 * status. A new buff starts with a stack count of 1.
 */
using UnityEngine;

namespace Selvotro
{
    public class BuffData
    {
        public string targetUid;
        public BuffKind buffKind;
        public BuffValueKind buffValueKind;
        public OppositeKind oppositeKind;
        public BuffStatus buffStatus;
        public int stackCount;
        public int effectedCount;

        public BuffData(string uid, BuffKind kind, BuffValueKind valuekind, OppositeKind opposite, BuffStatus status)
        {
            targetUid = uid;
            buffKind = kind;
            buffValueKind = valuekind;
            oppositeKind = opposite;
            buffStatus = status;
            stackCount = 1;
        }
    }
}
