using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The auto-battle brain of the link-match board: Think runs the AutoBattleMachine search on the
/// current board and leaves the chosen chain in best (null when no legal link exists); while it
/// runs, best still holds the last think's chain for a caller that finds it thinking. While
/// needHeal is set the heal blocks weigh three times as much in the search.
/// </summary>
public class AutoPlay : UnityEngine.MonoBehaviour
{
    public const float HealWeightFactor = 3f;

    public CoreGameSystem core;
    public CoreGameSystem.BoardBlocks blocks;
    public bool isThinking;
    public bool needHeal;
    public List<Block> best;

    private AutoBattleMachine _machine;

    public void ThinkReset()
    {
        needHeal = false;
    }

    public IEnumerator Think()
    {
        if (isThinking || core == null || core._tiles == null)
            yield break;
        isThinking = true;
        if (_machine == null)
            _machine = gameObject.AddComponent<AutoBattleMachine>();
        _machine.core = core;

        var saved = new Dictionary<BlockType, float>();
        if (needHeal)
        {
            foreach (BlockType t in new[] { BlockType.MATCHED_HEAL1, BlockType.MATCHED_HEAL2, BlockType.MATCHED_HEAL3 })
            {
                float w;
                if (AutoBattleMachine.Special_Block_Weight.TryGetValue(t, out w))
                {
                    saved[t] = w;
                    AutoBattleMachine.Special_Block_Weight[t] = w * HealWeightFactor;
                }
            }
        }

        List<Block> found = null;
        bool done = false;
        yield return StartCoroutine(_machine.CalculateBlockList(core._tiles, list =>
        {
            found = list;
            done = true;
        }));
        while (!done)
            yield return null;

        foreach (var pair in saved)
            AutoBattleMachine.Special_Block_Weight[pair.Key] = pair.Value;

        best = found != null && found.Count > 0 ? found : null;
        isThinking = false;
    }
}
