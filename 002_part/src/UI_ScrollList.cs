/*
 * A UI_Scroll whose offset, taken on the FlickDirection axis, drives a row of UI_ScrollListItem
 * children. Each item receives the offset plus its index times the span, where the span is item
 * size plus gap. LateUpdate lays the items out every frame after Update has moved the scroll, and
 * then recomputes the scroll range from the item count. While the list is dragged or flung, Update
 * tracks the nearest item. With Fixable set, once the motion slows, the offset eases onto that
 * item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------------------

/** CXg */
public class UI_ScrollList : UI_Scroll
{
    //--------------------------------------------------------------------------------
    //	^
    //--------------------------------------------------------------------------------
    public enum FLICK_DIRECTION
    {
        X,
        Y,
    }

    //--------------------------------------------------------------------------------
    //	\ MonoBehaviour o[
    //--------------------------------------------------------------------------------
    /** `lb \ */
    public Vector2 RenderSeconds = Vector2.zero;

    /** sbN T CYi1P~[gɂϊj */
    public Vector2 SizeSeconds = Vector2.zero;

    /** sbN X p */
    public Vector2 SpanSeconds = Vector2.zero;

    /** t bv */
    public FLICK_DIRECTION FlickDirection = FLICK_DIRECTION.X;

    /** Œč^ɂ邩ǂ */
    public bool Fixable = false;

    //--------------------------------------------------------------------------------
    //	o[ϐ
    //--------------------------------------------------------------------------------
    /** X g */
    List<UI_ScrollListItem> mItems;

    /** Ot[pXNK */
    float mPreviousScrollValue;

    /** XNl[̑x */
    float mSmoothTime;

    /** XNlp */
    int mScrollIndex;

    /** ōߒXNl[pXK */
    float mEasingVelocity;

    //--------------------------------------------------------------------------------
    /** X gAɈꊇǉ */
    public void ClearItems(bool iIsDestroy)
    {
        // With false, the item objects stay in the scene but no longer receive offsets. The scroll
        // range is recomputed on the next layout.
        if (iIsDestroy)
        {
            foreach (var item in mItems)
            {
                Destroy(item.gameObject);
            }
        }

        mItems.Clear();
    }

    //--------------------------------------------------------------------------------
    /** X gɗvf */
    public void AddItem(UI_ScrollListItem iItem)
    {
        // Re-parents the item under the list and resets its scale, then lays all items out at
        // once. The new item takes the slot after the current last one.
        iItem.transform.parent = transform;
        iItem.transform.localScale = Vector3.one;

        mItems.Add(iItem);
        UpdateItems();
    }

    //--------------------------------------------------------------------------------
    /** X g̗vfO */
    public void RemoveItem(UI_ScrollListItem iItem)
    {
        // In the immediate re-layout, the items after the removed one each move back by one span.
        mItems.Remove(iItem);
        UpdateItems();
    }

    //--------------------------------------------------------------------------------
    /** X 擾 */
    public int GetItemCount()
    {
        return mItems.Count;
    }

    //--------------------------------------------------------------------------------
    /** 擾 */
    public IEnumerable<UI_ScrollListItem> GetItems()
    {
        return mItems;
    }

    //--------------------------------------------------------------------------------
    /** w 擾 */
    public UI_ScrollListItem GetItem(int aIndex)
    {
        // Throws for an index outside the list, as the List indexer does.
        return mItems[aIndex];
    }

    //--------------------------------------------------------------------------------
    /** XNXlpZbg */
    public void AddScrollIndex(int iValue)
    {
        // Example: with 5 items and index 3, adding 4 gives 7, which is clamped to 4.
        mScrollIndex += iValue;
        // The upper bound is kept at 0 or more, so an empty list gives index 0, not -1.
        mScrollIndex = Mathf.Clamp(mScrollIndex, 0, Mathf.Max(GetItemCount() - 1, 0));
    }

    //--------------------------------------------------------------------------------
    /** XNX */
    public void SetScrollIndex(int iIndex)
    {
        mScrollIndex = Mathf.Clamp(iIndex, 0, Mathf.Max(GetItemCount() - 1, 0));
    }    
    
    //--------------------------------------------------------------------------------
    /** XNl */
    public int GetScrollIndex()
    {
        return mScrollIndex;
    }
    
    //--------------------------------------------------------------------------------
    /** XNlvZ */
    public int CalcScrollIndex()
    {
        // Rounds the scrolled distance to the nearest slot after clamping it to the scroll range.
        // Example: a span of 100 (size 80 plus gap 20) and an offset of -250 give 250 / 100 = 2.5.
        // That rounds away from zero to 3, which is then clamped to the last index.
        float scroll = Mathf.Clamp(ScrollValue(-GetScroll()), 0, ScrollValue(GetScrollMax()));
        int index    = (int)Math.Round(scroll / ScrollValue(GetSpan()), MidpointRounding.AwayFromZero);
        return Mathf.Clamp(index, 0, GetItemCount() - 1);
    }

    //--------------------------------------------------------------------------------
    /** sbNXp */
    public Vector2 GetSpan()
    {
        // Distance from one item's start to the next: item size plus gap.
        return SizeSeconds + SpanSeconds;
    }

    //--------------------------------------------------------------------------------
    /** ōߒl */
    public float GetEasingVelocity()
    {
        return mEasingVelocity;
    }

    //--------------------------------------------------------------------------------
    /** T XV */
    void UpdateItems()
    {
        // JnW
        Vector2 inject = Vector2.zero;
        // While the finger is down or the list moves faster than one unit per frame, the items
        // follow the raw offset. Fixable snapping takes over only after that.
        if (IsSampling() || GetVelocity().magnitude > 1)
        {
            // nh[XNlZ
            inject = ConvertScroll(GetScroll());
        }
        else if (Fixable)
        {
            // ŌXNl[
            float fromValue = mPreviousScrollValue;
            // The target is the selected item's slot, negative because offsets run toward negative
            // values.
            float toValue   = ScrollValue(-GetSpan() * mScrollIndex);
            // Eases from last frame's value using a fixed 0.015-second step and smoothing time,
            // with a top speed of 1000. mEasingVelocity carries the easing speed between frames.
            float scroll    = Mathf.SmoothDamp(fromValue, toValue, ref mEasingVelocity, 0.015f, 1000f, 0.015f);
            inject          = ConvertScroll(scroll);

            // XChvZbgSu
            switch (FlickDirection)
            {
            // Writing the eased value back keeps the base offset in step, so spring-back and the
            // next drag start from the snapped place. For Y the value goes back into the y
            // component.
            case FLICK_DIRECTION.X: SetScroll(inject); break;
            case FLICK_DIRECTION.Y: SetScroll(new Vector2(0, inject.x)); break;
            }
        }
        else
        {
            // nh[XNlZ
            inject = ConvertScroll(GetScroll());
        }

        // Ošʒu
        mPreviousScrollValue = inject.x;

        // ی
        Vector2 span = ConvertScroll(GetSpan());
        
        // XChXV
        foreach(UI_ScrollListItem item in mItems)
        {
            // The first item gets the offset, and each later one gets the offset plus its index
            // times the span.
            item.OnScroll(inject);
            inject += span;
        }

        // XẐs`FbN
        Vector2 scrollMax = GetSpan() * GetItemCount() - SpanSeconds;
        if (ScrollArea != null)
        {
            scrollMax.x = Mathf.Max(scrollMax.x - RenderSeconds.x, 0);
            scrollMax.y = Mathf.Max(scrollMax.y - RenderSeconds.y, 0);
        }
        SetScrollMax(scrollMax);
    }

    //--------------------------------------------------------------------------------
    float ScrollValue(Vector2 iScroll)
    {
        // Picks the component on the flick axis.
        switch (FlickDirection)
        {
            case FLICK_DIRECTION.X:     return iScroll.x;
            case FLICK_DIRECTION.Y:     return iScroll.y;
        }
        return 0;
    }

    //--------------------------------------------------------------------------------
    /** nh[ */
    Vector2 ConvertScroll(Vector2 iScroll)
    {
        // Items read only x, so the flick-axis component is moved into x.
        switch (FlickDirection)
        {
        case FLICK_DIRECTION.X:     
            return new Vector2(iScroll.x, 0);    

        case FLICK_DIRECTION.Y:     
            return new Vector2(iScroll.y, 0);    
        }
        return Vector2.zero;
    }

    //--------------------------------------------------------------------------------
    /** nh[ */
    Vector2 ConvertScroll(float iScrollValue)
    {
        return new Vector2(iScrollValue, 0);
    }

    //--------------------------------------------------------------------------------
    /** X@\ */
    protected override void Update()
    {
        // The base update runs first, so the offset and velocity read below are this frame's
        // values.
        base.Update();

        Vector2 scroll = ConvertScroll(-GetScroll());

        // XNlő
        if (IsSampling() || GetVelocity().magnitude > 1)
        {
            // The selection and the easing start point are kept current while moving. When
            // snapping begins, it eases from where the motion ended to the nearest item.
            mScrollIndex = CalcScrollIndex();

            // KjQ[Œ]ɂA]XNXlƂŎZωi
            mPreviousScrollValue = -scroll.x;
        }
    }

    //--------------------------------------------------------------------------------
    /** X@\ */
    public void LateUpdate()
    {
        // Layout runs in LateUpdate, after the Update calls, so the items match this frame's
        // offset.
        UpdateItems();
    }

    //--------------------------------------------------------------------------------
    /** xX@\ */
    protected override void Awake()
    {
        // The item list is created here, so items can only be added after Awake has run.
        base.Awake();

        // imo
        mItems = new List<UI_ScrollListItem>();

        // pue
        mPreviousScrollValue = 0;
    }
}
