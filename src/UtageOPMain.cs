/*
 * End unsubscribes from the engine's clear event and loads RegisterScene asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Utage;


public class UtageOPMain : MonoBehaviour
{
    private int idx = 0;

    private float time = 0;

    public UISprite textCover;

    void Start()
    {
    }

    void End(AdvEngine _engin)
    {
        _engin.OnClear.RemoveListener(End);
        SceneManager.LoadSceneAsync("RegisterScene");
    }

    public void OnClick()
    {
        Debug.Log("aaa");
    }

    IEnumerator StartAni()
    {
        // Shows UI_StoryWord_00 through _03 in turn, waiting 180 seconds after each; idx is never
        // reset, so a later run does not repeat them.
        while (idx <= 3)
        {
            textCover.spriteName = string.Format("UI_StoryWord_0{0}", idx);
            time = Time.time;
            idx++;
            yield return new WaitForSeconds(180);
        }
    }
}
