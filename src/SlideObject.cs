/*
 * Holds one slide's objects (root, text, background box, animator and the page text), set once by
 * the constructor and read-only outside it; LinkedRingList stores these as its node values.
 */
using UnityEngine;

public class SlideObject
{
    public SlideObject(GameObject go, CCText cct, StretchBox sb, Animator an, CCText num)
    {
        gameobject = go;
        text = cct;
        background = sb;
        animator = an;
        page = num;
    }

    public GameObject gameobject
    {
        get;
        private set;
    }

    public CCText text
    {
        get;
        private set;
    }

    public StretchBox background
    {
        get;
        private set;
    }

    public Animator animator
    {
        get;
        private set;
    }

    public CCText page
    {
        get;
        private set;
    }
}
