using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks a glyph to spend as a level-up / star-up cost: lists the candidates (one GlyphIcon each);
/// a tap hands glyphSelected the picked glyph and the one it replaces, then closes. A glyph that
/// is picked as a cost cannot be locked meanwhile (CheckUnlock).
/// </summary>
public class GlyphSelectCostPopup : PopupPageContainer
{
    public UIGrid grid;

    public GlyphIcon iconPrefab;

    public UILabel emptyLabel;

    public Action<UserGlyph, UserGlyph> glyphSelected;

    private UserGlyph removeGlyph;

    private GlyphIcon target;

    private readonly List<GlyphIcon> icons = new List<GlyphIcon>();

    private static readonly HashSet<string> pickedIds = new HashSet<string>();

    public void Setup(GlyphShape shape, GlyphIcon target, UserGlyph removeGlyphCost, List<UserGlyph> canbeSelected)
    {
        this.target = target;
        removeGlyph = removeGlyphCost;
        foreach (GlyphIcon icon in icons) Destroy(icon.gameObject);
        icons.Clear();
        foreach (UserGlyph glyph in canbeSelected)
        {
            GlyphIcon icon = NGUITools.AddChild(grid.gameObject, iconPrefab.gameObject).GetComponent<GlyphIcon>();
            icon.Setup(glyph);
            icon.onClick = Picked;
            icons.Add(icon);
        }
        if (emptyLabel != null) emptyLabel.gameObject.SetActive(canbeSelected.Count == 0);
        grid.Reposition();
    }

    void Picked(GlyphIcon icon)
    {
        if (!removeGlyph.IsNull()) pickedIds.Remove(removeGlyph.id);
        if (!icon.glyph.IsNull()) pickedIds.Add(icon.glyph.id);
        if (glyphSelected != null) glyphSelected(icon.glyph, removeGlyph);
        OnClose();
    }

    /// <summary>Shows a glyph's new lock state on its icon in the list.</summary>
    public void UpdateGlyphIconLock(UserGlyph glyph)
    {
        foreach (GlyphIcon icon in icons)
        {
            if (icon != null && icon.glyph.id == glyph.id)
            {
                icon.glyph = glyph;
                icon.isLocked = glyph.is_locked;
            }
        }
    }

    /// <summary>False when the glyph is picked as a cost and so may not change its lock.</summary>
    public bool CheckUnlock(UserGlyph glyph)
    {
        return glyph.IsNull() || !pickedIds.Contains(glyph.id);
    }
}
