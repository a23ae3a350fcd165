/*
 * Animates a GameObject from a start to an end fade value and X/Y scale over three separate
 * durations, then reports when it is done. Fade writes the start values at once, stores the
 * targets and callbacks and enables the component. Update then advances one shared clock each
 * frame and lerps alpha and both scales by their own ratios. It writes "_Fade" on the materials of
 * every child MeshRenderer and sets localScale. Once all three ratios pass 1, the finish callback
 * runs once and the component disables itself.
 */
using UnityEngine;

public class SpineFadeComponent : MonoBehaviour
{
    public float timeToFade = 0.5f;
    public float timeToScaleX = 0.5f;
    public float timeToScaleY = 0.5f;
    /// <summary>
    /// Shared clock for all three animations; Awake and Fade reset it, and each Update advances it
    /// at the end.
    /// </summary>
    public float currentTime = 0;

    public float srcAlpha = 0.0f;
    public float dstAlpha = 1.0f;

    public float srcScaleX;
    public float dstScaleX = 1.0f;

    public float srcScaleY;
    public float dstScaleY = 1.0f;

    private bool bEndedFade;
    private bool bEndedScaleX;
    private bool bEndedScaleY;

    /// <summary>
    /// Called with this GameObject once all three animations have ended, then cleared so it cannot
    /// fire twice.
    /// </summary>
    System.Action<GameObject> finishCallback = null;

    /// <summary>
    /// Receives the clamped fade ratio (0 to 1) each frame, not the lerped alpha.
    /// </summary>
    System.Action<float> onUpdateAlpha = null;

    // Use this for initialization
    void Awake()
    {
        bEndedFade   = false;
        bEndedScaleX = false;
        bEndedScaleY = false;
        currentTime = 0.0f;
    }

    public void Fade(float timeToFade, float srcAlpha, float dstAlpha, 
                     float timeToScaleX, float srcScaleX, float dstScaleX, 
                     float timeToScaleY, float srcScaleY, float dstScaleY,
                     System.Action<float> updateAlphaCB, System.Action<GameObject> finishCB  )
    {
        // set start attribute
        MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mesh in meshes)
        {
            for (int i = 0; i < mesh.sharedMaterials.Length; i++)
            {
                // Reading materials gives this renderer its own material instances, so the shared
                // asset is untouched; Cleanup destroys these instances.
                mesh.materials[i].SetFloat("_Fade", srcAlpha);
            }
        }

        gameObject.transform.localScale = new Vector3(srcScaleX, srcScaleY, 1.0f);

        currentTime = 0;

        this.timeToFade = timeToFade;
        this.timeToScaleX = timeToScaleX;
        this.timeToScaleY = timeToScaleY;

        this.srcAlpha = srcAlpha;
        this.dstAlpha = dstAlpha;

        this.srcScaleX = srcScaleX;
        this.dstScaleX = dstScaleX;

        this.srcScaleY = srcScaleY;
        this.dstScaleY = dstScaleY;

        this.bEndedFade = false;
        this.bEndedScaleX = false;
        this.bEndedScaleY = false;

        // Re-enabling restarts Update after an earlier run disabled the component.
        this.enabled = true;

        // set callback on alpha update
        this.onUpdateAlpha = updateAlphaCB;

        // set callback after fade in
        this.finishCallback = finishCB;
    }


    // Update is called once per frame
    public void Update()
    {
        float deltaTime = Time.deltaTime;

        //
        // check out if it ends to fade
        //
        float retio = currentTime / timeToFade;
        // Example: timeToFade 0.5 and currentTime 0.25 give ratio 0.5, so alpha lands midway
        // between srcAlpha and dstAlpha.
        if (retio > 1.0f)
        {
            retio = 1.0f;
            bEndedFade = true;

            // Each of the three end checks finishes only if the other two have already ended, so
            // whichever animation ends last triggers the callback.
            if (bEndedScaleX && bEndedScaleY)
            {
                if (null != finishCallback)
                {
                    finishCallback(this.gameObject);
                    finishCallback = null;
                }
                // Later frames stop, but the rest of this Update still runs and writes the final
                // clamped values.
                this.enabled = false;
            }
        }
        //
        // check update alpha 
        //
        if ( null != onUpdateAlpha)
            onUpdateAlpha(retio);

        // lerp 
        float alpha = Mathf.Lerp(srcAlpha, dstAlpha, retio);

        // check out if it ends to modify scale of x
        float retioScaleX = currentTime / timeToScaleX;
        if (retioScaleX > 1.0f)
        {
            retioScaleX = 1.0f;
            bEndedScaleX = true;

            if (bEndedFade && bEndedScaleY)
            {
                if (null != finishCallback)
                {
                    finishCallback(this.gameObject);
                    finishCallback = null;
                }
                this.enabled = false;
            }
        }

        // check out if it ends to modify scale of y
        float retioScaleY = currentTime / timeToScaleY;
        if (retioScaleY > 1.0f)
        {
            retioScaleY = 1.0f;
            bEndedScaleY = true;

            if (bEndedFade && bEndedScaleX)
            {
                if (null != finishCallback)
                {
                    finishCallback(this.gameObject);
                    finishCallback = null;
                }
                this.enabled = false;
            }
        }

        float scaleX = Mathf.Lerp(srcScaleX, dstScaleX, retioScaleX);
        float scaleY = Mathf.Lerp(srcScaleY, dstScaleY, retioScaleY);

        // Advanced after the lerps, so the first frame after Fade uses ratio 0 and shows exactly
        // the start values.
        currentTime += deltaTime;

        //
        // set alpha value to fade in
        //
        MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach(MeshRenderer mesh in meshes)
        {
            for (int i = 0; i < mesh.sharedMaterials.Length; i++){
                mesh.materials[i].SetFloat("_Fade", alpha);
            }
        }
        
        gameObject.transform.localScale = new Vector3(scaleX, scaleY, 1.0f);
    }

    public void Cleanup()
    {
        foreach (MeshRenderer mesh in gameObject.GetComponentsInChildren<MeshRenderer>())
        {
            foreach (Material mat in mesh.materials)
                Material.Destroy(mat);
        }
        GameObject.Destroy(gameObject);
    }
}
