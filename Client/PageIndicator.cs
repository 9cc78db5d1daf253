/*
 * Shows a centred row of page dots that grows by adding dot instances from a prefab and hides
 * surplus ones. Setting Count resizes and lays out the row; setting Cur plays one tween off the
 * old dot and another onto the new one.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageIndicator : MonoBehaviour
{
    public UIPlayTween twPlayA;
    public UIPlayTween twPlayB;
    public GameObject dotPrefab;
    /// <summary>
    /// Spacing between neighbouring dot centres, in local units.
    /// </summary>
    public int distance = 16;


    public List<UI2DSprite> dots = new List<UI2DSprite>();
    private int pCount = 0;
    private int pCur = 0;

    /// <summary>
    /// Loops over the larger of the new count and the dot list, hiding dots at or beyond the new
    /// count, creating missing ones and reactivating kept ones, then re-lays them out.
    /// </summary>
    public int Count
    {
        get
        {
            return pCount;
        }
        set
        {
            pCount = value;
            int howLoop;
            if (pCount > dots.Count)
            {
                howLoop = pCount;
            }
            else
            {
                howLoop = dots.Count;
            }
            for (int n = 0; n < howLoop; n++)
            {
                if (n <= dots.Count && n >= value)
                {
                    dots[n].gameObject.SetActive(false);
                }
                else if (n >= dots.Count && n < value)
                {
                    // New dots are added as children, grey at 0.45 and 10 by 10, and keep the
                    // prefab's active state.
                    UI2DSprite ui2d = NGUITools.AddChild(gameObject, dotPrefab.gameObject).GetComponent<UI2DSprite>();
                    ui2d.color = MC.Gray(0.45f);
                    ui2d.width = ui2d.height = 10;
                    dots.Add(ui2d);
                }
                else if (n < dots.Count && n < value)
                {
                    dots[n].gameObject.SetActive(true);
                }
            }
            ReArrange();
        }
    }

    public int Cur
    {
        get
        {
            return pCur;
        }
        // An empty list ignores the value. The value must be below the dot count, since it indexes
        // dots directly.
        set
        {
            if (dots.Count <= 0)
            {
                return;
            }
            twPlayA.tweenTarget = dots[pCur].gameObject;
            twPlayA.Play(false);
            pCur = value;
            ReArrange();
            twPlayB.tweenTarget = dots[pCur].gameObject;
            twPlayB.Play(true);
        }
    }

    private void ReArrange()
    {
        // Start x is floor(-Count/2) * distance + round(distance/2). With distance 16, Count 2
        // gives -8 and 8; Count 4 gives -24, -8, 8, 24; Count 3 gives -24, -8, 8.
        int to = Mathf.FloorToInt(((float)Count) * -0.5f) * distance + Mathf.RoundToInt((float)distance * 0.5f);
        for (int n = 0; n < Count; n++)
        {
            MT.VecPos(dots[n].transform, 1, to);

            to += distance;

        }

        // Zero scale hides the row when there is one page or none.
        transform.localScale = (Count > 1) ? new Vector3(1f, 1f, 1f) : Vector3.zero;
    }
}
