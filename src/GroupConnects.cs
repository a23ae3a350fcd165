/*
 * Show hides every line, then draws one from each linked block toward the next in link order,
 * skipping blocks outside the 7x5 board or cells with no line object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>The link lines of the 7x5 board: each linked block draws a line to the next one.</summary>
public class GroupConnects : MonoBehaviour
{
    public ConnectLines[,] map = new ConnectLines[7, 5];

    public void Show(List<Block> stack)
    {
        Reset();
        // A link of three blocks draws two lines, 0→1 and 1→2; a link of zero or one block draws
        // none.
        for (int i = 0; i + 1 < stack.Count; i++)
        {
            ConnectLines from = At(stack[i]);
            ConnectLines to = At(stack[i + 1]);
            if (from != null && to != null)
                from.Show(to.transform.localPosition);
        }
    }

    public void Reset()
    {
        foreach (ConnectLines lines in map)
        {
            if (lines != null)
                lines.Hide();
        }
    }

    private ConnectLines At(Block b)
    {
        // Board positions are cut to whole cells by the int cast.
        int x = (int)b._posInBoard.x;
        int y = (int)b._posInBoard.y;
        return x >= 0 && x < 7 && y >= 0 && y < 5 ? map[x, y] : null;
    }
}
