using System.Collections.Generic;
using UnityEngine;

/// <summary>The dots under the linked blocks of the 7x5 board, one object per cell.</summary>
public class GroupDots : MonoBehaviour
{
    public GameObject[,] map = new GameObject[7, 5];

    /// <summary>Shows a dot on every block of the link, hides the others.</summary>
    public void Show(List<Block> stack)
    {
        Reset();
        foreach (Block b in stack)
        {
            int x = (int)b._posInBoard.x;
            int y = (int)b._posInBoard.y;
            if (x >= 0 && x < 7 && y >= 0 && y < 5 && map[x, y] != null)
                map[x, y].SetActive(true);
        }
    }

    public void Reset()
    {
        foreach (GameObject dot in map)
        {
            if (dot != null)
                dot.SetActive(false);
        }
    }
}
