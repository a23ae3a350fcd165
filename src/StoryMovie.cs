using UnityEngine;

/// <summary>
/// A movie background of the story: it counts as playing for length seconds after it is shown,
/// then isEnd is set. StoryPlayer holds the story while it plays.
/// </summary>
public class StoryMovie : MonoBehaviour
{
    public float length = 3f;

    public bool isEnd;

    private float startTime;

    void OnEnable()
    {
        isEnd = false;
        startTime = Time.time;
    }

    void Update()
    {
        if (!isEnd && Time.time - startTime >= length)
        {
            isEnd = true;
        }
    }
}
