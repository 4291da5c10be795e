/*
 * Backs a shop subcategory entry. Its size comes from the sprite of a child named
 * subcategoryBackground, and it carries a lock flag that other code sets and reads.
 */
using System.Linq;
using UnityEngine;


public class SubCategoryShopItem : HighlightableCategory
{

    private SpriteRenderer _renderer;
    private bool mLocked = false;

    private SpriteRenderer mRenderer
    {
        get
        {
            if (_renderer == null)
            {
                // The renderer is looked up once and cached. The search includes inactive
                // children, takes the first match, and throws if no child has that name.
                _renderer = gameObject.GetComponentsInChildren<Transform>(true).Where((x) => x.name == "subcategoryBackground").ToArray()[0].GetComponent<SpriteRenderer>();
            }
            return _renderer;
        }
        set
        {
            _renderer = value;
        }
    }

    public override Vector3 GetAbsoluteSize()
    {
        return mRenderer.sprite.bounds.size;
    }

    protected override bool IsAllowedToDisplayUnlock()
    {
        return true;
    }

    public bool IsLocked()
    {
        return mLocked;
    }
    public void SetLocked(bool locked)
    {
        mLocked = locked;
    }
}
