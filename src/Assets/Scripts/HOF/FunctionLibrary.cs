/*
 * Static helpers: snap a position to whole cells, or run an action after a delay or a wait.
 */
using System;
using System.Collections;
using UnityEngine;

public static class FunctionLibrary
{
    public static Vector2 Round(Vector2 pos)
    {
        // Mathf.Round sends halves to the even number, so 0.5 gives 0 and 1.5 gives 2.
        return new Vector2(Mathf.Round(pos.x), Mathf.Round(pos.y));
    }

    public static IEnumerator CallWithDelay(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    // Waits for the grid-end animation of GUIManager.ShowGridEnd to be over.
    public static IEnumerator CallAfterShowGridEnd(Action action)
    {
        while (Singleton<IntroductionMenu>.Instance.gridMino.gameObject.activeInHierarchy)
        {
            yield return null;
        }
        action();
    }
}
