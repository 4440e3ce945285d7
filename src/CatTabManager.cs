/*
 * Manages two scrollable tabs of packs and a button that switches which tab is shown. Tab 0
 * receives packs from SetUnsolvedCat, and tab 1 receives packs from SetSolvedCat and
 * AddSlovedPack. Each tab's packCounter is later turned into a content height by AlignTabCategory.
 * Initilize must run first because it caches each tab's ScrollRect and wires the toggle button.
 * tabCounter holds the open tab's index, and tabShowerTransform's x scale mirrors it: -1 for tab 0
 * and 1 for tab 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class CatTabManager : MonoBehaviour
{
    [SerializeField]
    Color closeTabColor;

    [SerializeField]
    private Tab[] tab;

    [SerializeField]
    private Button tabButton;

    [SerializeField]
    Transform tabShowerTransform;

    /// <summary>
    /// Index of the open tab, always 0 or 1 because chanegTab wraps it with modulo 2.
    /// </summary>
    private int tabCounter;

    /// <summary>
    /// Tab is a struct, so copies such as AlignTab's parameter are separate; counters must be
    /// changed through tab[i] directly, as the callers here do.
    /// </summary>
    [Serializable]
    public struct Tab
    {
        public RectTransform tabTransform;
        public Text tabText;
        [HideInInspector]
        public ScrollRect scrollRect;
        /// <summary>
        /// The content's parent is the object that holds the ScrollRect, so showing or hiding it
        /// shows or hides the whole scroll view.
        /// </summary>
        public GameObject gameObj
        {
            get
            {
               return tabTransform.parent.gameObject;
            }
        }
        [HideInInspector]
        public int packCounter;

        public ScrollRect GetScrollRect
        {
            get
            {
                return scrollRect;
            }
        }

        public void Initilize(string text)
        {
            tabText.text = text;
            // Until this runs, scrollRect is null and GetScrollRect returns null.
            scrollRect = tabTransform.parent.GetComponent<ScrollRect>();
        }
    }

    public void Initilize()
    {
        tab[0].Initilize(Fa.faConvert("تکمیل نشده"));
        tab[1].Initilize(Fa.faConvert("تکمیل شده"));
        Reset();
        tabButton.onClick.AddListener(chanegTab);
    }

    public void Reset()
    {
        tabCounter = 0;
        // The -1 x scale matches tabCounter 0, the same mapping chanegTab uses.
        tabShowerTransform.localScale = new Vector3(-1,1,1);
        gameObject.SetActive(false);
        SetOpenTab(tab[0].gameObj, tab[0].tabText,tab[0].GetScrollRect);
        SetCloseTab(tab[1].gameObj, tab[1].tabText, tab[1].GetScrollRect);
        gameObject.SetActive(true);
    }

    public void SetSolvedCat(Transform packTransform)
    {
        packTransform.SetParent(tab[1].tabTransform, false);

        // Only the count changes here; the content height stays stale until AlignTabCategory runs.
        tab[1].packCounter++;
    }

    /// <summary>
    /// Moves a pack from tab 0 to tab 1, keeping both counts in step, then resizes both tabs a
    /// frame later and scrolls tab 1 to its bottom (position 0). chanegTab toggles rather than
    /// selects, so tab 1 ends up open only if tab 0 was open before.
    /// </summary>
    public void AddSlovedPack(Transform packTransform)
    {
        packTransform.SetParent(tab[1].tabTransform, false);

        tab[1].packCounter++;

        tab[0].packCounter--;

        StartCoroutine(AlignTabCategory(() => { tab[1].GetScrollRect.verticalNormalizedPosition = 0; }));
        chanegTab();
    }

    public void SetUnsolvedCat(Transform packTransform)
    {
        packTransform.SetParent(tab[0].tabTransform, false);

        tab[0].packCounter++;
    }

	/// <summary>
	/// Yields one frame before resizing both tabs, then calls onDone; a null onDone is allowed.
	/// </summary>
	public IEnumerator AlignTabCategory(Action onDone)
	{
        yield return null;

        gameObject.SetActive(false);

        AlignTab(tab[0]);
        AlignTab(tab[1]);

        gameObject.SetActive(true);

        if (onDone != null)
            onDone();
    }
    /// <summary>
    /// Closes the current tab, advances the index (0 to 1, 1 to 0), opens the other tab, and flips
    /// the indicator's x scale to -1 for tab 0 or 1 for tab 1.
    /// </summary>
    private void chanegTab()
    {
        SetCloseTab(tab[tabCounter].gameObj, tab[tabCounter].tabText, tab[tabCounter].GetScrollRect);
        tabCounter++;
        tabCounter %= 2;
        SetOpenTab(tab[tabCounter].gameObj, tab[tabCounter].tabText,tab[tabCounter].GetScrollRect);

        int value = (tabCounter == 0) ? -1 : 1;
        Vector3 tmp = new Vector3(value,1,1);
        tabShowerTransform.localScale = tmp;
    }

    void SetOpenTab(GameObject T, Text tabText,ScrollRect scrollRect)
    {
        tabText.color = Color.white;
        T.gameObject.SetActive(true);
        RectTransform tabRect = T.transform.GetChild(0).GetComponent<RectTransform>();
        // Lifts the opened tab's first child to y 40 and keeps its x; SetCloseTab does not undo
        // this.
        tabRect.anchoredPosition = new Vector2(tabRect.anchoredPosition.x, 40);
        scrollRect.verticalNormalizedPosition = 1;
    }

    void SetCloseTab(GameObject T, Text tabText, ScrollRect scrollRect)
    {
        tabText.color = closeTabColor;
        T.gameObject.SetActive(false);
        scrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Height is 200 units per pack: 5 packs give 1000, and a count of 0 collapses the content to
    /// height 0.
    /// </summary>
    void AlignTab(Tab tabTmp)
    {
        int sizeOffset = tabTmp.packCounter * 200;
        RectTransform rect = tabTmp.tabTransform;
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,sizeOffset);
    }

    public void ResetVerticalHeight()
    {
        tab[0].GetScrollRect.verticalNormalizedPosition = 1;
        tab[1].GetScrollRect.verticalNormalizedPosition = 1;
    }
}
