/// <summary>An appendage on a board cell (not on a block): it acts when a link passes over the cell.</summary>
public abstract class HoleAppend : AppendageObject
{
    public int x;
    public int y;

    public virtual void Place(int x, int y, UnityEngine.Transform parent, UnityEngine.Vector3 localPosition, string name)
    {
        this.x = x;
        this.y = y;
        CreateVisual(parent, name);
        if (visual != null)
            visual.transform.localPosition = localPosition;
    }

    /// <summary>The player's link went over this cell.</summary>
    public abstract void TouchOver(CoreGameSystem core);
}
