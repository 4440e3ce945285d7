// Builds the game's one scene in code, as a scene load would: every object and reference the
// scripts read, blank placeholders for art and sound. Draw order is the order of the children:
// the menus and screens, then the blocking panel, then the popups and the tutorial slides.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Placeholder for the camera's blur effect (art): GameManager only switches it on and off.
/// </summary>
public class Blur : MonoBehaviour
{
}

/// <summary>
/// Builds the scene as static state that the host reads back: Build fills Blockers and Canvas, and
/// Host.Start calls it between EngineHost.BeginLoad and EndLoad. After that come a frame and the
/// focus, so every reference is set before Awake and Start run.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Sets how many coin packs BuildPurchase makes, each with its own PurchaseItem and
    /// OffSalePanel. With 6, the packs are Pack1 to Pack6 and the sale panels Sale1 to Sale6.
    /// </summary>
    public const int CoinPackCount = 6;

    /// <summary>
    /// The full-screen panels that stop a tap on whatever is drawn below them.
    /// </summary>
    public static readonly List<GameObject> Blockers = new List<GameObject>();

    /// <summary>
    /// Host reads this object's GraphicRaycaster to decide whether any tap can land.
    /// </summary>
    public static GameObject Canvas { get; private set; }

    public static void Build()
    {
        // The list is static and outlives a reload, so without this a second Build would keep the
        // panels of the previous scene as blockers.
        Blockers.Clear();
        // Built first because MainData gets the prefab set before anything under the canvas
        // exists.
        var prefabs = BuildPrefabs();

        var camera = new GameObject("Camera");
        var blur = camera.AddComponent<Blur>();
        // Starts switched off; GameManager only turns the effect on and off.
        blur.enabled = false;

        var mainData = new GameObject("MainData").AddComponent<MainData>();
        mainData.prefabs = prefabs;
        // Sound objects sit under MainData, outside the canvas, so the Back wiring and the canvas
        // draw order never see them.
        BuildSound(mainData.transform);

        Canvas = new GameObject("Canvas");
        // Touch starts disabled. Until game code enables the raycaster, every Click returns "touch
        // is not enabled yet" and Screen lists no buttons.
        Canvas.AddComponent<GraphicRaycaster>().enabled = false;
        var game = Canvas.AddComponent<GameManager>();
        var root = Canvas.transform;
        game.blur = blur;

        // Order of these calls is the draw order: each Build adds a child to the canvas, and a
        // later child is drawn over an earlier one. The screens come first, then IgnorePanel, then
        // the popups and slides, so those cover the screens when shown.
        game.mainMenu = BuildMainMenu(root);
        game.chooseMenu = BuildChooseTable(root);
        game._gamePlay = BuildGameplay(root);
        game.purchase = BuildPurchase(root);
        // Set reaches non-public fields by their exact declared name, so these strings must keep
        // the spelling used in the target classes.
        Set(game, "leaderBorad", BuildLeaderBoard(root));
        Set(game, "header", BuildHeader(root));
        Set(game, "ignorePanel", Blocker(Panel(root, "IgnorePanel")));
        Set(game, "userManager", BuildUserPanel(root));
        Set(game, "notifyPanel", BuildNotification(root));
        Set(game, "boardManager", BuildNewsBoard(root));
        game.popupMenu = BuildPopup(root);
        Set(game, "slideManager", BuildSlides(root));

        // The search includes inactive children (true), so Back buttons under hidden screens get
        // wired too. A button only gets OnBack if it sits under the canvas and is named exactly
        // "Back".
        foreach (var back in Canvas.GetComponentsInChildren<Button>(true))
        {
            if (back.name == "Back")
            {
                back.onClick.AddListener(game.OnBack);
            }
        }
    }

    #region Screens

    static MainMenu BuildMainMenu(Transform root)
    {
        var panel = Panel(root, "MainMenu");
        panel.AddComponent<CanvasGroup>();
        var menu = panel.AddComponent<MainMenu>();
        menu.lockSprite = Art("lock");
        menu.unlockSprite = Art("open");
        menu.compelteSprite = Art("complete");
        // Index 0 is the off art and index 1 the on art.
        menu.soundImage = new[] { Art("sound-off"), Art("sound-on") };
        Set(menu, "badgeLocalPos", new Vector3(-150, 60, 0));

        var vote = panel.AddComponent<VoteWindow>();
        Set(vote, "votePageUrl", "http://www.game-server.example/vote");
        Set(menu, "vote", vote);

        var tabs = Panel(panel.transform, "Tabs");
        var manager = tabs.AddComponent<CatTabManager>();
        Set(manager, "closeTabColor", Color.gray);
        Set(manager, "tabButton", MakeButton(tabs.transform, "TabButton", null));
        Set(manager, "tabShowerTransform", Panel(tabs.transform, "TabShower").transform);
        // Two tabs, Unsolved at index 0 and Solved at 1. Each gets a scroll panel whose Content
        // child the tab manager fills, and a text label placed directly under Tabs, not in the
        // scroll.
        var tab = new CatTabManager.Tab[2];
        string[] tabNames = { "Unsolved", "Solved" };
        for (int i = 0; i < 2; i++)
        {
            var scroll = Panel(tabs.transform, tabNames[i]);
            scroll.AddComponent<ScrollRect>();
            tab[i].tabTransform = Panel(scroll.transform, "Content").GetComponent<RectTransform>();
            tab[i].tabText = Label(tabs.transform, tabNames[i] + "Text", string.Empty);
        }
        Set(manager, "tab", tab);
        Set(menu, "tabMagnager", manager);
        menu.packageContainer = tabs.transform;
        // This returns the first ScrollRect found under Tabs. That is the Unsolved scroll, the
        // first one created there.
        menu.scroll = tabs.GetComponentInChildren<ScrollRect>();
        menu.scrollBar = Panel(panel.transform, "ScrollBar").AddComponent<Scrollbar>();

        // Sound gets a null label, so it has an image but no Text child; the other two show their
        // labels.
        menu.leaderBoard = MakeButton(panel.transform, "LeaderBoard", "Leaderboard");
        menu.soundButton = MakeButton(panel.transform, "Sound", null);
        menu.giftButton = MakeButton(panel.transform, "Gift", "Gift");
        return menu;
    }

    static ChooseTable BuildChooseTable(Transform root)
    {
        var panel = Panel(root, "ChooseTable");
        panel.AddComponent<CanvasGroup>();
        var choose = panel.AddComponent<ChooseTable>();
        choose.billboardName = Label(panel.transform, "Title", string.Empty);
        choose.grid = Panel(panel.transform, "Grid").AddComponent<GridLayoutGroup>();
        // An empty label still creates a Text child, unlike null, but Screen skips it while its
        // text stays empty.
        Set(choose, "AdButton", MakeButton(panel.transform, "Video", string.Empty));
        Set(choose, "compeleteSprite", Art("table-complete"));
        Set(choose, "EditSprite", Art("table-half"));
        // Not stored in any field: it gets its OnBack listener only through the name match in
        // Build.
        MakeButton(panel.transform, "Back", "Back");
        return choose;
    }

    static Gameplay BuildGameplay(Transform root)
    {
        var panel = Panel(root, "Gameplay");
        var gameplay = panel.AddComponent<Gameplay>();
        // Host.Unreachable treats a button as not interactable while any CanvasGroup above it is
        // not interactable. This group can therefore shut off every tap in Gameplay at once.
        gameplay.group = panel.AddComponent<CanvasGroup>();
        var panelTransform = panel.transform;
        Set(gameplay, "tableNumberText", Label(panelTransform, "Number", string.Empty));
        Set(gameplay, "solveColor", Color.green);

        var questions = Panel(panelTransform, "Questions");
        questions.AddComponent<VerticalLayoutGroup>();
        Set(gameplay, "questionSection", questions.AddComponent<QuestionSection>());

        var answer = Panel(panelTransform, "Answer");
        var input = answer.AddComponent<InputAnswer>();
        Set(input, "warningColor", Color.red);
        Set(input, "background", answer.AddComponent<Image>());
        Set(input, "placeHolder", Label(answer.transform, "Hint", string.Empty));
        var typed = Label(answer.transform, "Text", string.Empty);
        // Only the typed-answer label gets an explicit size (900 by 100); every other label keeps
        // its default.
        typed.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 100);
        Set(input, "inputText", typed);
        Set(gameplay, "inputAnswer", input);

        var keys = Panel(panelTransform, "Keyboard");
        keys.AddComponent<GridLayoutGroup>();
        Set(gameplay, "keyboard", keys.AddComponent<Keyboard>());

        Set(gameplay, "hintButton", MakeButton(panelTransform, "HintButton", "Hint"));
        Set(gameplay, "clearButton", MakeButton(panelTransform, "Clear", "Clear"));
        Set(gameplay, "replayButton", MakeButton(panelTransform, "Replay", "Replay"));
        MakeButton(panelTransform, "Back", "Back");

        var rewardPanel = Panel(panelTransform, "Reward");
        rewardPanel.AddComponent<CanvasGroup>();
        var reward = rewardPanel.AddComponent<RewardSection>();
        reward.coinRain = Panel(rewardPanel.transform, "CoinRain").AddComponent<ParticleSystem>();
        reward.test = MakeButton(rewardPanel.transform, "Test", "Test");
        // Hidden, so Host.Shown is false for it: Screen never lists it and Click reports "not
        // shown".
        reward.test.gameObject.SetActive(false);
        var coin = Panel(rewardPanel.transform, "Coin");
        Set(reward, "coin", coin);
        Set(reward, "coinText", Label(coin.transform, "Count", string.Empty));
        var star = Panel(rewardPanel.transform, "Star");
        // The Animation gets a clip registered as "StarMovement", 1.5 seconds long, so anything
        // that looks the clip up by that name finds it.
        var starMove = new AnimationClip();
        starMove.length = 1.5f;
        star.AddComponent<Animation>().AddClip(starMove, "StarMovement");
        Set(reward, "star", star);
        var smile = Panel(rewardPanel.transform, "Smile");
        smile.AddComponent<Image>().sprite = Art("smile");
        Set(reward, "smile", smile);
        gameplay.reward = reward;

        // The hint panel is a child of the canvas, not of Gameplay. In draw order it comes right
        // after Gameplay and before Purchase.
        gameplay.hintManager = BuildHints(root);
        return gameplay;
    }

    static HintManager BuildHints(Transform root)
    {
        var panel = Panel(root, "Hint");
        panel.AddComponent<CanvasGroup>();
        var hints = panel.AddComponent<HintManager>();
        // Three costs, one per option button made below, matched by position: 20, then 40, then
        // 80.
        hints.hintCost = new[] { 20, 40, 80 };

        var scroll = Panel(panel.transform, "Scroll");
        scroll.AddComponent<ScrollRect>();
        var drop = Panel(scroll.transform, "Questions").AddComponent<DropControl>();
        drop.animSpeed = 60;
        // Seven rows, the same as the seven clue-and-answer rows of each authored table.
        drop.buttonCount = 7;
        // Rows are placed under the Questions panel itself.
        drop.buttonContainer = drop.transform;
        // Each row has a Clue button whose Text child becomes the row's context, plus an Arrow
        // transform for its open or closed state.
        drop.buttonPrefab = Prefab("HintRow", row =>
        {
            row.AddComponent<GridLayoutGroup>();
            var dropButton = row.AddComponent<DropButton>();
            var button = MakeButton(row.transform, "Clue", string.Empty);
            Set(dropButton, "button", button);
            Set(dropButton, "context", button.GetComponentInChildren<Text>());
            Set(dropButton, "stateImage", Panel(row.transform, "Arrow").transform);
        });

        var options = Panel(panel.transform, "Options");
        hints.hintOptionMenu = options.AddComponent<VerticalLayoutGroup>();
        // Three option labels, in the same order as hintCost; the buttons are named Hint1 to
        // Hint3.
        string[] names = { "حرف اول", "دو حرف اول", "کل کلمه" };
        for (int i = 0; i < names.Length; i++)
        {
            var option = MakeButton(options.transform, "Hint" + (i + 1), names[i]);
            var hintButton = option.gameObject.AddComponent<HintOptionButton>();
            // The hint option holds the Price label's GameObject rather than its Text.
            hintButton.moneyText = Label(option.transform, "Price", string.Empty).gameObject;
            hintButton.coinImage = Panel(option.transform, "CoinImage");
        }
        MakeButton(panel.transform, "Back", "Back");
        return hints;
    }

    static PurchaseManager BuildPurchase(Transform root)
    {
        // A blocker, so while shown it covers every screen built before it.
        var panel = Blocker(Panel(root, "Purchase"));
        panel.AddComponent<CanvasGroup>();
        var purchase = panel.AddComponent<PurchaseManager>();
        purchase.log = Label(panel.transform, "Log", string.Empty);
        // The log label starts hidden and so stays off the printed screen.
        purchase.log.gameObject.SetActive(false);
        var offSale = new OffSalePanel[CoinPackCount];
        for (int i = 0; i < CoinPackCount; i++)
        {
            var item = Panel(panel.transform, "Pack" + (i + 1)).AddComponent<PurchaseItem>();
            // Prices rise by 1000 per pack: i = 0 gives 1000, i = 5 gives 6000. All packs share
            // the same "30%".
            item.OffSellPrice = 1000 * (i + 1);
            item.precent = "30%";
            var amount = Label(item.transform, "Amount", string.Empty);
            // Unit is a child of Amount, so its path is Pack1/Amount/Unit and so on.
            Label(amount.transform, "Unit", string.Empty);
            Set(item, "amountText", amount);
            Set(item, "costText", Label(item.transform, "Cost", string.Empty));
            Set(item, "commit", MakeButton(item.transform, "Buy", "Buy"));

            // Sale panels are added inside the same loop, so the children alternate: Pack1, Sale1,
            // Pack2, Sale2 and so on.
            offSale[i] = Panel(panel.transform, "Sale" + (i + 1)).AddComponent<OffSalePanel>();
            Set(offSale[i], "precentText", Label(offSale[i].transform, "Percent", string.Empty));
            Set(offSale[i], "priceText", Label(offSale[i].transform, "Price", string.Empty));
        }
        Set(purchase, "offSaleEffect", offSale);
        MakeButton(panel.transform, "Back", "Back");
        return purchase;
    }

    static LeaderBoard BuildLeaderBoard(Transform root)
    {
        var panel = Panel(root, "LeaderBoard");
        panel.AddComponent<CanvasGroup>();
        var leaderBoard = panel.AddComponent<LeaderBoard>();
        // Three boards in this order, each a tab button plus a content panel holding a "Player
        // List" child.
        string[] names = { "AllTime", "Month", "Week" };
        var boards = new Board[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            var tab = MakeButton(panel.transform, names[i] + "Tab", names[i]);
            var content = Panel(panel.transform, names[i]);
            Panel(content.transform, "Player List");
            // tabText is the Text child that MakeButton created for the tab, because the label is
            // not null.
            boards[i] = new Board { tabContent = content, tabButton = tab, tabText = tab.GetComponentInChildren<Text>() };
        }
        Set(leaderBoard, "board", boards);
        Set(leaderBoard, "tabOnSprit", Art("tab-on"));
        Set(leaderBoard, "tabOffSprit", Art("tab-off"));
        Set(leaderBoard, "playerAvatar", Art("player"));
        Set(leaderBoard, "defualtAvatar", Art("avatar"));
        Set(leaderBoard, "textOnColor", Color.white);
        Set(leaderBoard, "textOffColor", Color.gray);
        Set(leaderBoard, "playerTextColor", Color.red);
        Set(leaderBoard, "defualtTextColor", Color.black);
        MakeButton(panel.transform, "Back", "Back");
        return leaderBoard;
    }

    static HeaderManager BuildHeader(Transform root)
    {
        // Not a blocker: the header never stops taps on panels drawn before it.
        var panel = Panel(root, "Header");
        var header = panel.AddComponent<HeaderManager>();
        header.coinText = Label(panel.transform, "Coins", string.Empty);
        header.starText = Label(panel.transform, "Stars", string.Empty);
        header.addCoin = MakeButton(panel.transform, "AddCoin", "+");
        header.addCoin.gameObject.AddComponent<Animator>();
        // The coin bar is tappable but has no text because its label is null.
        header.purchaseAssistor = MakeButton(panel.transform, "CoinBar", null);
        return header;
    }

    #endregion

    #region Popups

    static PopUp BuildPopup(Transform root)
    {
        // Popup is created after NewsBoard and before Slides. When shown, it covers everything
        // except the slides.
        var panel = Blocker(Panel(root, "Popup"));
        panel.AddComponent<CanvasGroup>();
        var popup = panel.AddComponent<PopUp>();
        // The Yes and No labels start empty, so Screen lists the buttons but not their text until
        // it is set.
        Set(popup, "context", Label(panel.transform, "Message", string.Empty));
        Set(popup, "yes", MakeButton(panel.transform, "Yes", string.Empty));
        Set(popup, "no", MakeButton(panel.transform, "No", string.Empty));
        return popup;
    }

    static UserManager BuildUserPanel(Transform root)
    {
        var panel = Blocker(Panel(root, "UserPanel"));
        panel.AddComponent<CanvasGroup>();
        var user = panel.AddComponent<UserManager>();
        user.notifierText = Label(panel.transform, "Message", string.Empty);
        user.loger = Label(panel.transform, "Log", string.Empty);
        var name = Panel(panel.transform, "Name");
        // InputField sits on the same Name object, so Host.Type reaches it at the path
        // Canvas/UserPanel/Name.
        user.field = name.AddComponent<InputPersionField>();
        Set(user.field, "input", name.AddComponent<InputField>());
        user.commitButton = MakeButton(panel.transform, "Commit", string.Empty);
        user.cancleButton = MakeButton(panel.transform, "Cancel", string.Empty);
        user.loadImage = Panel(panel.transform, "Loading").transform;
        return user;
    }

    static NotificationPanel BuildNotification(Transform root)
    {
        var panel = Blocker(Panel(root, "Notification"));
        panel.AddComponent<CanvasGroup>();
        var notify = panel.AddComponent<NotificationPanel>();
        Set(notify, "message", Label(panel.transform, "Message", string.Empty));
        var billboard = Panel(panel.transform, "Billboard");
        Set(notify, "billboard", billboard.AddComponent<Image>());
        // The billboard carries a Button with no label and no field. Screen still lists it as
        // tappable when it is shown and uncovered.
        billboard.AddComponent<Button>();
        Set(notify, "close", MakeButton(panel.transform, "Close", "Close"));
        Set(notify, "loadImage", Panel(panel.transform, "Loading").transform);
        // Three sale sprites, in order.
        Set(notify, "offSellSprite", new[] { Art("sale-Coin_4"), Art("sale-Coin_5"), Art("sale-Coin_6") });
        return notify;
    }

    static NewsBoardManager BuildNewsBoard(Transform root)
    {
        var panel = Blocker(Panel(root, "NewsBoard"));
        panel.AddComponent<CanvasGroup>();
        var board = panel.AddComponent<NewsBoardManager>();
        Set(board, "closeButton", MakeButton(panel.transform, "Close", "Close"));
        Set(board, "buttonEnable", Art("button-on"));
        Set(board, "buttonDisable", Art("button-off"));
        var scroll = Panel(panel.transform, "Scroll");
        // The layout sits on List, and the ScrollRect it drives sits on its parent Scroll.
        var list = Panel(scroll.transform, "List").AddComponent<MyVerticalLayout>();
        Set(list, "scroll", scroll.AddComponent<ScrollRect>());
        // FieldInfo.SetValue throws on a type mismatch, so the spacing is given as a float
        // literal.
        Set(list, "spacing", 20f);
        Set(board, "verticalLayout", list);
        return board;
    }

    static SlideManager BuildSlides(Transform root)
    {
        // Slides is the last child of the canvas, so it draws over everything. Only its SlideMenu
        // child is a blocker, not the Slides panel.
        var slides = Panel(root, "Slides").AddComponent<SlideManager>();
        var menuObject = Blocker(Panel(slides.transform, "SlideMenu"));
        var menu = menuObject.AddComponent<SlideMenu>();
        // Blocker must run before this, because the Image fetched here is the one Blocker added.
        Set(menu, "background", menuObject.GetComponent<Image>());
        Set(menu, "nextButton", MakeButton(menuObject.transform, "Next", "Next"));
        Set(menu, "nextAssistor", MakeButton(menuObject.transform, "NextPage", null));
        Set(menu, "backButton", MakeButton(menuObject.transform, "Previous", "Previous"));
        Set(menu, "finalButton", MakeButton(menuObject.transform, "Done", "Done"));
        Set(slides, "slideMenu", menu);
        // Three, two and one tutorial images; the third tutorial is a single sprite, not an array.
        Set(slides, "firstToturial", new[] { Art("tutorial1-1"), Art("tutorial1-2"), Art("tutorial1-3") });
        Set(slides, "secondToturial", new[] { Art("tutorial2-1"), Art("tutorial2-2") });
        Set(slides, "thirdToturial", Art("tutorial3"));
        return slides;
    }

    #endregion

    #region Sound and prefabs

    static void BuildSound(Transform parent)
    {
        var sound = Panel(parent, "Sound").AddComponent<SoundManager>();
        // Each name serves as the child object name, the clip name and the SoundManager field
        // name, so all three must agree.
        foreach (var source in new[] { "mainMusicSource", "gamePlaySource", "rewardBackgroundSource",
            "rewardBackgroundSource2", "rewardBackgroundSource3" })
        {
            var audio = Panel(sound.transform, source).AddComponent<AudioSource>();
            audio.clip = Clip(source);
            Set(sound, source, audio);
        }
        Set(sound, "gameMusic", new[] { Clip("game1"), Clip("game2"), Clip("game3") });
        Set(sound, "removeClip", new[] { Clip("remove") });
        Set(sound, "keyboardSound", new[] { Clip("key1"), Clip("key2") });
        // Each name is both the clip's name and the field it fills.
        foreach (var clip in new[] { "clickClip", "openHintClip", "openPopupClip", "openRecieveHintClip",
            "compeletWordClip", "compeletePackClip", "openPurchaseMenuClip", "sendCoinClip",
            "coinRewardDoneClip", "unlockPackClip", "popupClick" })
        {
            Set(sound, clip, Clip(clip));
        }
    }

    static Prefabs BuildPrefabs()
    {
        var prefabs = new Prefabs();
        prefabs.categoryButtonPrefab = Prefab("CategoryButton", go =>
        {
            var button = go.AddComponent<CategoryButton>();
            // The category button gets a Button with no Image, unlike MakeButton.
            button.button = go.AddComponent<Button>();
            button.context = Label(go.transform, "Name", string.Empty);
            button.description = Label(go.transform, "Progress", string.Empty);
            button.coinText = Label(go.transform, "Coin", string.Empty);
            button.coinImage = Panel(go.transform, "CoinIcon").AddComponent<Image>();
            button.starText = Label(go.transform, "Star", string.Empty);
            button.starImage = Panel(go.transform, "StarIcon").AddComponent<Image>();
            button.stateImage = Panel(go.transform, "State").AddComponent<Image>();
        });
        prefabs.tableButtonPrefab = Prefab("TableButton", go =>
        {
            go.AddComponent<Button>();
            var table = go.AddComponent<TableButton>();
            table.context = Label(go.transform, "Number", string.Empty);
            table.editState = Panel(go.transform, "Half");
            table.editState.AddComponent<Image>().sprite = Art("half");
            table.compeleteState = Panel(go.transform, "Complete");
            table.compeleteState.AddComponent<Image>().sprite = Art("complete");
        });
        prefabs.QuestionPrefab = Prefab("Question", go =>
        {
            var question = go.AddComponent<QuestionUI>();
            Set(question, "clue", Label(go.transform, "Clue", string.Empty));
            Set(question, "answer", Label(go.transform, "Answer", string.Empty));
            var number = Panel(go.transform, "Number");
            Label(number.transform, "Digit", string.Empty);
            Set(question, "number", number.AddComponent<Image>());
            Set(question, "backNumber", Panel(go.transform, "NumberBack").AddComponent<Image>());
        });
        prefabs.gameButtonPrefab = Prefab("Key", go =>
        {
            go.AddComponent<Button>();
            Label(go.transform, "Text", string.Empty);
        });
        // Top rows use font size 40 and ordinary rows 30; otherwise they are built the same.
        prefabs.topBoardPrefab = Prefab("TopRow", go => PlayerRow(go, 40));
        prefabs.defualtBoardPrefab = Prefab("Row", go => PlayerRow(go, 30));
        prefabs.newPanelPrefab = Prefab("News", go =>
        {
            var news = go.AddComponent<NewPanel>();
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 300);
            Set(news, "title", Label(go.transform, "Title", string.Empty));
            Set(news, "content", Label(go.transform, "Content", string.Empty));
            var button = MakeButton(go.transform, "Button", string.Empty);
            Set(news, "clickHandler", button);
            Set(news, "firstbutton", button.GetComponent<Image>());
            Set(news, "imageBillboard", Panel(go.transform, "Billboard").AddComponent<Image>());
            Set(news, "loadImage", Panel(go.transform, "Loading").transform);
        });
        // The badge's only content is a Text child reading "NEW".
        prefabs.badgeObj = Prefab("Badge", go => Label(go.transform, "Text", "NEW"));
        return prefabs;
    }

    static void PlayerRow(GameObject go, int fontSize)
    {
        var row = go.AddComponent<PlayerBoard>();
        Set(row, "avatar", Panel(go.transform, "Avatar").AddComponent<Image>());
        var name = Label(go.transform, "Name", string.Empty);
        name.fontSize = fontSize;
        Set(row, "playerName", name);
        Set(row, "starText", Label(go.transform, "Score", string.Empty));
    }

    #endregion

    #region Helpers

    static GameObject Prefab(string name, Action<GameObject> build)
    {
        var go = new GameObject(name);
        // The build delegate runs first, so every child and component exists before
        // EngineHost.MakePrefab sees the object.
        build(go);
        EngineHost.MakePrefab(go);
        return go;
    }

    static GameObject Panel(Transform parent, string name)
    {
        var go = new GameObject(name);
        // Passing false keeps the new object's local transform values as they are; Host.Shown
        // checks local scale up the parent chain.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Blocker(GameObject panel)
    {
        // Adds the Image that a blocker panel carries; SlideMenu later reads it as its background.
        // The same panel is returned so calls can be nested.
        panel.AddComponent<Image>();
        Blockers.Add(panel);
        return panel;
    }

    static Text Label(Transform parent, string name, string text)
    {
        var label = Panel(parent, name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button with its own image and, unless label is null, a text child.
    /// </summary>
    static Button MakeButton(Transform parent, string name, string label)
    {
        var go = Panel(parent, name);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        // Null means no Text child at all; an empty string still makes one.
        if (label != null)
        {
            Label(go.transform, "Text", label);
        }
        return button;
    }

    static Sprite Art(string name)
    {
        // A 1-by-1 texture sprite. Only the name matters, and Host.Screen prints it as "image
        // PATH: name".
        var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(.5f, .5f));
        sprite.name = name;
        return sprite;
    }

    static AudioClip Clip(string name)
    {
        // A one-sample, one-channel clip at 44100 Hz, not streamed. Only its name tells it apart.
        return AudioClip.Create(name, 1, 1, 44100, false);
    }

    /// <summary>
    /// Fills a serialized field, as the Inspector does.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        var type = target.GetType();
        FieldInfo info = null;
        // GetField with NonPublic does not return a base class's private fields, so the loop
        // climbs BaseType until a type declares the name.
        while (info == null && type != null)
        {
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            type = type.BaseType;
        }
        // If no type declares the name, info stays null and this call throws, stopping Build; a
        // value of the wrong type also throws here.
        info.SetValue(target, value);
    }

    #endregion
}
