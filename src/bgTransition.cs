using UnityEngine;

/// <summary>
/// Two-step background change: the first play fades target out, Step2 puts the next texture in
/// and fades it back in.
/// </summary>
public class bgTransition : StoryTween
{
    public UITexture target;

    public Texture next;

    private bool secondStep;

    public bool IsSecondStep
    {
        get { return secondStep; }
    }

    /// <summary>Starts the fade-out step toward nextTexture.</summary>
    public void Begin(UITexture target, Texture nextTexture)
    {
        this.target = target;
        next = nextTexture;
        secondStep = false;
        PlayForward();
    }

    public void Step2()
    {
        secondStep = true;
        if (target != null) target.mainTexture = next;
        PlayForward();
    }

    protected override void Lerp(float t)
    {
        base.Lerp(t);
        if (target != null) target.alpha = secondStep ? t : 1f - t;
    }

    protected override void Finish()
    {
        if (!secondStep)
        {
            Step2();
            return;
        }
        base.Finish();
    }
}
