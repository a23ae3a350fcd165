using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List view of a scroll view: a pool of cells made from ElementPrefab under a grid, one data item
/// a cell, each filled through the OnCellUpdate callback. The pool grows with the data, so every
/// item of the list has its cell.
/// </summary>
public class UIScrollModule : MonoBehaviour
{
    public delegate void OnCellUpdate(GameObject go, object data);

    /// <summary>The grid that holds the cells; UpdateAllItems refills every shown cell.</summary>
    public class ListGrid : UIGrid
    {
        [System.NonSerialized]
        public UIScrollModule owner;

        public void UpdateAllItems()
        {
            if (owner != null) owner.RefreshDisplayData();
        }
    }

    public GameObject ElementPrefab;
    public UIScrollView _scrollView;
    public UIPanel scrollViewPanel;
    public ListGrid _listGrid;

    [System.NonSerialized]
    public List<GameObject> elementPool = new List<GameObject>();
    [System.NonSerialized]
    public List<object> dataList = new List<object>();

    private OnCellUpdate m_OnCellUpdate;
    private int m_ColumnCount = 1;
    private float m_Offset;

    private void EnsureParts()
    {
        if (_scrollView == null) _scrollView = GetComponentInChildren<UIScrollView>(true);
        if (_scrollView == null) _scrollView = gameObject.AddComponent<UIScrollView>();
        if (scrollViewPanel == null) scrollViewPanel = _scrollView.GetComponent<UIPanel>();
        if (scrollViewPanel == null) scrollViewPanel = _scrollView.gameObject.AddComponent<UIPanel>();
        if (_listGrid == null) _listGrid = GetComponentInChildren<ListGrid>(true);
        if (_listGrid == null)
        {
            GameObject grid = new GameObject("Grid");
            grid.transform.SetParent(_scrollView.transform, false);
            _listGrid = grid.AddComponent<ListGrid>();
        }
        _listGrid.owner = this;
        if (elementPool == null) elementPool = new List<GameObject>();
        if (dataList == null) dataList = new List<object>();
    }

    /// <summary>
    /// Makes the first cells: poolSize cells plus extraRows rows of columnCount cells, laid out
    /// columnCount to a line. Yields a frame so that the cells' Awake/Start have run.
    /// </summary>
    public IEnumerator initPool(int poolSize, OnCellUpdate onCellUpdate, int columnCount = 1, int extraRows = 2)
    {
        EnsureParts();
        m_OnCellUpdate = onCellUpdate;
        m_ColumnCount = Mathf.Max(1, columnCount);
        _listGrid.maxPerLine = m_ColumnCount > 1 ? m_ColumnCount : 0;
        int count = poolSize + extraRows * m_ColumnCount;
        while (elementPool.Count < count) AddElement(false);
        yield return null;
    }

    private GameObject AddElement(bool active)
    {
        EnsureParts();
        GameObject go = ElementPrefab != null
            ? (GameObject)Instantiate(ElementPrefab, _listGrid.transform, false)
            : new GameObject("Element");
        if (ElementPrefab == null) go.transform.SetParent(_listGrid.transform, false);
        go.name = "Element" + elementPool.Count;
        go.SetActive(active);
        elementPool.Add(go);
        return go;
    }

    /// <summary>Shows a new list (reversed if asked), scrolled back to the start plus offset.</summary>
    public void SetDataList(IList list, bool reverse_order = false, float offset = 0f)
    {
        EnsureParts();
        List<object> data = new List<object>();
        if (list != null)
            foreach (object o in list) data.Add(o);
        if (reverse_order) data.Reverse();
        dataList = data;
        m_Offset = offset;
        RefreshDisplayData();
        _scrollView.ResetPosition();
    }

    /// <summary>Shows another list (or the same one, re-sorted) keeping the scroll position.</summary>
    public void RefreshDataList(IList list)
    {
        EnsureParts();
        if (!ReferenceEquals(list, dataList))
        {
            List<object> data = new List<object>();
            if (list != null)
                foreach (object o in list) data.Add(o);
            dataList = data;
        }
        RefreshDisplayData();
    }

    public void RefreshList()
    {
        RefreshDisplayData();
    }

    /// <summary>Fills one cell per data item in order and hides the spare cells.</summary>
    public void RefreshDisplayData()
    {
        EnsureParts();
        while (elementPool.Count < dataList.Count) AddElement(true);
        for (int i = 0; i < elementPool.Count; i++)
        {
            GameObject go = elementPool[i];
            if (go == null) continue;
            bool used = i < dataList.Count;
            go.SetActive(used);
            if (used && m_OnCellUpdate != null) m_OnCellUpdate(go, dataList[i]);
        }
        Vector3 p = _listGrid.transform.localPosition;
        if (_scrollView.movement == UIScrollView.Movement.Horizontal) p.x = m_Offset;
        else p.y = m_Offset;
        _listGrid.transform.localPosition = p;
        _listGrid.Reposition();
    }

    /// <summary>Empties the list: every cell is hidden until the next SetDataList.</summary>
    public void ClearGrid()
    {
        EnsureParts();
        dataList = new List<object>();
        foreach (GameObject go in elementPool)
            if (go != null) go.SetActive(false);
    }
}
