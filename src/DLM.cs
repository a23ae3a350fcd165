using UnityEngine;

/// <summary>
/// Shared yield instructions for the download display loops, so a loop that waits every frame
/// does not allocate a new one each time.
/// </summary>
public static class DLM
{
    public static readonly WaitForEndOfFrame EOF = new WaitForEndOfFrame();
}
