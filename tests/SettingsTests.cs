/*
 * Checks settings and screen flow through clicks and key presses on a GameSession: muting sound
 * and music, choosing a colour or language, Back and Escape navigation, the generic dialog, the
 * rate link, tutorial and help steps, the splash and lobby animation, and touch effects.
 * Assertions read the host log, where audio and url calls appear as tagged lines such as "[sound]
 * ..." and "[music] ...", and UI objects found by name. Tests that call game.Launch() check that a
 * choice was saved and applied again at start.
 */
using System.Linq;
using DG.Tweening;
using DragonBones;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Shortcut to the shared dialog's controller, used for its header and body text.
    /// </summary>
    static DialogController Dialog => UiManager.I.Dialog.GetComponent<DialogController>();

    [Fact]
    public void SoundAndMusicOffMuteThemAndMusicOffIsAppliedAtLaunch()
    {
        using var game = new GameSession();
        Assert.Contains("[music] background-music", game.Host.Log);
        game.Click("Settings");
        // Two clicks on Sound turn it off and back on; the click played while sound is off is
        // logged as muted.
        game.Click("Sound");
        game.Click("Sound");
        Assert.Contains("[sound] UI click (muted)", game.Host.Log);

        // Turning music off keeps UI clicks audible, mutes the background track and sets the
        // mixer's MusicVolume to -80; that value is saved, so the next launch does not start the
        // track.
        game.Click("Music");

        Assert.Equal("[sound] UI click", game.Host.Log.Last(l => l.StartsWith("[sound]")));
        Assert.Equal("[music] background-music (muted)", game.Host.Log.Last());
        Assert.True(game.Active("MusicOff") && !game.Active("MusicOn"));
        Assert.True(AudioManager.I.AudioMixerMain.GetFloat("MusicVolume", out var volume) && volume == -80);
        game.Launch();
        Assert.Equal(-80, DataManager.I.GameDB.MusicVolume);
        Assert.DoesNotContain("[music] background-music", game.Host.Log);
        game.Click("Settings");
        Assert.True(game.Active("MusicOff"));
        // Turning music back on starts the track looping.
        game.Click("Music");
        Assert.Contains("[music] background-music", game.Host.Log);
        Assert.True(AudioManager.I.MusicAudioSource.loop);
    }

    [Fact]
    public void AChosenColourRecoloursAndHolds()
    {
        using var game = new GameSession();
        game.OpenFirstLevel();
        game.Host.Run(() => SettingsManager.I.OpenChangeColor());

        // Choosing PINK saves the colour, swaps both backgrounds, every bubble sprite and its text
        // colour, and shows only PINK's selection mark.
        game.Click("PINK");

        Assert.Equal(BubbleColor.PINK, DataManager.I.GameDB.color);
        Assert.Equal("PINK", UiManager.I.BackgroundCommon.GetComponent<Image>().sprite.name);
        Assert.Equal("PINK", UiManager.I.BackgroundLobbi.GetComponent<Image>().sprite.name);
        Assert.All(LevelManager.I._bubbles, c =>
        {
            Assert.Equal("PINK", c.bubble.GetComponent<Image>().sprite.name);
            Assert.Equal(UiManager.I.pink, c.bubble.GetComponent<ChangeBubble>().text.color);
        });
        Assert.True(game.Host.Find("PINK").transform.Find("ImageSelect").gameObject.activeSelf);
        Assert.False(game.Host.Find("BLUE").transform.Find("ImageSelect").gameObject.activeSelf);
        game.Launch();
        Assert.Equal("PINK", UiManager.I.BackgroundLobbi.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void ALanguageChangesEveryText()
    {
        using var game = new GameSession();
        game.OpenFirstLevel();
        game.Host.Run(() => SettingsManager.I.OpenChangeLanguage());

        // Choosing Russian reloads the level words and the level, category and bank texts.
        game.Click("Russian");

        Assert.Equal(LanguageEnum.Russian, DataManager.I.GameDB.Language);
        Assert.Equal(new[] { "ЛИСА" }, LevelManager.I._words);
        Assert.Equal("Уровень 1", game.Host.Find("LevelContainer").GetComponentsInChildren<TextMeshProUGUI>()[1].text);
        Assert.Contains("Категория 1", game.Host.Find("CategoryContainer").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
        Assert.Equal("Посмотрите видео и получите 10 кристаллов", BankManager.I.RewardVideoText.text);
        // The hint noun follows Russian plural forms: 21 takes one form, 122 another and 11 a
        // third.
        Assert.Equal("подсказка", TextUtil.GetString("dialog_exchange_text_hint", 21));
        Assert.Equal("подсказки", TextUtil.GetString("dialog_exchange_text_hint", 122));
        Assert.Equal("подсказок", TextUtil.GetString("dialog_exchange_text_hint", 11));
        game.Launch();
        // The language is saved and set as the localization at the next launch.
        Assert.Equal("Russian", LocalizationManager.Localization);
        Assert.Equal("Russian", SettingsManager.I.LanguageText.text);
    }

    [Fact]
    public void ALanguageChangeRebuildsTheOpenedCategorysLevels()
    {
        using var game = new GameSession();
        game.OpenFirstLevel();
        // Opens category 2 so it can be entered after the language change.
        DataManager.I.GameDB.AllLevelsInfo[1].isOpen = true;
        game.Host.Run(() => SettingsManager.I.OpenChangeLanguage());
        game.Click("Russian");
        game.PlayLevel();
        game.Click("Back");

        game.Click("2");
        Assert.Equal(new[] { "КОТ", "ЛЕВ", "ВОЛ" }, LevelManager.I._words);
        game.Click("Back");
        game.Click("Back");
        game.Click("Категория 2");
        game.Host.Run(() => SettingsManager.I.OpenChangeLanguage());
        // Switching to English while category 2's levels are shown rebuilds its header and its two
        // level buttons.
        game.Click("English");

        Assert.Equal("Category 2", CategoryManager.I.CategoryHeadText.text);
        Assert.Equal(2, game.Host.Find("LevelContainer").GetComponentsInChildren<Button>().Length);
    }

    [Fact]
    public void BackAndEscapeGoToThePreviousScreen()
    {
        using var game = new GameSession();
        game.PassTutorial();
        game.Click("Category 1");
        Assert.True(game.Active("LevelsPanel"));
        game.Click("Back");
        Assert.True(game.Active("CategoriesPanel"));
        game.Host.Run(() => SettingsManager.I.OpenChangeColor());

        // With a dialog over the categories, Escape first closes the dialog, then returns to the
        // lobby, and only a further Escape requests quitting.
        game.Host.PressEscape();
        Assert.False(game.Active("ColorDialog"));
        Assert.True(game.Active("CategoriesPanel"));
        game.Host.PressEscape();
        Assert.True(game.Active("LobbyPanel"));
        Assert.False(game.Host.QuitRequested);
        game.Host.PressEscape();
        Assert.True(game.Host.QuitRequested);
    }

    [Fact]
    public void EscapeLeavesTheTutorial()
    {
        using var game = new GameSession();
        game.Click("Play");
        Assert.True(TutorialManager.I.IsTutorialActive);

        // Escape ends the tutorial; half a second lets the window close.
        game.Host.PressEscape();
        game.Host.Wait(0.5f);

        Assert.False(TutorialManager.I.IsTutorialActive);
        Assert.False(game.Active("TutorialWindow"));
    }

    [Fact]
    public void TheGenericDialogHidesCancelWithoutACancelText()
    {
        using var game = new GameSession();
        game.Click("Settings");
        // The test dialog has a cancel text, so its Cancel button shows; the daily quest dialog
        // has none and hides it.
        game.Click("Tutorial");
        Assert.True(game.Active("Dialog") && game.Active("ButtonCancel"));
        Assert.Equal("Test Dialog", Dialog.HeaderText.text);
        game.Click("Cancel");
        Assert.False(game.Active("Dialog"));

        game.Host.Run(() => UiManager.I.DailyQuest());
        game.Host.Wait(0.5f);

        Assert.True(game.Active("Dialog") && !game.Active("ButtonCancel"));
        game.Click("Ok");
        Assert.False(game.Active("DialogPanel"));
    }

    [Fact]
    public void RateOpensTheStoreOrSaysThereIsNoConnection()
    {
        using var game = new GameSession();
        game.Click("Settings");
        game.Click("Rate");
        // Online, Rate opens the store url; offline it shows the no-connection dialog and opens
        // nothing, so the log holds one url.
        Assert.Contains("[open url] market://details?id=com.example.wordbubbles", game.Host.Log);
        Application.internetReachability = NetworkReachability.NotReachable;

        game.Click("Rate");

        Assert.Equal("No internet connection", Dialog.BodyText.text);
        Assert.Single(game.Host.Log, l => l.StartsWith("[open url]"));
    }

    [Fact]
    public void TheTutorialShowsThreeStepsOnce()
    {
        using var game = new GameSession();
        game.Click("Play");
        // Step 1 shows its blocks and selects only the first progress dot.
        Assert.True(game.Active("Step1_Block1_Tutorial") && game.Active("Block3_Tutorial"));
        Assert.True(game.Host.Find("Dot1").transform.Find("Selected").gameObject.activeSelf);
        Assert.False(game.Host.Find("Dot2").transform.Find("Selected").gameObject.activeSelf);
        game.Click("Next");
        Assert.True(game.Active("Step2_Block1_Tutorial") && !game.Active("Step1_Block1_Tutorial"));
        // A second into step 3 the hand demo starts: its line has four points and the hand moves
        // over the next 1.5 seconds.
        game.Click("Next");
        game.Host.Wait(1);
        var hand = TutorialManager.I.Hand;
        Assert.True(hand.activeSelf && TutorialManager.I.LineRenderer.gameObject.activeSelf);
        Assert.Equal(4, TutorialManager.I.LineRenderer.positionCount);
        var start = hand.transform.localPosition;
        game.Host.Wait(1.5f);
        Assert.NotEqual(start, hand.transform.localPosition);

        game.Click("Next");

        // Finishing marks the tutorial passed, lands on categories and hides step 3; a later Play
        // goes to categories without the tutorial.
        Assert.True(DataManager.I.GameDB.IsTutorialPassed);
        Assert.True(game.Active("CategoriesPanel") && !game.Active("TutorialWindow"));
        Assert.False(TutorialManager.I.Step3_Block1_Tutorial.activeSelf || TutorialManager.I.Block3_Tutorial.activeSelf);
        game.Click("Back");
        game.Click("Play");
        Assert.True(game.Active("CategoriesPanel") && !TutorialManager.I.IsTutorialActive);
    }

    [Fact]
    public void HelpShowsThreeStepsAndClosesBackToTheLevel()
    {
        using var game = new GameSession();
        game.OpenFirstLevel();

        // Help runs three steps and returns to the level; Escape inside help closes it too.
        game.Click("Help");

        Assert.True(game.Active("Step1_Block1_Help") && TutorialManager.I.IsTutorialActive);
        game.Click("Next");
        Assert.True(game.Active("Step2_Block2_Help"));
        game.Click("Next");
        Assert.True(game.Active("Step3_Block1_Help"));
        game.Click("Next");
        Assert.False(game.Active("TutorialWindow") || TutorialManager.I.IsTutorialActive);
        Assert.False(TutorialManager.I.Step3_Block1_Help.activeSelf || TutorialManager.I.Block3_Help.activeSelf);
        Assert.True(game.Active("GamePanel"));

        game.Click("Help");
        game.Host.PressEscape();
        game.Host.Wait(0.5f);
        Assert.False(game.Active("TutorialWindow") || TutorialManager.I.IsTutorialActive);
        Assert.True(game.Active("GamePanel"));
    }

    [Fact]
    public void TheSplashFadesInThenTheLobbyShowsThePirate()
    {
        using var game = new GameSession();
        var host = GameStart.Launch(game.Folder, game.Server.Url);
        // After one second the logo has faded in to an alpha between 0.2 and 0.3, and the UI
        // manager does not exist yet.
        host.Wait(1);
        var logo = host.Find("Logo").GetComponent<Image>();
        Assert.InRange(logo.color.a, 0.2f, 0.3f);
        Assert.Null(UiManager.I);

        Assert.True(host.StepUntil(() => UiManager.I != null));
        // The splash overlay is still present when the UI appears and is gone two seconds later.
        Assert.NotNull(host.Find("SplashOverlay"));
        host.Wait(2);

        Assert.Null(host.Find("SplashOverlay"));
        var bottom = host.Find("PirateBottom").GetComponent<RectTransform>().sizeDelta;
        // The pirate's bottom image is 1080 wide and keeps the ratio 744.3777 / 320.99 to two
        // decimals.
        Assert.Equal(1080, bottom.x);
        Assert.Equal(744.3777f / 320.99f, bottom.x / bottom.y, 2);
        var pirate = host.Find("PirateArmature").GetComponent<UnityArmatureComponent>();
        Assert.True(pirate.animation.isPlaying);
        // Opening the bank stops the pirate animation.
        host.Click("Bank");
        Assert.False(pirate.animation.isPlaying);
    }

    [Fact]
    public void EveryFifthTouchPointSpawnsAnEffectOutsideTheTutorial()
    {
        using var game = new GameSession();
        // Five touch points 100 units apart spawn one particle effect, gone after three seconds;
        // during the tutorial the same touches spawn none.
        var points = Enumerable.Range(0, 5).Select(i => new Vector2(200 + i * 100, 1000)).ToArray();
        game.Host.Touch(points);
        Assert.Single(game.Host.Find("Canvas").GetComponentsInChildren<ParticleSystem>());

        game.Host.Wait(3);
        Assert.Empty(game.Host.Find("Canvas").GetComponentsInChildren<ParticleSystem>());

        game.Click("Play");
        game.Host.Touch(points);
        Assert.Empty(game.Host.Find("Canvas").GetComponentsInChildren<ParticleSystem>());
    }
}
