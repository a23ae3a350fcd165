using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Swaps team icons by dragging: it takes the drag callbacks of the TeamDragDropItems under it (and
/// of the cards registered with it),
/// holds the one being dragged (onDragingItem; icon taps are ignored meanwhile), and on release
/// over another item within dropRadius hands both to onSwap.
/// </summary>
public class TeamSwapIconController : MonoBehaviour
{
    [NonSerialized]
    public TeamDragDropItem onDragingItem;

    public float dropRadius = 60f;

    public Action<TeamDragDropItem, TeamDragDropItem> onSwap;

    readonly List<TeamDragDropItem> items = new List<TeamDragDropItem>();

    void Start()
    {
        Register(GetComponentsInChildren<TeamDragDropItem>(true));
    }

    /// <summary>Takes the drag callbacks of these items too (the cards of the team shown).</summary>
    public void Register(IEnumerable<TeamDragDropItem> dragItems)
    {
        foreach (TeamDragDropItem item in dragItems)
        {
            item.OnTeamItemDragStart = DragStart;
            item.OnTeamItemDragEnd = DragEnd;
            if (!items.Contains(item)) items.Add(item);
        }
    }

    bool DragStart(TeamDragDropItem item)
    {
        if (onDragingItem != null && onDragingItem != item) return false;
        onDragingItem = item;
        return true;
    }

    /// <summary>releasePos is the dragged item's place under its parent; the others are measured there too.</summary>
    void DragEnd(TeamDragDropItem item, Vector3 releasePos)
    {
        onDragingItem = null;
        TeamDragDropItem target = null;
        float best = dropRadius;
        Transform space = item.transform.parent;
        foreach (TeamDragDropItem other in items)
        {
            if (other == null || other == item || !other.gameObject.activeInHierarchy) continue;
            Vector3 local = space != null ? space.InverseTransformPoint(other.transform.position) : other.transform.position;
            float d = Vector2.Distance(new Vector2(local.x, local.y), new Vector2(releasePos.x, releasePos.y));
            if (d <= best)
            {
                best = d;
                target = other;
            }
        }
        if (target != null && onSwap != null) onSwap(item, target);
    }
}
