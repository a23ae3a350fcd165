/*
 * Counts up a combo display. addCombos raises the target, and once it passes 1 a coroutine steps
 * current up by one after each short wait, relabeling and pop-animating the number each time.
 * Every shown number restarts a 1.5 second timer that hides and resets the counter, so it stays up
 * while hits keep coming.
 */
using UnityEngine;
using System.Collections;

public class HitCombo : MonoBehaviour
{

    public UIWidget widget = null;
    public UILabel comboCount = null;
    int current = -1;
    int target = 0;
    IEnumerator _co;


    public void resetCombo()
    {
        current = target = 0;
        widget.alpha = 0;
        gameObject.SetActive(false);
    }


    public void addCombos(int addCount)
    {
        target += addCount;

        // A single hit shows nothing: the counter appears from 2 hits on, and showCombo ignores
        // counts below 2.
        if (target > 1)
        {
            gameObject.SetActive(true);

            // Coroutines cannot run while a parent keeps this object inactive, so in that case the
            // count jumps to the next number without animation.
            if (gameObject.activeInHierarchy)
                StartCoroutine(showComboOneByOne());
            else
                showCombo(++current);
        }
    }

    IEnumerator showComboOneByOne()
    {
        yield return new WaitForSeconds(0.01f);

        if (target > current)
        {
            current++;
            showCombo(current);
            StartCoroutine(showComboOneByOne());
        }

    }

    public void showCombo(int count)
    {
        current = count;

        if (count >= 2)
        {
            gameObject.SetActive(true);

            gameObject.GetComponent<UIPanel>().alpha = 1;
            comboCount.text = "" + count;
            comboCount.alpha = 0;
            comboCount.transform.localScale = Vector3.zero;
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(showAnimation());

                // Stopping the previous timer keeps only the newest 1.5 second countdown alive.
                if (_co != null)
                    StopCoroutine(_co);

                _co = inactivate();
                StartCoroutine(_co);
            }
        }
    }

    IEnumerator showAnimation()
    {
        TweenAlpha alp = TweenAlpha.Begin(comboCount.gameObject, 0.05f, 1);

        alp.from = 0.99f;
        alp.style = UITweener.Style.Once;

        TweenScale ts = TweenScale.Begin(comboCount.gameObject, 0.05f, new Vector3(2, 2, 2));

        ts.from = Vector3.one;
        ts.style = UITweener.Style.Once;

        yield return new WaitForSeconds(0.05f);

        TweenScale.Begin(comboCount.gameObject, 0.05f, new Vector3(1, 1, 1));

    }

    IEnumerator inactivate()
    {
        yield return new WaitForSeconds(1.5f);
        resetCombo();
    }

}
