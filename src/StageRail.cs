using UnityEngine;

/// <summary>
/// A rail car under one story stand: driven back it slides to backPosition and shrinks to
/// backScale (the stand whose actor is not speaking), driven forward it returns to the front.
/// </summary>
public class StageRail : MonoBehaviour
{
    public Vector3 frontPosition = Vector3.zero;

    public Vector3 backPosition = Vector3.zero;

    public float backScale = 0.95f;

    public float duration = 0.2f;

    private Vector3 fromPos, toPos;

    private float fromScale, toScale;

    private float startTime;

    private bool moving;

    public bool isBack { get; private set; }

    public void Drive(bool back)
    {
        isBack = back;
        fromPos = transform.localPosition;
        fromScale = transform.localScale.x;
        toPos = back ? backPosition : frontPosition;
        toScale = back ? backScale : 1f;
        startTime = Time.time;
        moving = true;
    }

    public void Finish()
    {
        if (!moving) return;
        Apply(1f);
        moving = false;
    }

    void Apply(float t)
    {
        transform.localPosition = Vector3.Lerp(fromPos, toPos, t);
        float s = Mathf.Lerp(fromScale, toScale, t);
        transform.localScale = new Vector3(s, s, 1f);
    }

    void Update()
    {
        if (!moving) return;
        float t = duration <= 0f ? 1f : Mathf.Clamp01((Time.time - startTime) / duration);
        Apply(t);
        if (t >= 1f) moving = false;
    }
}
