/*
 * Shows a pack's tables as a grid of pooled TableButton instances and fades the panel in and out
 * through MainData's coroutines. Initilize must run first: it builds the pool and caches the
 * CanvasGroup that SetActivationFade fades. SetData then fills, grows or hides the buttons. A
 * video-ad button grants coins and is enabled only after GameManager reports an ad available.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseTable : MonoBehaviour
{
    public Text billboardName;
    public GridLayoutGroup grid;
    [SerializeField]
    private Button AdButton;
    [SerializeField]
    private Sprite compeleteSprite;
    [SerializeField]
    private Sprite EditSprite;

    [HideInInspector]
    public CanvasGroup group;
    private List<TableButton> tableList;

    public bool Activation
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public void SetActivationFade(bool state)
    {
        // Stops any running fade so two fades never act on the group at once. The object is
        // activated even for fade-out because coroutines cannot start on an inactive GameObject;
        // FadeOut deactivates it at the end, since the group sits on this object.
        StopAllCoroutines();
        Activation = true;
        if (state)
        {
            AdButton.interactable = false;
            GameManager.CheckForAd(AddType.VIDEO_PLAY, OnCheckAdDone);
            StartCoroutine(MainData.FadeIn(4, group));
        }
        else
        {
            StartCoroutine(MainData.FadeOut(4, group, GameManager.Ins.DisableIgonrePanel));
        }
    }



    public void Initilize(GameObject tableButtonPrefab, int buttonCount)
    {
        tableList = new List<TableButton>(buttonCount);
        var trans = grid.transform;
        group = GetComponent<CanvasGroup>();
        // Alpha 0 keeps the panel invisible until the first fade-in.
        group.alpha = 0;
        for (int i = 0; i < buttonCount; i++)
        {
            var instance = Instantiate(tableButtonPrefab).GetComponent<TableButton>();
            instance.Initialize();
            instance.transform.SetParent(trans, false);
            tableList.Add(instance);
        }

        AdButton.onClick.AddListener(() =>
        {
            GameManager.ShowAdd(20, OnAdvertiseShown);
        });

        AdButton.GetComponentsInChildren<Text>(true)[0].text = Fa.faConvert("با دیدن ویدئو سکه دریافت کنید !");
    }

    /// <summary>
    /// solveValue must not be longer than the pool. Buttons past its length are hidden.
    /// </summary>
    public void RefreshSolveState(int[] solveValue)
    {
        for (int i = 0; i < solveValue.Length; i++)
        {
            tableList[i].SetState = solveValue[i];
        }

        for (int i = solveValue.Length; i < tableList.Count; i++)
        {
            tableList[i].gameObject.SetActive(false);
        }
    }

    public void SetData(string packName, int catIndex, int[] tableId, int[] solveValue, System.Action<int, string> OnSelect)
    {
        if (packName != null)
        {
            billboardName.text = Fa.faConvert(string.Format("{1} {0}", packName, "مجموعه جدول"));
        }

        // id and tableNumber are per-iteration locals, so each delegate reports its own values.
        // With tableId {31, 32}, the second button shows "2" and calls OnSelect(32, "2"). Growing
        // the pool clones tableList[0], so the pool must not be empty, and solveValue needs at
        // least tableId.Length entries.
        for (int i = 0; i < tableId.Length; i++)
        {
            TableButton element = null;
            if (i < tableList.Count)
            {
                element = tableList[i];
            }
            else
            {
                element = Instantiate(tableList[0]).GetComponent<TableButton>();
                element.Initialize();
                element.transform.SetParent(grid.transform, false);
                tableList.Add(element);
            }

            element.RemoveEvents();
            var id = tableId[i];
            var tableNumber = Convert.ToString(i + 1);
            element.SetData(tableNumber, solveValue[i], delegate () { OnSelect(id, tableNumber); });
        }

        for (int i = tableId.Length; i < tableList.Count; i++)
        {
            tableList[i].gameObject.SetActive(false);
        }
    }

    void OnAdvertiseShown(bool connected, bool isAvailable, int award)
    {
        // Keeps the button disabled until the next availability check succeeds, and adds 50 coins.
        if (isAvailable)
        {
            AdButton.interactable = false;
            GameManager.CheckForAd(AddType.VIDEO_PLAY, OnCheckAdDone);
            GameManager.AddCoin(50);
        }
    }

    void OnCheckAdDone(bool connected, bool isAvailable)
    {
        if (isAvailable)
        {
            AdButton.interactable = true;
        }
    }

    /// <summary>
    /// Maps 1 to the edit sprite and 2 to the complete sprite; any other value gives null.
    /// </summary>
    private Sprite GetStringState(int state)
    {
        Sprite value = null;
        switch (state)
        {
            case 1: value = EditSprite; break;
            case 2: value = compeleteSprite; break;
        }																		

        return value;
    }
}
