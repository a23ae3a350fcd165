using UnityEngine;

/// <summary>
/// Something the enemy puts on the rune board (a lock on a block, or a hole on a cell). It owns a
/// visual object and is taken off the board by SelfDestroy; BlockAppendage drops destroyed ones
/// lazily, so SelfDestroy is safe while the board's lists are being walked.
/// </summary>
public abstract class AppendageObject
{
    public BlockAppendage owner;
    public GameObject visual;
    public bool destroyed;

    /// <summary>Rounds left; 0 or less lasts until broken.</summary>
    public SecretInt round = 0;

    protected void CreateVisual(Transform parent, string name)
    {
        visual = new GameObject(name);
        if (parent != null)
        {
            visual.transform.parent = parent;
            visual.transform.localPosition = Vector3.zero;
            visual.transform.localScale = Vector3.one;
        }
    }

    /// <summary>Round end: a timed appendage counts down and goes when it runs out.</summary>
    public virtual void RoundEnd(CoreGameSystem core)
    {
        if (round > 0)
        {
            round.Value = round - 1;
            if (round <= 0)
                SelfDestroy();
        }
    }

    public virtual void SelfDestroy()
    {
        if (destroyed)
            return;
        destroyed = true;
        if (visual != null)
            Object.Destroy(visual);
        visual = null;
    }
}
