/*
 * Queues notices and shows them one at a time in a column. PushCoop builds a coop notice under the
 * waiting parent and queues it. Update starts ShowNote for the head of the queue only while no
 * insert is running, using inserting as a lock. ShowNote moves the visible notes down, fades one
 * when the column is full, slides the new note in and destroys notes whose alpha has reached zero.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class NoticeCenter : MonoBehaviour {
    public List<NoticeBasic> showQueue = new List<NoticeBasic>();
    public List<NoticeBasic> showing = new List<NoticeBasic>();
    public Transform leftTop;
    public Transform waiting;
    public bool inserting = false;

    public int max = 5;
    public float sec = 5.0f;

    [Header("- Prefabs -")]
    public GameObject prefabCoop;
    public GameObject prefabMission;

    public AnimationCurve curve;
    
	void Update () {
        if (inserting) return;
        if (showQueue.Count > 0) {
            NoticeBasic n = showQueue[0];
            showQueue.RemoveAt(0);
            inserting = true;
            StartCoroutine(ShowNote(n));
        }
	}

    public IEnumerator ShowNote(NoticeBasic note) {
        float dur = 0.3f;

        // The note at index i moves from y = -60 - 130*i to 130 lower. For i = 1 that is -190 to
        // -320.
        for (int i = 0; i < showing.Count; i++) {
            NoticeBasic n = showing[i];
            if (n.widget.alpha.CompareTo(0) > 0) {
                float s = i * -130.0f - 60;
                float e = s - 130.0f;
                StartCoroutine(MoveDownNote(n, s, e, dur));
            }
        }
        // Once showing holds max or more notes, its last entry is told to fade, starting just
        // before the new note lands.
        if (showing.Count >= max) {
            NoticeBasic n = showing.Last();
            n.FadeOut(dur * 0.85f, 0.5f);
        }
        // Waiting 0.9 of the 0.3 s shift (0.27 s) lets the new note enter while the others are
        // still settling.
        yield return new WaitForSeconds(dur * 0.9f);
        showing.Add(note);
        note.transform.SetParent(leftTop);
        note.gameObject.SetActive(true);
        // The new note's default 5-second fade timer starts as soon as it appears.
        note.FadeOut();

        yield return StartCoroutine(MoveInNote(note, dur));
        // Notes with zero alpha are destroyed and removed. i only advances when nothing was
        // removed, so no entry is skipped.
        for (int i = 0; i < showing.Count;) {
            if (showing[i].widget.alpha.CompareTo(0) <= 0) {
                GameObject go = showing[i].gameObject;
                go.SetActive(false);
                go.transform.parent = null;
                GameObject.Destroy(go);
                showing.RemoveAt(i);
            } else {
                i++;
            }
        }
        inserting = false;
    }

    public IEnumerator MoveInNote(NoticeBasic note, float dur = 0.5f) {
        WaitForEndOfFrame eof = new WaitForEndOfFrame();
        float s = Time.time;
        float e = s + dur;
        Vector3 va = new Vector3(-450, -60, 0);
        Vector3 vb = new Vector3(-20, -60, 0);
        note.transform.localPosition = va;

        while (Time.time.CompareTo(e) < 0) {
            float c = Mathf.InverseLerp(s, e, Time.time);
            // Alpha follows time linearly while position follows curve, so the fade and the slide
            // can progress at different rates.
            note.widget.alpha = c;
            c = curve.Evaluate(c);
            note.transform.localPosition = Vector3.Lerp(va, vb, c);
            yield return eof;
        }
        note.transform.localPosition = vb;
    }

    public IEnumerator MoveDownNote(NoticeBasic note, float y1, float y2, float dur = 0.5f) {
        WaitForEndOfFrame eof = new WaitForEndOfFrame();
        float s = Time.time;
        float e = s + dur;
        float x = note.transform.localPosition.x;
        Vector3 va = new Vector3(x, y1, 0);
        Vector3 vb = new Vector3(x, y2, 0);
        note.transform.localPosition = va;

        while (Time.time.CompareTo(e) < 0) {
            float c = Mathf.InverseLerp(s, e, Time.time);
            note.transform.localPosition = Vector3.Lerp(va, vb, c);
            yield return eof;
        }
        note.transform.localPosition = vb;
    }

    public void PushCoop(string room, JSONNode battle) {
        GameObject o = GameObject.Instantiate(prefabCoop) as GameObject;
        o.transform.SetParent(waiting);
        o.transform.Reset();
        NoticeCoop c = NGUITools.AddMissingComponent<NoticeCoop>(o);
        c.roomId = room;
        c.Set(battle);
        showQueue.Add(c);
    }
}
