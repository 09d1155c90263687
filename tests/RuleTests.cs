// The rules and branches that the features rest on: path search, doors and keys, ads, and the HUD.
using BrinoTra;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void PathSearch_BlockedBothWaysAndLadderUpAndDown()
    {
        // From the start cell, (8, 1) is unreachable, so the hero does not move.
        Run("click 1 ClickMe", "tap 8 1", "wait 1");
        Assert.Equal("You can't go there", Find("Info").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(new Vector3Int(1, 1, 0), HeroCell());

        // Reaching (2, 3) needs the ladder up, and going on to (5, 1) needs a ladder down.
        Run("tap 2 3", "wait 2");
        Assert.Equal(new Vector3Int(2, 3, 0), HeroCell());
        Run("tap 5 1", "wait 2");
        Assert.Equal(new Vector3Int(5, 1, 0), HeroCell());
    }

    [Fact]
    public void PathSearch_DoorNeedsAKeyOfItsOwnColour()
    {
        Run("click 1 ClickMe");
        // Any key is not enough: a blue key leaves the red door at (6, 1) locked.
        LevelManager.instance.GetKey(KEY_TYPE.BLUE);
        Run("tap 6 1", "wait 1");
        Assert.Equal("The door is locked", Find("Info").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(new Vector3Int(1, 1, 0), HeroCell());
    }

    [Fact]
    public void CanOpenDoor_ChecksOrSpendsAKey()
    {
        Run("click 1 ClickMe");
        LevelManager level = LevelManager.instance;
        LockDoorControl door = level.GetDoor(new Vector3Int(6, 1, 0));
        // Without spend, CanOpenDoor only checks: the key count stays 1 and the door is still
        // found.
        Assert.False(level.CanOpenDoor(door));

        level.GetKey(KEY_TYPE.RED);
        Assert.True(level.CanOpenDoor(door));
        Assert.Equal(1, level.keyHave[0].amount);
        Assert.Same(door, level.GetDoor(door.gridPos));

        // With spend set, the key count drops from 1 to 0 and the door leaves the GetDoor lookup,
        // so the next check fails.
        Assert.True(level.CanOpenDoor(door, true));
        Assert.Equal(0, level.keyHave[0].amount);
        Assert.Null(level.GetDoor(door.gridPos));
        Assert.False(level.CanOpenDoor(door));
    }

    [Fact]
    public void DeathInterstitial_OnEverySecondDeath()
    {
        // Deaths are counted, so calls 1, 2 and 3 give 0, 1 and 1 ads, with an ad only on the
        // second.
        AdsManager.instance.ShowInterstitialOnDeath();
        Assert.Equal(0, Count("Google interstitial shown"));
        AdsManager.instance.ShowInterstitialOnDeath();
        Assert.Equal(1, Count("Google interstitial shown"));
        AdsManager.instance.ShowInterstitialOnDeath();
        Assert.Equal(1, Count("Google interstitial shown"));
    }

    [Fact]
    public void Interstitials_FallBackToStartAppWhenNoneIsLoaded()
    {
        // With no Google interstitial loaded, the direct call and the second death call each show
        // StartApp, for 2 in total, while the first death call shows nothing.
        GoogleMobileAds.Api.AdRequest.noFill = true;
        AdsManager.instance.RequestInterstitial();
        AdsManager.instance.ShowInterstitial();
        AdsManager.instance.ShowInterstitialOnDeath();
        AdsManager.instance.ShowInterstitialOnDeath();
        Assert.Equal(2, Count("StartApp ad shown"));
        Assert.Equal(0, Count("Google interstitial shown"));
    }

    [Fact]
    public void BannerFallback_KeepsTheTopPosition()
    {
        GoogleMobileAds.Api.AdRequest.noFill = true;
        // The StartApp banner added after a failed Google load keeps the Top position.
        AdsManager.instance.bannerPosition = GoogleMobileAds.Api.AdPosition.Top;
        AdsManager.instance.RequestBanner();
        Assert.Equal(1, Count("StartApp banner added at TOP"));
    }

    [Fact]
    public void UseItem_HidesOnlyTheFirstOfItsTypeAndGetItemReusesIt()
    {
        Run("click 1 ClickMe");
        UIManager ui = UIManager.instance;
        Sprite sprite = new Sprite();
        ui.GetItem(KEY_TYPE.RED, sprite);
        ui.GetItem(KEY_TYPE.RED, sprite);
        GameObject first = Find("Item(Clone)");
        // Of the two red items, UseItem hides only the first, and the second still shows red.
        ui.UseItem(KEY_TYPE.RED);
        Assert.False(first.activeInHierarchy);
        Assert.Equal(KEY_TYPE.RED, Find("Item(Clone)").GetComponent<UIItem>().type);

        // GetItem reuses the hidden object and gives it the new type instead of adding another.
        ui.GetItem(KEY_TYPE.COIN, sprite);
        Assert.True(first.activeInHierarchy);
        Assert.Equal(KEY_TYPE.COIN, first.GetComponent<UIItem>().type);
    }

    [Fact]
    public void ShowInfo_RestartsItsTwoSeconds()
    {
        Run("click 1 ClickMe");
        UIManager.instance.ShowInfo("first");
        Run("wait 1");
        // The second text, shown at t = 1, restarts the timer, so it lasts until t = 3: it is
        // still there at 2.5 and gone at 3.1.
        UIManager.instance.ShowInfo("second");
        Run("wait 1.5");
        Assert.Equal("second", Find("Info").GetComponent<TMPro.TMP_Text>().text);
        Run("wait 0.6");
        Assert.Null(Find("Info"));
    }
}
