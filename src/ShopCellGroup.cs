/*
 * Setup keeps only the ShopItemData entries of its list, grows the shared cell pool to fit them
 * and gives every pooled cell the same click handler. It then hands over to RefreshDisplay, which
 * matches cell i to goods i and hides the spare cells. The pool never shrinks, so a shorter
 * listing reuses the first cells and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The goods grid of a point shop: one ShopItemCell per ShopItemData, cells reused between
/// listings. RefreshDisplay redraws every cell from its (possibly changed) goods, e.g. after a
/// purchase lowered a stock.
/// </summary>
public class ShopCellGroup : MonoBehaviour
{
    public UIGrid grid;
    public UIScrollView scrollView;
    public GameObject cellPrefab;

    private readonly List<ShopItemCell> cells = new List<ShopItemCell>();
    private readonly List<ShopItemData> items = new List<ShopItemData>();

    public IList<ShopItemData> Items
    {
        get { return items; }
    }

    public void Setup(List<object> dataList, ShopItemCell.ClickDelegate onClick)
    {
        items.Clear();
        // Entries of any other type are dropped, so a goods index can differ from its position in
        // dataList.
        foreach (object o in dataList)
        {
            ShopItemData d = o as ShopItemData;
            if (d != null)
            {
                items.Add(d);
            }
        }
        GameObject prefab = cellPrefab != null ? cellPrefab : Resources.Load("Prefabs/Common/ShopItemCell") as GameObject;
        // Grows the pool only: 3 cells and 5 goods add two cells named Cell4 and Cell5. With no
        // prefab nothing is added, and goods beyond the existing cells get no cell.
        while (cells.Count < items.Count && prefab != null)
        {
            cells.Add(Instantiate(prefab, grid.transform).GetComponent<ShopItemCell>());
            cells[cells.Count - 1].name = "Cell" + cells.Count;
        }
        for (int i = 0; i < cells.Count; i++)
        {
            // Hidden cells get the handler too, so they are ready when a later listing shows them
            // again.
            cells[i].onClickCallBack = onClick;
        }
        RefreshDisplay();
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    public void RefreshDisplay()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            // With 5 cells and 2 goods, cells 0 and 1 are filled and cells 2 to 4 are hidden.
            bool used = i < items.Count;
            cells[i].gameObject.SetActive(used);
            if (used)
            {
                cells[i].SetData(items[i]);
            }
        }
        grid.Reposition();
    }
}
