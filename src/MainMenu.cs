/*
 * Builds and runs the category screen. Initialize creates one CategoryButton per pack from a
 * prefab, picks a locked, unlocked or completed look from each pack's stored state, and hands each
 * button's transform to the tab manager as solved or unsolved. Clicks on locked packs go through
 * OpenQuestionMenu, which checks the coin balance and, on confirmation, calls ChangeCategoryState
 * to take the coins and animate the button open. RefreshButton later finds a button by its index
 * in catButtonList, so that list must keep the pack order used at Initialize. The gift and sound
 * buttons are never shown together, and AfterVote swaps them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public Sprite lockSprite;
    public Sprite unlockSprite;
    /// <summary>
    /// Sprite for packs whose state value is exactly 20; RefreshButton also animates a button to it
    /// once all its tables are solved.
    /// </summary>
    public Sprite compelteSprite;
    [HideInInspector]
    public CanvasGroup group;
    [SerializeField]
    Vector3 badgeLocalPos;
    public Transform packageContainer;
    [SerializeField]
    VoteWindow vote;
    public Button leaderBoard;
    public Button soundButton;
    /// <summary>
    /// Mirrors MainData.GetSoundState. As 1 or 0 it indexes soundImage and sets
    /// SoundManager.MusicActivation.
    /// </summary>
    bool soundState;
    public Button giftButton;
    [SerializeField]
    CatTabManager tabMagnager;

    public ScrollRect scroll;
    public Scrollbar scrollBar;
    /// <summary>
    /// Index 0 is the muted sprite and index 1 the playing sprite, so at least two entries are
    /// needed.
    /// </summary>
    public Sprite[] soundImage;
    /// <summary>
    /// Index i holds the button built for pack[i]. SetNewBadge and RefreshButton rely on this.
    /// </summary>
    public List<CategoryButton> catButtonList;

    /// <summary>
    /// pack and tableCount are parallel arrays read with the same index, and packState is looked up
    /// by each pack's name.
    /// </summary>
    public void Initialize(GamepalyData.PackData[] pack, Dictionary<string, GamepalyData.PackState> packState, int[] tableCount, GameObject prefab)
    {
        group = GetComponent<CanvasGroup>();

        
        tabMagnager.Initilize();
                
        var gameManager = GameManager.Ins;

        var activation = MainData.GetGiftState();
        giftButton.gameObject.SetActive(activation);
        if (activation)
        {
            giftButton.onClick.AddListener(OnGiftClick);
        }

        // Passes the negated gift state, so the sound button appears only when the gift button is
        // hidden.
        InitializeSound(!activation);

        leaderBoard.onClick.AddListener(OnLeaderboardClick);

        var lenght = pack.Length;
        catButtonList = new List<CategoryButton>(lenght);
        for (int i = 0; i < lenght; i++)
        {
            var child = Instantiate(prefab).transform;
            var ctButton = child.GetComponent<CategoryButton>();
            catButtonList.Add(ctButton);

            // The lambdas capture this per-iteration copy. The for variable i is a single
            // variable, so capturing it would give every button the final loop value.
            var packId = i;
            var nameBuffer = pack[i].name;

            GamepalyData.PackState state = null;
            packState.TryGetValue(nameBuffer, out state);

            // Builds the solved/total label; 3 solved of 12 tables gives "<word> 3/12 <word>".
            var progressText = string.Format("{0} {1}/{2} {3}", Fa.faConvert("حل شده"), state.solvedTableCount, Fa.faConvert("جدول"),
                tableCount[i]);
            // The state value picks the case: 15 means unlocked with an unsolved tab, 20 means
            // complete with a solved tab, and 9 or less means locked.
            if (state.stateValue > 9)
            {
                UnityEngine.Events.UnityAction onclick = () => { gameManager.ShowTableList(packId, nameBuffer); };
                Sprite spr = null;
                if (state.stateValue != 20)
                {
                    spr = unlockSprite;
                    tabMagnager.SetUnsolvedCat(child);
                }
                else
                {
                    spr = compelteSprite;
                    tabMagnager.SetSolvedCat(child);
                }
                ctButton.SetData(Fa.faConvert(nameBuffer), progressText, spr, onclick);                
            }
            else
            {
                tabMagnager.SetUnsolvedCat(child);

                // CoinCost only decides whether a click handler exists. The price actually checked
                // and charged comes from GameManager.GetPackCost.
                var costInt = pack[i].CoinCost;
                var costString = Convert.ToString(pack[i].StarCost);

                var packName = pack[i].name;

                UnityEngine.Events.UnityAction onclick = null;
                // A locked pack with a coin cost of 0 gets a null handler, so its button has no
                // click action.
                if (costInt > 0)
                {
                    onclick = () =>
                    {
                        OpenQuestionMenu(packId, packName, ctButton);
                    };
                }

                ctButton.SetData(Fa.faConvert(nameBuffer), costInt, costString, progressText, lockSprite, onclick);                              
            }
        }
        // Starts once, after every button has been given to a tab, so alignment sees the full set.
        StartCoroutine(tabMagnager.AlignTabCategory(null));
    }

    private void OnLeaderboardClick()
    {
        SoundManager.Ins.PlayClick();
        GameManager.Ins.OpenUserPopup();
    }

    void AfterVote()
    {
        // Opens the vote page, clears the blur, and then hides the gift button in favour of the
        // sound button for the rest of the session.
        vote.OpenTestVotePage();
        GameManager.Ins.blurBackground = false;
        giftButton.gameObject.SetActive(false);
        soundButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Blurs the background before the connection check. AfterVote, which clears the blur, is
    /// passed as the callback.
    /// </summary>
    public void OnGiftClick()
    {
        var user = GameManager.Ins.GetUserConnectionMenu();
        GameManager.Ins.blurBackground = true;
        var message = string.Format("{0}{1}{2}", Fa.faConvert("اگر از بازی ما لذت می برید"), Environment.NewLine, Fa.faConvert("به بازی ما رای دهید و از آن حمایت کنید"));
        user.ShowCheckConnction(message, AfterVote);
    }
    /// <summary>
    /// Same prompt as OnGiftClick but without setting the blur, sent through the user manager
    /// together with MainData.Ins.
    /// </summary>
    public void BackgroundGiftCheck()
    {
        var user = GameManager.Ins.GetUserManager;
        var message = string.Format("{0}{1}{2}", Fa.faConvert("اگر از بازی ما لذت می برید"), Environment.NewLine, Fa.faConvert("به بازی ما رای دهید و از آن حمایت کنید"));
        user.JustCheckConntection(message, AfterVote, MainData.Ins);
    }

    public void OpenQuestionMenu(int packId, string packName, CategoryButton button)
    {
        var gameManager = GameManager.Ins;
        var popupMenu = gameManager.GetPopupMenu();        
        // The price is read again by pack index here, not taken from the button's displayed cost.
        int costInt = GameManager.GetPackCost(packId);

        gameManager.blurBackground = true;

        // An exact balance is enough: a cost of 100 with 100 coins shows the confirm popup.
        if (costInt <= MainData.GetCoinCount)
        {
            // Placeholder 0 is the pack name, 1 the cost and 2 a line break. The whole formatted
            // string is converted at once.
            var message = Fa.faConvert(string.Format("آیا می خواهید مجموعه جدول {0} را {2} با هزینه {1} سکه باز کنید؟", packName, costInt, Environment.NewLine));
            popupMenu.SetData(message, true, true);

            // Confirm handler. ChangeCategoryState takes the coins before the pack is marked
            // unlocked, and only then are the HUD refreshed and the blur component turned off.
            popupMenu.SetYesData(null, () =>
            {
                ChangeCategoryState(packId, packName, button, true);
                GameManager.UnlockCategory(packName);                
                SoundManager.Ins.PlayPopupClick();
                gameManager.RefreshHUD();
                gameManager.blur.enabled = false;
            });

            // Cancel fades the popup out and clears the blur only in the fade's completion
            // callback.
            popupMenu.SetNoData(null, () =>
            {
                popupMenu.Hide(GameManager.fadeSpeed, () => { gameManager.blurBackground = false; });
                SoundManager.Ins.PlayPopupClick();
            });
        }
        else
        {
            // Index 3, the closing sentence, comes before index 2, the pack name, in the output.
            var message =
                    string.Format(
                        "{0}{1}{3} {2}",
                        Fa.faConvert("شما سکه کافی برای آزاد سازی مجموعه جدول"),
                        Environment.NewLine,
                        Fa.faConvert(packName),
                        Fa.faConvert("را ندارید آیا مایل به خرید سکه هستید؟")
                     );

            gameManager.ShowBuyPopup(message, GetComponent<CanvasGroup>());
        }
    }

    /// <summary>
    /// Every value in newPackId indexes catButtonList, so it must be a pack index from Initialize.
    /// Passing false to SetParent keeps the badge's local layout, and the position is then
    /// overwritten with badgeLocalPos.
    /// </summary>
    public void SetNewBadge(GameObject badgePrefab, int[] newPackId)
    {
        var len = newPackId.Length;
        for (int i = 0; i < len; i++)
        {
            var packId = newPackId[i];

            var newBadge = Instantiate(badgePrefab).GetComponent<RectTransform>();
            newBadge.SetParent(catButtonList[packId].transform, false);
            newBadge.localPosition = badgeLocalPos;
        }
    }

    /// <summary>
    /// Shows the not-enough-coins message with its second flag off and only a cancel action wired.
    /// </summary>
    public void OpenQuestionMenu()
    {
        var gameManager = GameManager.Ins;

        var popupMenu = gameManager.GetPopupMenu();
        var message = string.Format("{0}{1}{2}", Fa.faConvert("شما سکه کافی برای باز کردن"), Environment.NewLine, Fa.faConvert("این مجموعه جدول را ندارید"));

        popupMenu.SetData(message, false, true);

        // Unlike the other overload's cancel, this hides the popup at once with no fade.
        popupMenu.SetNoData(null, () =>
        {
            GameManager.Ins.blurBackground = false;
            popupMenu.Activation = false;
        });
    }

    /// <summary>
    /// With useCoin false the pack opens with no charge. With true, the cost is looked up again by
    /// packId and removed from the balance.
    /// </summary>
    public void ChangeCategoryState(int packId, string packName, CategoryButton button, bool useCoin)
    {
        if (useCoin)
        {
            var coinBuffer = GameManager.GetPackCost(packId);
            MainData.RemoveCoin(coinBuffer);
        }
        
        var gameManager = GameManager.Ins;
        gameManager.RefreshHUD();

        // The animated button now opens the pack's table list on click, and DisableIgonrePanel is
        // passed as the second callback.
        button.SetDataByAnimation(Fa.faConvert(packName), unlockSprite, () => { gameManager.ShowTableList(packId, packName); }, gameManager.DisableIgonrePanel);
        SoundManager.Ins.PlayUnlockPack();
    }

    /// <summary>
    /// Updates one button's progress label at once and returns an action only when the category has
    /// just been fully solved. Otherwise it returns null, and the caller has nothing to run.
    /// </summary>
    public Action RefreshButton(int solvedCount, int tableCount, int catId, Action onAnimateDone)
    {
        Action onComplete = null;

        var progressText = string.Format("{0} {1}/{2} {3}",
                Fa.faConvert("حل شده"),
                solvedCount, Fa.faConvert("جدول"), tableCount);

        var button = catButtonList[catId];
        button.SetDescriptionText = progressText;

        // For example, 5 solved of 5 returns the animation action; 4 of 5 returns null.
        if (solvedCount == tableCount)
        {
            // Combining onto a null delegate is allowed. The caller's callback runs first, then
            // the button moves to the solved tab.
            onAnimateDone += () =>
            {
                tabMagnager.AddSlovedPack(button.transform);

            };

            onComplete = () =>
            {
                button.ChangeStateSpriteByAnimation(compelteSprite, onAnimateDone);
            };

        }

        return onComplete;
    }

    void InitializeSound(bool activation)
    {
        // Initializes the SoundManager found under MainData before its static instance is used
        // below.
        var soundManager = MainData.Ins.GetComponentInChildren<SoundManager>();
        soundManager.Initilize();
        
        soundButton.onClick.AddListener(ChangeSoundState);
        soundButton.gameObject.SetActive(activation);
        
        soundState = MainData.GetSoundState;
        var intState = soundState ? 1 : 0;
        SoundManager.Ins.MusicActivation = intState;
        soundButton.image.sprite = soundImage[intState];
    }
    void ChangeSoundState()
    {
        const bool xorValue = true;

        // XOR with true flips the flag: true becomes false and false becomes true. The new value
        // is saved through MainData and drives both the sprite and the music.
        soundState = soundState ^ xorValue;
        var intState = soundState ? 1 : 0;
        MainData.GetSoundState = soundState;
        soundButton.image.sprite = soundImage[intState];
        SoundManager.Ins.MusicActivation = intState;
    }

    /// <summary>
    /// Waits one frame, then sets the container's vertical offsets from the pack count,
    /// deactivating the object for the change.
    /// </summary>
    IEnumerator Align(int packageCount)
    {
        yield return null;
        gameObject.SetActive(false);
        packageCount--;
        // With 3 packs the value is 1050 - 2 * 200 = 650, so offsetMax.y becomes 650 and
        // offsetMin.y 0. With 10 packs it is -750, which goes to offsetMin.y while offsetMax.y
        // becomes 0.
        var value = 1050 - packageCount * 200;
        var rect = packageContainer.GetComponent<RectTransform>();

        var offsetBuffer = rect.offsetMin;

        offsetBuffer.y = Mathf.Min(0, value);
        rect.offsetMin = offsetBuffer;

        offsetBuffer = rect.offsetMax;
        offsetBuffer.y = Mathf.Max(0, value);
        rect.offsetMax = offsetBuffer;

        gameObject.SetActive(true);
    }
    public void ResetTabCategory()
    {
        Debug.Log("reset");
        tabMagnager.Reset();
    }
    public void ResetTabVerticalHeight()
    {
        tabMagnager.ResetVerticalHeight();
    }

}
