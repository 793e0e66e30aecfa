/*
 * Bobbing arrow tied to one page of a scrollable area. It is fully opaque and bobs while its page
 * is the landed page, and is transparent and still otherwise. A prompt for page 0 starts active.
 */
using Holoville.HOTween;
using UnityEngine;

public class ScrollPrompt : MonoBehaviour 
{
    public tk2dUIScrollableArea Area;
    public int pageNumber = 0;
    public bool pointingRight = false;
    /// <summary>
    /// Keeps repeated landings on the same page from restarting the bob.
    /// </summary>
    bool activated = false;
    Tweener tween;
    Vector3 startPos;
	// Use this for initialization
	void Start () 
    {
        startPos = this.transform.localPosition;
        Area.OnPageLanded += Area_OnPageLanded;
        if(pageNumber == 0)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
	}

    void Area_OnPageLanded(int page)
    {
        if(page == pageNumber)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    public void Activate()
    {
        if (!activated)
        {
            if (tween != null)
            {
                tween.Kill();
            }
            this.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 1);
            this.transform.localPosition = startPos;
            // Resets to the start position first so restarts don't drift. Then tweens relative to
            // it by (0,-5,0) over one second, looping forever in yoyo.
            tween = HOTween.To(this.transform, 1,
                new TweenParms().Prop("localPosition", new Vector3(0, -5, 0), true)
            .Loops(-1)
            .Ease(EaseType.EaseInOutSine));
            tween.loopType = LoopType.Yoyo;
            activated = true;
        }
    }

    /// <summary>
    /// Kills the bob where it stands without restoring the position; Activate resets it later.
    /// </summary>
    public void Deactivate()
    {
        if (tween != null)
        {
            tween.Kill();
        }
        this.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
        activated = false;
    }
}
