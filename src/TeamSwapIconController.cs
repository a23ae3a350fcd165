using System;
using UnityEngine;

/// <summary>
/// Swaps team icons by dragging: it takes the drag callbacks of the TeamDragDropItems under it,
/// holds the one being dragged (onDragingItem; icon taps are ignored meanwhile), and on release
/// over another item within dropRadius hands both to onSwap.
/// </summary>
public class TeamSwapIconController : MonoBehaviour
{
    public TeamDragDropItem onDragingItem;

    public float dropRadius = 60f;

    public Action<TeamDragDropItem, TeamDragDropItem> onSwap;

    void Start()
    {
        foreach (TeamDragDropItem item in GetComponentsInChildren<TeamDragDropItem>(true))
        {
            item.OnTeamItemDragStart = DragStart;
            item.OnTeamItemDragEnd = DragEnd;
        }
    }

    bool DragStart(TeamDragDropItem item)
    {
        if (onDragingItem != null && onDragingItem != item) return false;
        onDragingItem = item;
        return true;
    }

    void DragEnd(TeamDragDropItem item, Vector3 releasePos)
    {
        onDragingItem = null;
        TeamDragDropItem target = null;
        float best = dropRadius;
        foreach (TeamDragDropItem other in GetComponentsInChildren<TeamDragDropItem>())
        {
            if (other == item) continue;
            Vector3 local = transform.InverseTransformPoint(other.transform.position);
            Vector3 release = transform.InverseTransformPoint(releasePos);
            float d = Vector2.Distance(new Vector2(local.x, local.y), new Vector2(release.x, release.y));
            if (d <= best)
            {
                best = d;
                target = other;
            }
        }
        if (target != null && onSwap != null) onSwap(item, target);
    }
}
