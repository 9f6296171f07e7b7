/*
 * Scrolls a scroll view slowly from top to bottom: it refreshes the view's scrollbars and
 * position, then runs a coroutine that restarts itself and nudges the scrollbar value up in small
 * timed steps.
 */
using UnityEngine;
using System.Collections;

public class InfoMenu : MonoBehaviour
{
    public UIScrollBar scroll;
    public UIScrollView scrollview;

    public void StartScrollAnim()
    { 
        scrollview.UpdateScrollbars();
        scrollview.UpdatePosition();
        StartCoroutine(StartScroll());
        scroll.value = 0f;
    }

    private IEnumerator StartScroll()
    {
        // At 0.0005 per 0.02 s wait, going from 0 to 1 takes 2000 steps, so at least 40 seconds.
        scroll.value += 0.0005f;
        yield return new WaitForSeconds(0.02f);
        if(scroll.value <= 1f)
        {
            StartCoroutine(StartScroll());
        }
    }
}
