// One test for each feature of the game, driven through the start's commands.
using System.Linq;
using BrinoTra;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FeatureTests : GameTest
{
    [Fact]
    public void Start_LoadsHomeStartsAdsAndKeepsGameManager()
    {
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.True(Count("Google banner shown at Bottom") > 0);
        Assert.True(AdsManager.instance.isInterstitialReady && AdsManager.instance.isRewardReady);
        Assert.Equal(1, Count("StartApp splash shown"));
        // The prefs start empty, yet the first stage and the first level button show no lock.
        Assert.False(Find("Stage1").GetComponent<HomeLevelControl>().isLock);
        Assert.False(Find("1").GetComponent<LevelButton>().imgLock.activeInHierarchy);

        GameManager first = GameManager.instance;
        // Going back Home must reuse the GameManager that was kept across loads rather than add a
        // second one, which the next two asserts check.
        Run("click 1 ClickMe", "click UIManager ChangeScene Home");
        Assert.Same(first, GameManager.instance);
        Assert.Single(Engine.Active, o => o.name == "GameManager");

        // Both flags are set before NextStart, which keeps the prefs, so the new run must read
        // them back as muted.
        PlayerPrefs.SetInt("BGM", 1);
        PlayerPrefs.SetInt("SFX", 1);
        NextStart();
        Assert.True(GameManager.instance.BGM.mute && GameManager.instance.muteSFX);
    }

    [Fact]
    public void Gdpr_ShowsUntilAgreedAndStaysHiddenAfter()
    {
        Assert.NotNull(Find("GDPR"));
        // Agreeing is stored in the prefs, so the notice stays hidden after the restart as well.
        Run("click GDPR Agree");
        Assert.Null(Find("GDPR"));
        NextStart();
        Assert.Null(Find("GDPR"));
    }

    [Fact]
    public void LevelSelect_LockedDoesNothingUnlockedShowsAdClicksAndLoads()
    {
        // The click source is captured while Home is loaded, so that the same source can still be
        // checked after Level 1 replaces Home.
        AudioSource click = HomeManager.instance.audio;
        // Level 2 is locked on empty prefs, so the click must change nothing: the scene, the ad
        // count and the click sound all stay as they were.
        Run("click 2 ClickMe");
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.Equal(0, Count("Google interstitial shown"));
        Assert.False(click.isPlaying);

        Run("click 1 ClickMe");
        Assert.Equal(1, Count("Google interstitial shown"));
        Assert.True(click.isPlaying);
        Assert.Equal("Level 1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StageUnlock_OnlyWhenTheRewardIsEarned()
    {
        // The first load fails, as when offline at startup; a later load is tried again.
        GoogleMobileAds.Api.AdRequest.noFill = true;
        NextStart();
        GoogleMobileAds.Api.AdRequest.noFill = false;
        Run("click Stage2 UnlockLevel");
        Assert.Equal(0, Count("Google rewarded video shown"));
        // The test expects the earlier click to show nothing and the next click after this wait to
        // show the video, so the wait is what lets the retried load finish.
        Run("wait 10");

        HomeLevelControl stage = Find("Stage2").GetComponent<HomeLevelControl>();
        // The video plays, but earnReward is still false, so the stage stays locked and no unlock
        // key is written.
        Run("click Stage2 UnlockLevel");
        Assert.Equal(1, Count("Google rewarded video shown"));
        Assert.True(stage.isLock && stage.objLock.activeInHierarchy);
        Assert.Equal(0, PlayerPrefs.GetInt("UNLOCK_STAGE_LEVEL_2"));

        // With the reward earned, the same click unlocks stage 2 and also writes the unlock for
        // level 3.
        GoogleMobileAds.Api.RewardBasedVideoAd.earnReward = true;
        Run("click Stage2 UnlockLevel");
        Assert.False(stage.isLock || stage.objLock.activeInHierarchy);
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCK_STAGE_LEVEL_2"));
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCK_LEVEL_3"));
    }

    [Fact]
    public void Settings_ToggleAreRememberedAndMuteTheClick()
    {
        Run("click HomeManager MuteBGM", "click HomeManager MuteSFX");
        Assert.True(GameManager.instance.BGM.mute && GameManager.instance.muteSFX);
        Assert.True(HomeManager.instance.audio.mute);
        // Each pref holds 0 or 1, so the bitwise AND is 1 only when both are 1; for example, 1 & 0
        // gives 0.
        Assert.Equal(1, PlayerPrefs.GetInt("BGM") & PlayerPrefs.GetInt("SFX"));

        Run("click HomeManager MuteSFX");
        Assert.False(HomeManager.instance.audio.mute);
        Assert.Equal(0, PlayerPrefs.GetInt("SFX"));
    }

    [Fact]
    public void Rate_OpensTheStorePageOfThisApp()
    {
        Run("click HomeManager Rate");
        // The store address is built from Application.identifier, so it follows the package name.
        Assert.Equal(1, Count("Open URL: https://play.google.com/store/apps/details?id=" + Application.identifier));
    }

    [Fact]
    public void Share_SharesTheShareText()
    {
        Run("click HomeManager Share");
        Assert.Equal(1, Count("Shared: " + GameManager.instance.shareText));
    }

    [Fact]
    public void ChooseChar_SpawnsThatHeroInTheNextLevel()
    {
        Run("click HomeManager ChooseChar 1", "click 1 ClickMe");
        // Choosing character 1 on Home decides which hero prefab Level 1 spawns.
        Assert.Equal("Hero1(Clone)", Hero().name);
    }

    [Fact]
    public void MoveContent_SlidesTheLevelList()
    {
        Run("click HomeManager MoveContent 300", "wait 1");
        // Vector2 == compares within a small tolerance, so a slide that ends a hair off 300 still
        // passes.
        Assert.True(HomeManager.instance.levelContent.anchoredPosition == new Vector2(0, 300));
    }

    [Fact]
    public void ExitGame_EndsTheRun()
    {
        Run("click HomeManager ExitGame");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void LevelStart_HeroAtStartBannerHiddenNumberShown()
    {
        Run("click 1 ClickMe");
        // HeroCell floors the position, so a hero standing at (1.5, 1.5) is in cell (1, 1).
        Assert.Equal(new Vector3Int(1, 1, 0), HeroCell());
        Assert.Equal(1, Count("Google banner hidden"));
        Assert.Equal("1", Find("LevelText").GetComponent<TMPro.TMP_Text>().text);
    }

    [Fact]
    public void Tap_WalksThePathOrSaysItCannot()
    {
        Run("click 1 ClickMe", "tap 2 1", "wait 1");
        Assert.Equal(new Vector3Int(2, 1, 0), HeroCell());
        Assert.True(LevelManager.instance.pointer.isPlaying);
        // The pointer sits at the centre of the tapped cell: cell (2, 1) gives (2 + 0.5, 1 + 0.5,
        // 0) = (2.5, 1.5, 0).
        Assert.Equal(new Vector3(2.5f, 1.5f, 0), LevelManager.instance.pointer.transform.position);

        Run("tap 0 1");
        Assert.Equal("You can't go there", Find("Info").GetComponent<TMPro.TMP_Text>().text);
    }

    [Fact]
    public void Coins_CountOnceAndShowAnItem()
    {
        // The route runs along row 3 to (1, 3) and back to (5, 3), yet only one coin is counted
        // and only one coin item is shown.
        Run("click 1 ClickMe", "tap 3 3", "wait 2", "tap 1 3", "wait 1", "tap 5 3", "wait 1");
        Assert.Equal(new Vector3Int(5, 3, 0), HeroCell());
        Assert.Equal(1, LevelManager.instance.coinGet);
        Assert.Single(Engine.Active, o => o.GetComponent<UIItem>() && o.GetComponent<UIItem>().type == KEY_TYPE.COIN);
    }

    [Fact]
    public void KeysAndDoors_LockedWithoutKeyOpenedAndClearedWithIt()
    {
        // Without a key, the door at (6, 1) stops the walk before it starts, and the hero stays at
        // the start cell.
        Run("click 1 ClickMe", "tap 6 1", "wait 0.5");
        Assert.Equal("The door is locked", Find("Info").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(new Vector3Int(1, 1, 0), HeroCell());

        Run("tap 3 1", "wait 1");
        Assert.Equal(1, LevelManager.instance.keyHave.Single(k => k.type == KEY_TYPE.RED).amount);
        Assert.Equal(KEY_TYPE.RED, Find("Item(Clone)").GetComponent<UIItem>().type);

        // Passing the door spends the key, removes its HUD item and deletes both the door object
        // and its tile.
        Run("tap 6 1", "wait 1");
        Assert.Equal(new Vector3Int(6, 1, 0), HeroCell());
        Assert.Equal(0, LevelManager.instance.keyHave[0].amount);
        Assert.Null(Find("Item(Clone)"));
        Assert.Null(Find("DoorLock"));
        Assert.False(LevelManager.instance.doorMap.HasTile(new Vector3Int(6, 1, 0)));

        // With the door gone, the hero can walk back through cell (6, 1) both ways.
        Run("tap 8 1", "wait 1", "tap 5 1", "wait 1");
        Assert.Equal(new Vector3Int(5, 1, 0), HeroCell());

        // Two keys of one colour open two doors, and each door hides its own key item.
        Run("click UIManager ChangeScene Level 3", "tap 6 1", "wait 1", "tap 7 1", "wait 1", "tap 8 1", "wait 1");
        // Both blue doors were passed, so both blue keys were spent and no blue item is left on
        // the HUD.
        Assert.Equal(new Vector3Int(8, 1, 0), HeroCell());
        Assert.DoesNotContain(Engine.Active, o => o.GetComponent<UIItem>() && o.GetComponent<UIItem>().type == KEY_TYPE.BLUE);
    }

    [Fact]
    public void Trap_CyclesAndKillsWhenOn()
    {
        // After half a second the trap is still off; about 1.1 s in, it is on and the hero is
        // caught.
        Run("click HomeManager ChangeScene Level 2", "tap 4 3", "wait 0.5");
        TimerTrap trap = Find("Trap").GetComponent<TimerTrap>();
        Assert.False(trap.isActive || Find("LosePop"));

        Run("wait 0.6");
        Assert.True(trap.isActive && trap.trapParticle.isPlaying);
        // The hero dies at once, while the lose popup is expected only after a further 1.5 s, by
        // which time the trap has turned off again.
        Assert.False(LevelManager.instance.isPlay);
        Assert.Null(Find("LosePop"));
        Run("wait 1.5");
        Assert.NotNull(Find("LosePop"));
        Assert.False(trap.isActive);
    }

    [Fact]
    public void Enemy_KillsOnTouch()
    {
        Run("click HomeManager ChangeScene Level 2", "tap 7 1", "wait 1.5");
        Assert.Equal(new Vector3Int(7, 1, 0), HeroCell());
        // Touching the enemy at (7, 1) ends play even though the walk reached that cell.
        Assert.False(LevelManager.instance.isPlay);

        // Once play has ended, taps no longer move the hero, and the lose popup appears.
        Run("tap 5 1", "wait 1.5");
        Assert.Equal(new Vector3Int(7, 1, 0), HeroCell());
        Assert.NotNull(Find("LosePop"));
    }

    [Fact]
    public void Win_ShowsStarsUnlocksNextLevelAndShowsAnAd()
    {
        Run("click 1 ClickMe", "tap 3 1", "wait 0.5", "tap 6 1", "wait 1", "tap 8 1", "wait 1", "tap 6 3", "wait 1");
        Assert.Equal(new Vector3Int(6, 3, 0), HeroCell());
        Assert.Equal(1, PlayerPrefs.GetInt("UNLOCK_LEVEL_2"));
        // One interstitial comes from the level-select click and the second from the win.
        Assert.Equal(2, Count("Google interstitial shown"));
        // The win popup is expected only after this delay, not at the moment of the win.
        Run("wait 1.5");
        Assert.NotNull(Find("WinPop"));
        // One coin of two: 3 / 2 rounds down to one star.
        Assert.True(Find("Star1").GetComponent<DG.Tweening.DOTweenAnimation>().isPlaying);
        Assert.False(Find("Star2").GetComponent<DG.Tweening.DOTweenAnimation>().isPlaying);
    }

    [Fact]
    public void LevelHud_PauseResumeRestartNextHomeAndInfo()
    {
        Run("click 1 ClickMe", "click UIManager Pause", "tap 2 1", "wait 1");
        // Pausing sets the time scale to 0, so the tapped walk does not advance and the hero stays
        // at its start position.
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Find("PausePop"));
        Assert.Equal(new Vector3(1.5f, 1.5f, 0), Hero().transform.position);

        Run("click UIManager Resume", "wait 1");
        Assert.Null(Find("PausePop"));
        Assert.Equal(new Vector3Int(2, 1, 0), HeroCell());

        Run("click UIManager Restart");
        Assert.Equal(new Vector3Int(1, 1, 0), HeroCell());
        // The info text lasts two seconds: it is still there at 1.9 s and gone at 2.1 s.
        Run("tap 0 1", "wait 1.9");
        Assert.NotNull(Find("Info"));
        Run("wait 0.2");
        Assert.Null(Find("Info"));

        Run("click UIManager NextLevel");
        Assert.Equal("Level 2", SceneManager.GetActiveScene().name);
        Run("click UIManager ChangeScene Home");
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BannerFallback_StartAppBannerWhenGoogleFailsAndBothHidden()
    {
        // With no Google fill, Home's banner request falls back to a StartApp banner at the
        // bottom.
        GoogleMobileAds.Api.AdRequest.noFill = true;
        Run("click HomeManager ChangeScene Home");
        Assert.Equal(1, Count("StartApp banner added at BOTTOM"));
        // Entering a level removes the StartApp banner and hides the Google banner, one of each.
        Run("click 1 ClickMe");
        Assert.Equal(1, Count("StartApp banner removed"));
        Assert.Equal(1, Count("Google banner hidden"));
    }
}
