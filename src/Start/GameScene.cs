/*
 * Builds the whole game scene from code in one Build call. It creates each manager and sets its
 * starting values, makes placeholder sprites and audio clips, and lays out the canvas with its
 * panels, overlays and dialogs. It also keeps hidden templates for the objects the managers clone
 * at run time. Buttons get persistent calls, so their wiring is stored when the scene is saved.
 * Order matters: targets exist before the buttons that call them, and canvas children are made
 * back to front because later siblings draw on top. The last step hides every panel but the lobby,
 * and each child of the dialog layer.
 */
using System.Collections.Generic;
using DragonBones;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The game scene, built in code: the managers with their Inspector values, the canvas with its
/// panels, dialogs and prefab templates, blank placeholder art and the buttons' persistent calls.
/// </summary>
public static class GameScene
{
    public const string Name = "Game";

    /// <summary>
    /// The order must match BubbleColor, because the colour dialog casts each index i to
    /// BubbleColor: BLUE is 0 and TURQUOISE is 3.
    /// </summary>
    static readonly string[] ColorNames = { "BLUE", "GRAY", "PINK", "TURQUOISE" };
    /// <summary>
    /// Each name becomes a one-second placeholder clip in one AudioClipsDB, which
    /// LocalizationManager also searches.
    /// </summary>
    static readonly string[] Clips = { "UI click", "Level done", "Use Hint", "Gems", "pop_1", "pop_2", "pop_3", "background-music" };
    /// <summary>
    /// Each id ends in "_" and its hint count, which Build parses, so "hints_25" gives 25. The same
    /// array goes to PurchaseManager, so store product ids match BankItem.ProductId for
    /// RefreshBankData.
    /// </summary>
    static readonly string[] Consumables = { "hints_10", "hints_25", "hints_60", "hints_150", "hints_999" };
    /// <summary>
    /// Only its first entry becomes a bank item, with a fixed count of 1000 hints.
    /// </summary>
    static readonly string[] NonConsumables = { "hints_1000" };

    /// <summary>
    /// Makes one blank sprite per colour name, in BubbleColor order, so index (int)color picks that
    /// colour's sprite.
    /// </summary>
    static List<Sprite> ColorSprites()
    {
        var list = new List<Sprite>();
        foreach (var color in ColorNames)
            list.Add(Blank(color));
        return list;
    }

    /// <summary>
    /// Every manager is a child of the shared Managers root, made with size arguments 0, 0.
    /// </summary>
    static GameObject Manager(GameObject managers, string name)
    {
        return Node(name, managers, 0, 0);
    }

    /// <summary>
    /// A new offer has no badge (None) and no CurrentPrice; RefreshBankData later fills the price
    /// from the store, matching on ProductId.
    /// </summary>
    static BankItem Item(string productId, int hints)
    {
        return new BankItem { ProductId = productId, HintCount = hints, itemType = BankItemEnum.None };
    }

    /// <summary>
    /// UnityEventTools comes from UnityEditor.Events, so Build can run only in the editor, building
    /// into the active scene.
    /// </summary>
    public static void Build()
    {
        // ---- managers ----
        var managers = new GameObject("Managers");

        var data = Manager(managers, "DataManager").AddComponent<DataManager>();
        // The starting save: 50 gems, 3 hints, English and blue bubbles, plus the reward and price
        // values below.
        data.GameDB = new GameDB
        {
            Gems = 50,
            Hints = 3,
            VideoReward = 10,
            LevelComleteReward = 5,
            HintCoast = 10,
            RateApp = 50,
            Language = LanguageEnum.English,
            color = BubbleColor.BLUE,
        };
        // Item is called twice, so each consumable gets two separate BankItem objects: one in
        // BankItems and one in ActiveBankItems. For example, "hints_60" splits into "hints" and
        // "60", giving 60 hints. An id without "_", or with a non-number after it, throws here.
        foreach (var id in Consumables)
        {
            int hints = int.Parse(id.Split('_')[1]);
            data.GameDB.BankItems.Add(Item(id, hints));
            data.GameDB.ActiveBankItems.Add(Item(id, hints));
        }
        // The non-consumable is added only to BankItems, not to ActiveBankItems.
        data.GameDB.BankItems.Add(Item(NonConsumables[0], 1000));

        var localization = Manager(managers, "LocalizationManager").AddComponent<LocalizationManager>();
        var ui = Manager(managers, "UiManager").AddComponent<UiManager>();
        var sessionManager = Manager(managers, "SessionManager").AddComponent<SessionManager>();
        // SessionsData is created in memory here, not loaded from an asset file.
        sessionManager.SessionsDB = ScriptableObject.CreateInstance<SessionsData>();
        sessionManager.SessionsDB.name = "SessionsDB";
        var levelManager = Manager(managers, "LevelManager").AddComponent<LevelManager>();
        var categoryManager = Manager(managers, "CategoryManager").AddComponent<CategoryManager>();
        var hintManager = Manager(managers, "HintManager").AddComponent<HintManager>();
        var hintConverter = Manager(managers, "HintConverter").AddComponent<HintConverter>();
        var bank = Manager(managers, "BankManager").AddComponent<BankManager>();

        var audioGo = Manager(managers, "AudioManager");
        var audio = audioGo.AddComponent<AudioManager>();
        // One AudioClipsDB serves both AudioSingleton and LocalizationManager.
        var clips = ScriptableObject.CreateInstance<AudioClipsDB>();
        foreach (var clip in Clips)
            clips.AllClips.Add(AudioClip.Create(clip, 44100, 1, 44100, false));
        audioGo.AddComponent<AudioSingleton>().AudioClipsDB = clips;
        audio.AudioMixerMain = new AudioMixer { name = "Main" };
        audio.EffectsAudioSource = Node("Effects", audioGo, 0, 0).AddComponent<AudioSource>();
        // Each AudioSource goes to its own mixer group; the second name given to AddGroup equals
        // GameDB's EffectsVolume or MusicVolume field name.
        audio.EffectsAudioSource.outputAudioMixerGroup = audio.AudioMixerMain.AddGroup("Effects", "EffectsVolume");
        audio.MusicAudioSource = Node("Music", audioGo, 0, 0).AddComponent<AudioSource>();
        audio.MusicAudioSource.outputAudioMixerGroup = audio.AudioMixerMain.AddGroup("Music", "MusicVolume");
        // GetAudioClip searches this list for a name plus "_" and the current language, such as
        // "Level done_English".
        localization.LocalizedClips = clips;

        var settings = Manager(managers, "SettingsManager").AddComponent<SettingsManager>();
        var tutorial = Manager(managers, "TutorialManager").AddComponent<TutorialManager>();
        var daily = Manager(managers, "DailyQuestManager").AddComponent<DailyQuestManager>();
        var promoManager = Manager(managers, "PromoManager").AddComponent<PromoManager>();
        Manager(managers, "PromoHelper").AddComponent<PromoHelper>();
        Manager(managers, "PromoInfoSetter").AddComponent<PromoInfoSetter>();
        var purchaseGo = Manager(managers, "PurchaseManager");
        var purchase = purchaseGo.AddComponent<PurchaseManager>();
        // These are the same arrays the bank items were built from, so the store's product ids
        // line up with the stored offers.
        purchase.ConsumableProducts = Consumables;
        purchase.NonConsumableProducts = NonConsumables;
        // PurchaseManager, ListenPurchaise, LevelManager and TouchManager each get a log Text on a
        // child node with size arguments 0, 0.
        purchase.text = Node("PurchaseLog", purchaseGo, 0, 0).AddComponent<Text>();
        var listen = Manager(managers, "ListenPurchaise").AddComponent<ListenPurchaise>();
        listen.Balance = Node("Balance", listen.gameObject, 0, 0).AddComponent<Text>();
        var ads = Manager(managers, "AdManager").AddComponent<AdManager>();
        Manager(managers, "AnaliticsManager").AddComponent<AnaliticsManager>();
        Manager(managers, "ConnectionListener").AddComponent<ConnectionListener>();
        Manager(managers, "DialogHelper").AddComponent<DialogHelper>();
        Manager(managers, "SessionSender").AddComponent<SessionSender>();
        var auth = Manager(managers, "AuthManager").AddComponent<AuthManager>();
        auth.AppId = "word-bubbles-local";
        auth.URLBackToken = "https://api.cyretra.example/auth/token";
        auth.URLInfoAboutPlayer = "https://api.cyretra.example/player/info";
        Manager(managers, "PushManager").AddComponent<PushManager>();
        var touchManager = Manager(managers, "TouchManager").AddComponent<TouchManager>();
        touchManager.text = Node("TouchLog", touchManager.gameObject, 0, 0).AddComponent<Text>();

        // ---- art ----
        ui.BackgroundCommonColor = ColorSprites();
        // Four sprite lists, each in BubbleColor order; every ColorSprites call builds its own
        // list.
        ui.BackgroundLobbiColor = ColorSprites();
        ui.BubbleColorImage = ColorSprites();
        ui.BubbleFindedImage = ColorSprites();
        // One text tint per BubbleColor value.
        ui.blue = new Color(0.2f, 0.4f, 0.9f);
        ui.gray = new Color(0.4f, 0.4f, 0.4f);
        ui.pink = new Color(0.9f, 0.4f, 0.6f);
        ui.turquoise = new Color(0.2f, 0.8f, 0.8f);
        // Category and level states each get their own sprite; the three Color fields tint
        // complete, open and locked items.
        categoryManager.OpenCompleteCategory = Blank("category_complete");
        categoryManager.OpenCategory = Blank("category_open");
        categoryManager.LockCategory = Blank("category_locked");
        categoryManager.CategoryEasy = Blank("difficulty_easy");
        categoryManager.CategoryNormal = Blank("difficulty_normal");
        categoryManager.CategoryHard = Blank("difficulty_hard");
        categoryManager.OpenCompleteLevel = Blank("level_complete");
        categoryManager.OpenLevel = Blank("level_open");
        categoryManager.LockLevel = Blank("level_locked");
        categoryManager.OpenCompleteColor = new Color(0.2f, 0.7f, 0.2f);
        categoryManager.OpenColor = Color.white;
        categoryManager.LockColor = new Color(0.5f, 0.5f, 0.5f);

        // ---- prefab templates, under an inactive root so they never run ----
        var prefabs = Node("Prefabs", null, 0, 0);
        // The templates keep their own active flag. Instantiate copies that flag, so a copy placed
        // under an active parent is live.
        prefabs.SetActive(false);

        // ChangeBubble on this root reads the Image that Picture adds to it, and colours the
        // Letter's TextMeshPro text passed to it below.
        var bigBubble = Node("BigBubble", prefabs, 200, 200);
        Picture(bigBubble);
        var letter = Stretch("Letter", bigBubble);
        var bubbleText = letter.AddComponent<TextMeshProUGUI>();
        // Hit fills Letter (with the extra argument 30) and is fully transparent. Its Image keeps
        // raycastTarget on, so the canvas GraphicRaycaster still reports it.
        var hit = Stretch("Hit", letter, 30);
        Picture(hit).color = new Color(1, 1, 1, 0);
        // Setting a tag not defined in the project's Tag Manager throws. So CellBubble,
        // TopBubbles, ButtonBack and the five promo screen names must all exist as tags.
        hit.tag = "CellBubble";
        Node("Index", bigBubble, 40, 40, 70, -70).AddComponent<Text>();
        // The Letter's text is the one SetState recolours when the bubble's state changes.
        bigBubble.AddComponent<ChangeBubble>().text = bubbleText;

        var smallBubble = Node("SmallBubble", prefabs, 60, 60);
        Picture(smallBubble);
        Stretch("Letter", smallBubble).AddComponent<TextMeshProUGUI>();
        var smallRow = Node("SmallBubbleRow", prefabs, 1000, 80);
        // The Flexible constraint lets the row grid choose its column count from the 1000-wide
        // row.
        smallRow.AddComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;

        var completeBubble = Node("CompleteBubble", prefabs, 80, 80);
        Picture(completeBubble);
        Stretch("Letter", completeBubble).AddComponent<TextMeshProUGUI>();
        var completeRow = Node("CompleteRow", prefabs, 900, 100);
        completeRow.AddComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;

        // The button gets null for its label. Its persistent call targets this template's own
        // CategoryClickListener, and Instantiate remaps references inside the copied hierarchy, so
        // each copy calls its own listener.
        var categoryButton = Button("CategoryButton", prefabs, null, 300, 300, 0, 0);
        var categoryClick = categoryButton.gameObject.AddComponent<CategoryClickListener>();
        UnityEventTools.AddPersistentListener(categoryButton.onClick, categoryClick.ClickView);
        Picture("Difficult", categoryButton.gameObject, 80, 80, 0, 80);
        Label("Title", categoryButton.gameObject, "", 280, 80, 0, -60);

        var levelButton = Button("LevelButton", prefabs, null, 250, 250, 0, 0);
        var levelClick = levelButton.gameObject.AddComponent<LevelClickListener>();
        // As with categories, each cloned level button calls its own LevelClickListener.
        UnityEventTools.AddPersistentListener(levelButton.onClick, levelClick.ClickToView);
        Label("Number", levelButton.gameObject, "", 200, 100, 0, 30);
        Label("Caption", levelButton.gameObject, "", 240, 60, 0, -70);

        var trailBubble = Picture("TrailBubble", prefabs, 20, 20).gameObject;
        // With raycastTarget off, trail bubbles drawn over the board never block the raycaster
        // from the Hit areas underneath.
        trailBubble.GetComponent<Image>().raycastTarget = false;
        var touchEffect = Node("TouchEffect", prefabs, 80, 80);
        // main is a struct, but its setters write straight to the ParticleSystem, so the 0.5 s
        // duration takes effect.
        var particles = touchEffect.AddComponent<ParticleSystem>().main;
        particles.duration = 0.5f;

        // ---- canvas ----
        var canvasGo = Node("Canvas", null, 1080, 1920, 540, 960);
        canvasGo.AddComponent<Canvas>();
        // TouchManager raycasts through this canvas's GraphicRaycaster, which it holds as GR.
        touchManager.GR = canvasGo.AddComponent<GraphicRaycaster>();
        ui.MainCanvas = canvasGo;
        // As the first canvas child, the common background draws behind everything added after it.
        ui.BackgroundCommon = Picture("BackgroundCommon", canvasGo, 1080, 1920).gameObject;

        // lobby
        var lobby = Node("LobbyPanel", canvasGo, 1080, 1920);
        lobby.AddComponent<CanvasGroup>();
        ui.BackgroundLobbi = Picture("LobbyBackground", lobby, 1080, 1920).gameObject;
        var pirateView = Node("PirateView", lobby, 1080, 700, 0, 300);
        var pirateArmature = Node("PirateArmature", pirateView, 400, 500, 0, 100);
        var bottom = Picture("PirateBottom", pirateView, 744.3777f, 320.99f, 0, -250).gameObject;
        bottom.AddComponent<LayoutElement>();
        // PirateImageSizeController gets the armature, the bottom image and their container;
        // PirateAnimationController gets the DragonBones armature component on PirateArmature.
        var pirateSize = pirateView.AddComponent<PirateImageSizeController>();
        pirateSize.Pirate = pirateArmature;
        pirateSize.BottomImage = bottom;
        pirateSize.Container = pirateView;
        pirateView.AddComponent<PirateAnimationController>().Pirate = pirateArmature.AddComponent<UnityArmatureComponent>();

        // panels (their buttons are wired below, once every target exists)
        var categories = Node("CategoriesPanel", canvasGo, 1080, 1920);
        var categoryContainer = Node("CategoryContainer", categories, 1000, 1400, 0, -100);
        var categoryGrid = categoryContainer.AddComponent<GridLayoutGroup>();
        // The cell size equals the 300 by 300 CategoryButton template, with 30 units between
        // cells.
        categoryGrid.cellSize = new Vector2(300, 300);
        categoryGrid.spacing = new Vector2(30, 30);
        categoryGrid.constraintCount = 3;

        var levels = Node("LevelsPanel", canvasGo, 1080, 1920);
        // CategoryManager writes the level list's header and difficulty image here, and the game
        // header on the next panel.
        categoryManager.CategoryHeadText = Label("LevelsHeader", levels, "", 800, 100, 0, 700);
        categoryManager.CategoryDifficultImage = Picture("CategoryDifficult", levels, 100, 100, 0, 580);
        var levelContainer = Node("LevelContainer", levels, 1000, 1300, 0, -150);
        var levelGrid = levelContainer.AddComponent<GridLayoutGroup>();
        // The cell size equals the 250 by 250 LevelButton template.
        levelGrid.cellSize = new Vector2(250, 250);
        levelGrid.spacing = new Vector2(30, 30);
        levelGrid.constraintCount = 3;

        var game = Node("GamePanel", canvasGo, 1080, 1920);
        categoryManager.CategoryLevelHeadText = Label("GameHeader", game, "", 800, 100, 0, 760);
        var smallContainer = Node("SmallBubbles", game, 1000, 420, 0, 480);
        smallContainer.AddComponent<VerticalLayoutGroup>();
        var bigContainer = Node("BigBubbles", game, 900, 900, 0, -180);
        bigContainer.AddComponent<GridLayoutGroup>();
        // Trail is added after both bubble containers, so its drawing shows above them across the
        // whole screen; it clones the TrailBubble template.
        var trail = Node("Trail", game, 1080, 1920);
        var draw = trail.AddComponent<BubbleDrawController>();
        draw.BubblePrefab = trailBubble;

        var complete = Node("LevelCompletePanel", canvasGo, 1080, 1920);
        var completeController = complete.AddComponent<LevelCompleteController>();
        var completeWords = Node("CompleteWords", complete, 900, 500, 0, 350);
        completeWords.AddComponent<VerticalLayoutGroup>();
        // Both prize icons sit at the same spot, beside PrizeText.
        completeController.GemsIcon = Picture("GemsIcon", complete, 100, 100, -100, -100).gameObject;
        completeController.HintIcon = Picture("HintIcon", complete, 100, 100, -100, -100).gameObject;
        // LevelManager writes the prize amount into this label.
        levelManager.GemsPrizeText = Label("PrizeText", complete, "", 200, 100, 60, -100);

        var bankPanel = Node("BankPanel", canvasGo, 1080, 1920);
        bank.RewardVideoText = Label("RewardText", bankPanel, "", 900, 80, 0, 650);
        bank.TextCountFreeGems = Label("FreeGemsCount", bankPanel, "", 200, 80, 0, 560);
        bank.Offers = new List<GameObject>();
        // One card per active product, stepping down by 220: y is 420, 200, -20 and so on.
        for (int i = 0; i < BankManager.COUTN_ACTIVE_PRODUCT; i++)
        {
            var offer = Button("Offer" + (i + 1), bankPanel, null, 900, 200, 0, 420 - i * 220);
            var card = offer.gameObject;
            card.AddComponent<BankItemMono>();
            // BuyHints receives the clicked card object itself as its stored argument.
            UnityEventTools.AddObjectPersistentListener(offer.onClick, bank.BuyHints, card);
            Label("CountText", card, "", 200, 100, -330, 30);
            Label("TextBottom", card, "", 200, 60, -330, -60);
            var oldCount = Node("PanelOldCount", card, 150, 80, -150, 30);
            Label("OldCountText", oldCount, "", 150, 80);
            // The old-count and old-price panels start hidden.
            oldCount.SetActive(false);
            var price = Node("PricePanel", card, 250, 200, 300, 0);
            Label("TextPrice", price, "", 250, 80, 0, -40);
            var oldPrice = Node("PanelOldPrice", price, 250, 80, 0, 50);
            Label("OldPriceCoast", oldPrice, "", 250, 80);
            oldPrice.SetActive(false);
            var type = Node("Type", card, 300, 80, 50, 70);
            // One badge per BankItemEnum value except None. Each is named after its value and
            // starts hidden, and only LimitedTimeOffer gets a Time label.
            foreach (var badge in new[] { BankItemEnum.BestPrice, BankItemEnum.BestValue, BankItemEnum.Sale, BankItemEnum.LimitedTimeOffer })
            {
                var badgeGo = Node(badge.ToString(), type, 300, 80);
                Label("Badge", badgeGo, badge.ToString(), 300, 40, 0, 20);
                if (badge == BankItemEnum.LimitedTimeOffer)
                    Label("Time", badgeGo, "", 300, 40, 0, -20);
                badgeGo.SetActive(false);
            }
            // Offers keeps creation order, so index 0 is the top card.
            bank.Offers.Add(card);
        }

        // PanelType values are matched against panel names. LevelsPanel, GamePanel,
        // LevelCompletePanel and BankPanel are named exactly so, and renaming one breaks that
        // match.
        ui.GamePanels = new List<GameObject> { lobby, categories, levels, game, complete, bankPanel };

        // top bar
        var top = Node("TopBar", canvasGo, 1080, 160, 0, 880);
        // The top bar is added after the panels, so it draws over them.
        var gems = Node("Gems", top, 500, 120, 250, 0);
        ui.Gems = gems;
        Picture("GemsIcon", gems, 60, 60, -200, 0);
        bank.TextGemsCount = Label("GemsCount", gems, "", 150, 80, -100, 0);
        // LevelManager and BankManager share one gem-count label, so both write the same text.
        levelManager.GemsText = bank.TextGemsCount;
        Picture("HintsIcon", gems, 60, 60, 20, 0);
        levelManager.HintText = Label("HintsCount", gems, "", 150, 80, 120, 0);
        levelManager.text = Node("LevelLog", gems, 0, 0).AddComponent<Text>();
        var topBubbles = Picture("TopBubbles", top, 300, 120, -100, 0).gameObject;
        topBubbles.tag = "TopBubbles";
        // Back calls ui.ShowPrevScreen and carries the ButtonBack tag.
        var back = Button("BackButton", top, "Back", 160, 120, -440, 0, ui.ShowPrevScreen);
        back.tag = "ButtonBack";
        ui.BackButton = back.gameObject;

        // settings overlay
        var settingsPanel = Node("SettingsPanel", canvasGo, 900, 1500);
        Picture(settingsPanel);
        settings.SettingsPanel = settingsPanel;
        var sound = Button("Sound", settingsPanel, "Sound", 400, 120, -200, 600, settings.ToggleSound).gameObject;
        // The on and off labels of each toggle overlap at the same spot.
        audio.SoundOn = Label("SoundOn", sound, "on", 100, 60, 150, 0).gameObject;
        audio.SoundOff = Label("SoundOff", sound, "off", 100, 60, 150, 0).gameObject;
        var music = Button("Music", settingsPanel, "Music", 400, 120, 200, 600, settings.ToggleMusic).gameObject;
        audio.MusicOn = Label("MusicOn", music, "on", 100, 60, 150, 0).gameObject;
        audio.MusicOff = Label("MusicOff", music, "off", 100, 60, 150, 0).gameObject;
        Button("Colour", settingsPanel, "Colour", 400, 120, -200, 450, settings.OpenChangeColor);
        Button("Language", settingsPanel, "Language", 400, 120, 200, 450, settings.OpenChangeLanguage);
        settings.LanguageText = Label("LanguageText", settingsPanel, "", 400, 60, 200, 370);
        Button("Tutorial", settingsPanel, "Tutorial", 400, 120, -200, 280, settings.StartTutorial);
        Button("Rate", settingsPanel, "Rate", 400, 120, 200, 280, settings.RateGameClickButton);
        Button("Sign in", settingsPanel, "Sign in", 170, 100, -350, 100, auth.ButtonSignAnonym);
        Button("User info", settingsPanel, "User info", 170, 100, -175, 100, auth.GetUserInfo);
        Button("Reload", settingsPanel, "Reload", 170, 100, 0, 100, auth.ReloadUser);
        Button("Sign out", settingsPanel, "Sign out", 170, 100, 175, 100, auth.SignOut);
        // A lambda can't be stored as a persistent call, so this listener is added with
        // AddListener. It lives only in memory and is not written into the saved scene.
        Button("Player info", settingsPanel, "Player info", 170, 100, 350, 100).onClick
            .AddListener(() => auth.StartCoroutine(auth.GetPlayerInfoTest()));
        auth.LogTextElement = Label("AuthLog", settingsPanel, "", 850, 400, 0, -200);
        auth.text = Node("PlayerInfo", settingsPanel, 850, 100, 0, -450).AddComponent<Text>();
        // Close calls SetActive on the panel with a stored false.
        UnityEventTools.AddBoolPersistentListener(
            Button("Close", settingsPanel, "Close", 300, 120, 0, -650).onClick, settingsPanel.SetActive, false);
        // The panel is hidden only after its children exist; the lobby's Settings button shows it
        // again through a stored true.
        settingsPanel.SetActive(false);

        // lobby buttons
        Button("Play", lobby, "Play", 500, 150, 0, -250, ui.OpenPanel, categories);
        Button("Continue", lobby, "Continue", 500, 150, 0, -420, levelManager.StartFirstOpenLevel);
        // DailyQuestManager keeps a reference to its own button.
        daily.StartDailyButton = Button("Daily", lobby, "Daily", 500, 150, 0, -590, daily.StartDailyQuest);
        Button("Bank", lobby, "Bank", 240, 150, -130, -760, ui.OpenPanel, bankPanel);
        UnityEventTools.AddBoolPersistentListener(
            Button("Settings", lobby, "Settings", 240, 150, 130, -760).onClick, settingsPanel.SetActive, true);

        // touch effect layer
        var touchArea = Node("TouchEffects", canvasGo, 1080, 1920);
        touchArea.AddComponent<TouchListener>().EffectGO = touchEffect;

        // dialogs: a background, then the dialog layer that holds every dialog
        ui.Background = Picture("DialogBackground", canvasGo, 1080, 1920).gameObject;
        ui.Background.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        ui.Background.SetActive(false);
        var dialogs = Node("DialogPanel", canvasGo, 1080, 1920);
        // The dialog layer has its own 30% black image. At the end only its children are hidden;
        // the layer itself stays active.
        Picture(dialogs).color = new Color(0, 0, 0, 0.3f);
        ui.DialogPanel = dialogs;

        var colorDialog = Node("ColorDialog", dialogs, 900, 900);
        Picture(colorDialog);
        var colorPanel = Node("ColorPanel", colorDialog, 800, 600);
        for (int i = 0; i < ColorNames.Length; i++)
        {
            // Rows step down by 150 from 220: y is 220, 70, -80, -230. (BubbleColor)i ties each
            // row to ColorNames[i], so both must keep the same order.
            var item = Button(ColorNames[i], colorPanel, ColorNames[i], 800, 120, 0, 220 - i * 150).gameObject;
            item.AddComponent<ColorItem>().color = (BubbleColor)i;
            // SelectColor receives the clicked row, whose ColorItem holds its colour.
            UnityEventTools.AddObjectPersistentListener(item.GetComponent<Button>().onClick, settings.SelectColor, item);
            // The selected and empty marks overlap at the same spot.
            Picture("ImageSelect", item, 60, 60, 330, 0);
            Picture("ImageEmpty", item, 60, 60, 330, 0);
        }
        // Close calls DisableDialogPanels with the dialog layer as argument.
        Button("Close", colorDialog, "Close", 300, 120, 0, -380, ui.DisableDialogPanels, dialogs);
        settings.ColorPanel = colorPanel;
        ui.ColorDialog = colorDialog;

        var languageDialog = Node("LanguageDialog", dialogs, 900, 1000);
        Picture(languageDialog);
        var languagePanel = Node("LanguagePanel", languageDialog, 800, 750);
        // Five rows, one per LanguageEnum value cast from i, at y 300, 150, 0, -150, -300; a sixth
        // language would need this count raised.
        for (int i = 0; i < 5; i++)
        {
            var language = (LanguageEnum)i;
            var item = Button(language.ToString(), languagePanel, language.ToString(), 800, 120, 0, 300 - i * 150).gameObject;
            item.AddComponent<LanguageItem>().language = language;
            UnityEventTools.AddObjectPersistentListener<GameObject>(item.GetComponent<Button>().onClick, settings.SelectLanguage, item);
            Picture("ImageSelect", item, 60, 60, 330, 0);
            Picture("ImageEmpty", item, 60, 60, 330, 0);
        }
        Button("Close", languageDialog, "Close", 300, 120, 0, -430, ui.DisableDialogPanels, dialogs);
        settings.LanguagePanel = languagePanel;
        ui.LanguageDialog = languageDialog;

        var dialog = Node("Dialog", dialogs, 900, 700);
        Picture(dialog);
        // DialogController gets the header, the body and two buttons with their caption labels.
        var dialogController = dialog.AddComponent<DialogController>();
        dialogController.HeaderText = Label("Header", dialog, "", 800, 100, 0, 250);
        dialogController.BodyText = Label("Body", dialog, "", 800, 300, 0, 50);
        dialogController.ButtonOk = Button("ButtonOk", dialog, null, 300, 120, -180, -250);
        dialogController.ButtonOkText = Label("Text", dialogController.ButtonOk.gameObject, "", 300, 120);
        dialogController.ButtonCancel = Button("ButtonCancel", dialog, null, 300, 120, 180, -250);
        dialogController.ButtonCancelText = Label("Text", dialogController.ButtonCancel.gameObject, "", 300, 120);
        ui.Dialog = dialog;

        var buyHint = Node("DialogBuyHint", dialogs, 900, 900);
        Picture(buyHint);
        var hintListener = buyHint.AddComponent<HintListener>();
        hintConverter.TextGems = Label("Gems", buyHint, "", 300, 80, 0, 350);
        hintConverter.TextAddHints = Label("AddHints", buyHint, "", 800, 160, 0, 200);
        // BuyGems and WatchAd share one position and size; HintConverter holds both parts.
        var buyGems = Node("BuyGems", buyHint, 800, 300, 0, -20);
        hintConverter.TextGemsInRightSide = Label("GemsWord", buyGems, "", 300, 80, 0, 100);
        var buy = Button("Buy", buyGems, null, 400, 120, 0, -50, hintListener.BuyHints);
        hintConverter.TextGetHint = Label("Text", buy.gameObject, "", 400, 120);
        hintConverter.BuyGems = buyGems;
        var watchAd = Node("WatchAd", buyHint, 800, 300, 0, -20);
        hintConverter.TextHintCoast = Label("VideoReward", watchAd, "", 300, 80, 0, 100);
        Button("Watch ad", watchAd, "Watch ad", 400, 120, 0, -50, hintListener.WatchAdvertise);
        hintConverter.WatchAd = watchAd;
        // HintConverter keeps Cancel, whose click closes the dialog through HintListener.
        hintConverter.Cancel = Button("Cancel", buyHint, "Cancel", 300, 120, 0, -350, hintListener.CloseDialog);
        ui.DialogBuyHint = buyHint;

        // the tutorial window and its blocks
        var tutorialWindow = Node("TutorialWindow", dialogs, 1000, 1600);
        Picture(tutorialWindow);
        ui.TutorialWindow = tutorialWindow;
        tutorial.TutorialPanel = tutorialWindow;
        // Tutorial and help texts share positions: block 1 texts sit at y 500 and block 2 texts at
        // 200.
        var container = Node("TutorialContainer", tutorialWindow, 1000, 1400, 0, 100);
        tutorial.TutorialContainer = container;
        tutorial.Step1_Block1_Tutorial = Label("Step1_Block1_Tutorial", container, "Find the words hidden in the bubbles", 900, 200, 0, 500).gameObject;
        tutorial.Step1_Block2_Tutorial = Label("Step1_Block2_Tutorial", container, "Each word is a path of neighbouring bubbles", 900, 200, 0, 200).gameObject;
        tutorial.Step2_Block1_Tutorial = Label("Step2_Block1_Tutorial", container, "Stuck? Use a hint", 900, 200, 0, 500).gameObject;
        tutorial.HintCountText = Label("HintCount", tutorial.Step2_Block1_Tutorial, "", 200, 80, 0, -120);
        tutorial.Step2_Block2_Tutorial = Label("Step2_Block2_Tutorial", container, "Hints show the first letters of the words", 900, 200, 0, 200).gameObject;
        tutorial.Step3_Block1_Tutorial = Node("Step3_Block1_Tutorial", container, 900, 400, 0, 400);
        tutorial.Letters_Step3_help = new List<GameObject>();
        var word = new[] { "W", "O", "R", "D" };
        var spots = new[] { new Vector2(-150, 100), new Vector2(50, 100), new Vector2(150, -50), new Vector2(-50, -100) };
        // The four letters sit at the given spots, and Letters_Step3_help keeps them in spelling
        // order.
        for (int i = 0; i < word.Length; i++)
        {
            var tutorialLetter = Picture("Letter" + (i + 1), tutorial.Step3_Block1_Tutorial, 120, 120, spots[i].x, spots[i].y).gameObject;
            Label("Text", tutorialLetter, word[i], 120, 120);
            tutorial.Letters_Step3_help.Add(tutorialLetter);
        }
        tutorial.Step3_Block2_Tutorial = Label("Step3_Block2_Tutorial", container, "Drag across the letters in order", 900, 200, 0, 50).gameObject;
        var block3 = Node("Block3_Tutorial", container, 900, 200, 0, -550);
        Button("Next", block3, "Next", 400, 140, 0, 0, tutorial.NextTutorialStep);
        tutorial.Block3_Tutorial = block3;
        tutorial.Step1_Block1_Help = Label("Step1_Block1_Help", container, "Drag across neighbouring bubbles to spell a word", 900, 200, 0, 500).gameObject;
        tutorial.Step1_Block2_Help = Label("Step1_Block2_Help", container, "Drag back to drop the last letter", 900, 200, 0, 200).gameObject;
        tutorial.Step2_Block1_Help = Label("Step2_Block1_Help", container, "The small bubbles show each word's length", 900, 200, 0, 500).gameObject;
        tutorial.Step2_Block2_Help = Label("Step2_Block2_Help", container, "A hint opens one more letter", 900, 200, 0, 200).gameObject;
        tutorial.Step3_Block1_Help = Label("Step3_Block1_Help", container, "Out of hints? Swap gems or watch a video", 900, 200, 0, 500).gameObject;
        tutorial.Step3_Block2_Help = Label("Step3_Block2_Help", container, "Find every word to finish the level", 900, 200, 0, 200).gameObject;
        var help3 = Node("Block3_Help", container, 900, 200, 0, -550);
        // The help's last block has both Next and Close, unlike the tutorial's single Next.
        Button("Next", help3, "Next", 400, 140, -220, 0, tutorial.NextHelpStep);
        Button("Close", help3, "Close", 400, 140, 220, 0, tutorial.CloseTutorial);
        tutorial.Block3_Help = help3;
        tutorial.DotIndicators = new List<GameObject>();
        // Three dots at x -60, 0, 60, each a ProgressController whose selected and empty images
        // overlap.
        for (int i = 0; i < 3; i++)
        {
            var dot = Node("Dot" + (i + 1), tutorialWindow, 40, 40, -60 + i * 60, -720);
            var progress = dot.AddComponent<ProgressController>();
            progress.SelectImage = Picture("Selected", dot, 40, 40).gameObject;
            progress.Image = Picture("Empty", dot, 40, 40).gameObject;
            tutorial.DotIndicators.Add(dot);
        }
        tutorial.Hand = Picture("Hand", tutorialWindow, 100, 100).gameObject;
        // The hand and the line start hidden.
        tutorial.Hand.SetActive(false);
        tutorial.CoordinateHelper = Node("CoordinateHelper", tutorialWindow, 1, 1);
        tutorial.LineRenderer = Node("Line", tutorialWindow, 1000, 1600).AddComponent<LineRenderer>();
        tutorial.LineRenderer.gameObject.SetActive(false);

        // promo dialogs, tagged with the deal screen names
        promoManager.PromoPanels = new List<GameObject>();
        var action = PromoDialog("ActionDialog", dialogs, promoManager).AddComponent<ActionDialog>();
        action.GemsCount = Label("GemsCount", action.gameObject, "", 300, 80, -200, 250);
        action.HintCount = Label("HintCount", action.gameObject, "", 300, 80, 200, 250);
        action.HintWord = Label("HintWord", action.gameObject, "", 300, 60, 200, 180);
        action.Price = Label("Price", action.gameObject, "", 300, 80, 0, 100);
        action.Benefit = Label("Benefit", action.gameObject, "", 300, 80, 0, 20);
        action.Timer = Label("Timer", action.gameObject, "", 300, 80, 0, -60);
        PromoButtons(action.gameObject, action.BuyPromo, action.CloseDialog, ui, dialogs);

        var hotDeal = PromoDialog("HotDealDialog", dialogs, promoManager).AddComponent<HotDealDialog>();
        hotDeal.DescriptionHeader = Label("Header", hotDeal.gameObject, "", 600, 80, 0, 250);
        hotDeal.DescriptionBody = Label("Body", hotDeal.gameObject, "", 600, 160, 0, 100);
        hotDeal.Timer = Label("Timer", hotDeal.gameObject, "", 300, 80, 0, -60);
        PromoButtons(hotDeal.gameObject, hotDeal.BuyPromo, hotDeal.CloseDialog, ui, dialogs);

        // FreeGems builds its buttons directly, so its Close calls only freeGems.CloseDialog,
        // without the DisableDialogPanels call that PromoButtons adds.
        var freeGems = PromoDialog("FreeGems", dialogs, promoManager).AddComponent<FreeGems>();
        freeGems.GemsText = Label("Gems", freeGems.gameObject, "", 300, 80, 0, 250);
        freeGems.GemsTextCommon = Label("Body", freeGems.gameObject, "", 700, 160, 0, 100);
        Button("Buy", freeGems.gameObject, "Get", 300, 120, -180, -250, freeGems.BuyPromo);
        Button("Close", freeGems.gameObject, "Close", 300, 120, 180, -250, freeGems.CloseDialog);

        var rate = PromoDialog("RateDialog", dialogs, promoManager).AddComponent<RateDialog>();
        rate.Gems = Label("Gems", rate.gameObject, "", 700, 160, 0, 150);
        PromoButtons(rate.gameObject, rate.BuyPromo, rate.CloseDialog, ui, dialogs);

        var watch = PromoDialog("WatchAdDialog", dialogs, promoManager).AddComponent<WatchAdDialog>();
        watch.GemsText = Label("Gems", watch.gameObject, "", 300, 80, 0, 150);
        PromoButtons(watch.gameObject, watch.BuyPromo, watch.CloseDialog, ui, dialogs);

        // the splash's overlay, faded out and removed once the game runs
        var overlay = Node("SplashOverlay", canvasGo, 1080, 1920);
        var fade = overlay.AddComponent<SplashFadeOutController>();
        fade.Background = Picture("Background", overlay, 1080, 1920);
        fade.Background.color = Color.black;
        // Neither overlay image is a raycast target, so the overlay does not block touches beneath
        // it.
        fade.Background.raycastTarget = false;
        fade.Logo = Picture("Logo", overlay, 600, 600, 0, 0, Blank("logo"));
        fade.Logo.raycastTarget = false;

        // panel buttons
        Button("Hint", game, "Hint", 300, 140, -340, -780, hintManager.UseHint);
        Button("Help", game, "Help", 300, 140, 0, -780, tutorial.ShowHelpTutorial);
        // Buy hints and the bank's Exchange both open the same DialogBuyHint through
        // ShowDialogPanel.
        Button("Buy hints", game, "Buy hints", 300, 140, 340, -780, ui.ShowDialogPanel, buyHint);
        // Next and Get prize overlap at the same spot; LevelCompleteController holds both.
        completeController.ButtonNextLevel = Button("Next", complete, "Next", 400, 150, 0, -400, levelManager.StartNextLevel).gameObject;
        completeController.ButtonGetDailyPrize = Button("Get prize", complete, "Get prize", 400, 150, 0, -400, daily.GetPrize).gameObject;
        var bankWatch = Button("Watch ad", bankPanel, "Watch ad", 400, 140, -220, -700, ads.ShowRewardedVideo);
        Button("Exchange", bankPanel, "Exchange", 400, 140, 220, -700, ui.ShowDialogPanel, buyHint);
        // AdManager gets the bank's watch-ad button as its only entry.
        ads.Buttons = new[] { bankWatch };

        // level prefab targets
        categoryManager.CategoryPrefab = categoryButton.gameObject;
        categoryManager.CategoryContainer = categoryContainer;
        categoryManager.LevelPrefab = levelButton.gameObject;
        categoryManager.LevelContainer = levelContainer;
        levelManager.PrefabBigBubble = bigBubble;
        levelManager.PrefabSmallBubble = smallBubble;
        levelManager.PrefabBubbleCompleteGame = completeBubble;
        levelManager.PrefabPanelBubbleWordCompleteGame = completeRow;
        levelManager.ContainerBigBubble = bigContainer;
        levelManager.ContainerPanelSmallBubble = smallContainer;
        // ContainerSmallBubble is the row template from the inactive root, not a container in the
        // canvas.
        levelManager.ContainerSmallBubble = smallRow;
        levelManager.ContainerCompleteGameWords = completeWords;

        // This runs last, after every child exists, and leaves the lobby as the one visible panel.
        foreach (var panel in ui.GamePanels)
            if (panel != lobby)
                panel.SetActive(false);
        foreach (Transform child in dialogs.transform)
            child.gameObject.SetActive(false);
    }

    static GameObject PromoDialog(string screenName, GameObject dialogs, PromoManager promoManager)
    {
        // Each promo dialog's object name and tag are both screenName, and it joins PromoPanels in
        // creation order.
        var go = Node(screenName, dialogs, 900, 800);
        Picture(go);
        go.tag = screenName;
        promoManager.PromoPanels.Add(go);
        return go;
    }

    static void PromoButtons(GameObject dialog, UnityEngine.Events.UnityAction buy, UnityEngine.Events.UnityAction close, UiManager ui, GameObject dialogs)
    {
        Button("Buy", dialog, "Buy", 300, 120, -180, -300, buy);
        // Close also gets a persistent DisableDialogPanels call with the dialog layer as argument,
        // on top of the dialog's own close action.
        var closeButton = Button("Close", dialog, "Close", 300, 120, 180, -300, close);
        UnityEventTools.AddObjectPersistentListener(closeButton.onClick, ui.DisableDialogPanels, dialogs);
    }
}
