/*
 * Checks the main menu through the Game helpers: each test sets saved keys such as Money, lock
 * flags or reward times, opens the menu, presses menu methods or console commands, then reads
 * panels, texts, saved keys and the log. Model browsing and buying, the reward ad and its timer,
 * settings, the store with its purchase outcomes, social prompts and links, quitting and the idle
 * demo are covered. Keys saved during a test stay in place when the menu is opened again, so a
 * second Menu call checks what is remembered.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Jobs 1 to 11 of the main menu, then the rules under them.</summary>
public class MenuTests : Game
{
    /// <summary>Presses the reward ad until the first-start reward, due at once, is paid.</summary>
    static void WatchAdWhenReady()
    {
        // The loop stops as soon as the money text changes, or after 100 tries of 10 ms each,
        // about one second of wall-clock time.
        string sBefore = Text("Money_Txt");
        for (int i = 0; i < 100 && Text("Money_Txt") == sBefore; i++)
        {
            // The sleep lets real time pass between tries, and a frame runs before each press so
            // the menu can update.
            Thread.Sleep(10);
            Frames(1);
            Press("ShowRewardAd");
        }
    }

    [Fact]
    public void FirstStartShowsDisclaimerAndTipThenRemembersMoney()
    {
        Menu();
        // With no saved keys the disclaimer, the money tip and the Fly button all show, and the
        // first model is selected.
        Assert.True(On("Disclaimer") && On("MoneyTut") && On("Fly"));
        Assert.False(On("Lock"));
        Assert.True(PlayerPrefs.HasKey("ActvObj"));
        Assert.Equal("Trainer", Text("ModelName_Txt"));
        Press("DestroyObj");
        Assert.False(On("Disclaimer"));
        Assert.Equal(0, PlayerPrefs.GetInt("Money"));
        // Money starts at 0; the first reward is expected to be 25, the same-day amount.
        WatchAdWhenReady();
        Assert.Equal("25", Text("Money_Txt"));
        // Reopening keeps the disclaimer closed and the 25 coins, because both are saved keys.
        Menu();
        Assert.False(On("Disclaimer"));
        Assert.Equal("25", Text("Money_Txt"));
    }

    [Fact]
    public void BrowsingWrapsRoundAndShowsEachModel()
    {
        Menu();
        Press("NextModel");
        Assert.Equal("Quad", Text("ModelName_Txt"));
        // Specs read as price, size and motor count; model 1 is locked and needs buying.
        Assert.Equal("100 | 250 mm | 4 motors", Text("ModelSpecs_Txt"));
        Assert.True(On("Lock") && On("Buy") && !On("Fly") && !On("Promo"));
        Press("NextModel");
        Assert.True(On("Promo"));
        // Five models: index 4 is unfinished, with no lock, buy or fly button, and one more press
        // wraps to index 0.
        Press("NextModel");
        Press("NextModel");
        Assert.Equal("WORK IN PROGRESS...", Text("ModelSpecs_Txt"));
        Assert.False(On("Lock") || On("Buy") || On("Fly"));
        Press("NextModel");
        Assert.Equal("Trainer", Text("ModelName_Txt"));
        // Going back from index 0 wraps to index 4, whose name is "!?!?!?".
        Press("PrevModel");
        Assert.Equal("!?!?!?", Text("ModelName_Txt"));
    }

    [Fact]
    public void MenuCameraEasesToTheModelAndFollowsADragInTheMiddle()
    {
        Menu();
        Press("NextModel");
        // After 90 frames the camera has eased to 30 degrees and looks at the point (0, 0.2, 0).
        Frames(90);
        Camera cam = Find<Camera>();
        Assert.Equal(30f, cam.fieldOfView, 0);
        Assert.True(Vector3.Angle(cam.transform.forward, new Vector3(0, 0.2f, 0) - cam.transform.position) < 0.5f);
        Vector3 vtBefore = cam.transform.position;
        // A drag from the middle orbits the camera by more than 10 degrees while its height stays
        // at 0.6.
        Run("touch 0 640 360");
        Run("move 0 740 240");
        Frames(1);
        Assert.Equal(0.6f, cam.transform.position.y, 3);
        Assert.True(Vector3.Angle(vtBefore, cam.transform.position) > 10f);
        Run("lift 0");
        // A drag near the corner leaves the height at 0.6 as well.
        Run("touch 1 50 50");
        Run("move 1 50 10");
        Frames(1);
        Assert.Equal(0.6f, cam.transform.position.y, 3);
    }

    [Fact]
    public void BuyingTakesThePriceAndUnlocksOrAsksForCoins()
    {
        PlayerPrefs.SetInt("Money", 150);
        Menu();
        Press("NextModel");
        // 150 less 100 leaves 50 and saves 1lock as 1, so model 1 becomes flyable.
        Press("BuyCurrPlaneBtn");
        Assert.Equal("50", Text("Money_Txt"));
        Assert.Equal(1, PlayerPrefs.GetInt("1lock"));
        Assert.True(On("Fly") && !On("Buy") && !On("Lock"));
        Press("NextModel");
        // Model 2 with 50 coins opens the NoCoins panel and leaves the money as it was.
        Press("BuyCurrPlaneBtn");
        Assert.True(On("NoCoins"));
        Assert.Equal(50, PlayerPrefs.GetInt("Money"));
    }

    [Fact]
    public void FlyNowLoadsTheFlightWithAnUnlockedModelOnly()
    {
        PlayerPrefs.SetInt("1lock", 1);
        Menu();
        Press("ModelSelectMenu");
        // The select panel opens showing Scout; from here FlyNow is expected to leave the menu
        // loaded.
        Assert.True(On("SelectModel") && !On("Main"));
        Assert.Equal("Scout", Text("ModelName_Txt"));
        Press("FlyNow");
        Frames(1);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Press("ModelSelectMenu");
        Assert.True(On("Main") && !On("SelectModel"));
        Assert.Equal("Trainer", Text("ModelName_Txt"));
        Press("NextModel");
        // Back on the main panel, the Quad bought through 1lock flies: its index is saved as
        // ActvObj and it spawns in the flight.
        Press("FlyNow");
        Frames(2);
        Assert.Equal(1, PlayerPrefs.GetInt("ActvObj"));
        Assert.Equal("Quad", Body.GetComponentInParent<ModelSettings>().modelName);
    }

    /// <summary>
    /// Columns are days since the last reward, an hour offset on the saved time of day, and the
    /// expected countdown; the patterns allow a second of slack. A reward half an hour ahead today
    /// leaves 2 - 0.5 = 1.5 h; one 23 h ahead yesterday leaves 1 h; two days ago leaves nothing.
    /// </summary>
    [Theory]
    [InlineData(0, -0.5, "^1:(29:5\\d|30:00)$")]
    [InlineData(1, 23.0, "^(0:59:5\\d|1:00:00)$")]
    [InlineData(2, 0.0, "^0:00:00$")]
    public void RewardTimerCountsDownAcrossDays(int iDaysAgo, double dHourOffset, string sPattern)
    {
        PlayerPrefs.SetInt("Money", 10);
        // LastRewardTime is saved as hours of the day and LRDay as the day of the year, so the
        // timer reads both together.
        PlayerPrefs.SetFloat("LastRewardTime", (float)(DateTime.Now.TimeOfDay.TotalHours + dHourOffset));
        PlayerPrefs.SetInt("LRDay", DateTime.Now.DayOfYear - iDaysAgo);
        Menu();
        Frames(1);
        Assert.Matches(sPattern, Text("RewardTime_Txt"));
    }

    [Fact]
    public void RewardAdPaysFullOnANewDayThenWaitsAgain()
    {
        PlayerPrefs.SetInt("Money", 10);
        PlayerPrefs.SetInt("LRDay", DateTime.Now.DayOfYear - 2);
        Menu();
        MenuManager mm = Find<MenuManager>();
        Frames(1);
        // The reward button's alpha is expected to change while the ad is ready.
        float fAlpha = mm.imRAd.color.a;
        Frames(5);
        Assert.NotEqual(fAlpha, mm.imRAd.color.a);
        // On a new day the reward is 50, so 10 becomes 60 and the timer restarts at two hours.
        Press("ShowRewardAd");
        Assert.Equal("60", Text("Money_Txt"));
        Frames(1);
        Assert.Matches("^(1:59:5\\d|2:00:00)$", Text("RewardTime_Txt"));
        // A second press while waiting pays nothing, but calling OnAdComplete directly adds its
        // amount, 7 here.
        Press("ShowRewardAd");
        Assert.Equal(60, PlayerPrefs.GetInt("Money"));
        Press("OnAdComplete", 7);
        Assert.Equal(67, PlayerPrefs.GetInt("Money"));
    }

    [Fact]
    public void RewardOnTheSameDayIsHalf()
    {
        Menu();
        WatchAdWhenReady();
        // Opening the menu on its first day and watching the ad gives half of 50.
        Assert.Equal(25, PlayerPrefs.GetInt("Money"));
    }

    [Fact]
    public void SettingsApplyAndAreRestoredNextTime()
    {
        Menu();
        // Defaults before any change: quality Medium and stick mode 2.
        Assert.Equal("Quality Level: Medium", Text("Quality_Txt"));
        Assert.Equal("Mode: 2", Text("Mode_Txt"));
        Press("SettingsMenu");
        Assert.True(On("SettingsPanel") && !On("Main"));
        // Opening settings stops time; the three tabs each show alone.
        Assert.Equal(0f, Time.timeScale);
        Press("Cntrl");
        Assert.True(On("Controls") && !On("General") && !On("Display"));
        Press("Dsply");
        Assert.True(On("Display") && !On("Controls"));
        Press("Gnrl");
        Assert.True(On("General") && !On("Display"));
        Press("ChangeSolverIterations", 10);
        Press("ChangeMode", 3);
        Press("DetailDensity", 0.5);
        Press("VeiwDist", 500);
        Press("ChangeQuality", 0);
        Press("Volume", 0.3);
        Assert.Equal(0.3f, AudioListener.volume);
        Assert.Equal(10, Physics.defaultSolverVelocityIterations);
        Assert.Equal(0.5f, Find<Terrain>().detailObjectDensity);
        Assert.Equal("Grass/Trees Density: 0.500", Text("DetailDensity_Txt"));
        Assert.Equal("Veiw Distance: 500 m", Text("ViewDist_Txt"));
        // The screen width stays 640 after the quality changes.
        Assert.Equal(640, Screen.width);
        Press("SettingsMenu");
        Assert.Equal(1f, Time.timeScale);
        // Solver iterations are overwritten before reopening, so the expected 10 must come from
        // the saved setting.
        Physics.defaultSolverIterations = 6;
        Menu();
        Settings settings = Find<Settings>();
        Assert.Equal(10, Physics.defaultSolverIterations);
        Assert.Equal(3f, settings.slMode.value);
        Assert.Equal("Mode: 3", Text("Mode_Txt"));
        Assert.Equal("Quality Level: Very Low", Text("Quality_Txt"));
        Assert.Equal(640, Screen.width);
    }

    [Fact]
    public void StoreBuysGoThroughTheBillingStandInThatAnswersUnpaid()
    {
        Menu();
        Press("OCStore");
        Assert.True(On("Store"));
        // The console's buy returns an empty reply; the button answers PaymentDeclined, which the
        // failure panel shows, and no coins are added.
        Assert.Equal("", Run("buy cash_250"));
        Assert.True(On("PurchaseFailed"));
        Assert.Equal("PaymentDeclined", Text("Failed_Txt"));
        Assert.Equal(0, PlayerPrefs.GetInt("Money"));
        Press("OpenCloseStore");
        Assert.False(On("Store"));
    }

    /// <summary>
    /// Each pack id pays its own amount, and an id with no pack pays 0; every completed purchase
    /// also saves removeAds.
    /// </summary>
    [Theory]
    [InlineData("cash_250", 250)]
    [InlineData("cash_500", 500)]
    [InlineData("cash_1000", 1000)]
    [InlineData("cash_10000", 10000)]
    [InlineData("cash_unknown", 0)]
    public void CompletedPurchasePaysItsPackAndClosesTheStore(string sId, int iCash)
    {
        Menu();
        Press("OCStore");
        Find<StoreManager>().OnPurchaseCompleted(new Product(sId));
        Assert.Equal(iCash, PlayerPrefs.GetInt("Money"));
        Assert.True(PlayerPrefs.HasKey("removeAds"));
        // The store stays open through 20 frames and is closed by 40, when the Congrats panel
        // shows.
        Frames(20);
        Assert.True(On("Store"));
        Frames(20);
        Assert.False(On("Store"));
        Assert.True(On("Congrats"));
        // N0 with the invariant culture set in Game puts thousands separators in, so 10000 reads
        // "10,000 !".
        Assert.Equal(iCash.ToString("N0") + " !", Text("Congrats_Txt"));
    }

    [Fact]
    public void SocialLinksOpenAndKeysCanBeCleared()
    {
        PlayerPrefs.SetInt("Money", 82);
        Menu();
        // 82 coins brings up the like prompt; each link button is expected to write an OpenURL
        // line to the log.
        Assert.True(On("AskLike"));
        Press("RateButton");
        Press("FBButton");
        Press("GPlusButton");
        Assert.Contains("OpenURL market://details?id=com.example.rcflight", Log);
        Assert.Contains("OpenURL fb://page/example", Log);
        Assert.Contains("OpenURL https://example.com/social/rcflight", Log);
        Assert.Contains("OpenURL https://example.com/plus/rcflight", Log);
        Press("OpenCloseObj", "Store");
        Assert.True(On("Store"));
        // After the link presses and reopening, the like prompt stays hidden.
        Menu();
        Assert.False(On("AskLike"));
        Press("DeleteAllKeys");
        Assert.False(PlayerPrefs.HasKey("Money"));
    }

    /// <summary>
    /// 81 coins hides the like prompt and 82 shows it.
    /// </summary>
    [Theory]
    [InlineData(81, false)]
    [InlineData(82, true)]
    public void LikePromptOnlyAbove81Coins(int iMoney, bool bShown)
    {
        PlayerPrefs.SetInt("Money", iMoney);
        Menu();
        Assert.Equal(bShown, On("AskLike"));
    }

    [Fact]
    public void LikingThePageGivesThePromoModelOnce()
    {
        PlayerPrefs.SetInt("Money", 40);
        Menu();
        // Liking is not rewarded after 80 frames but is by 100: 2lock is saved as 1 and the coins
        // are unchanged.
        Press("OnFB");
        Frames(80);
        Assert.False(PlayerPrefs.HasKey("LikedFB"));
        Frames(20);
        Assert.Equal(1, PlayerPrefs.GetInt("2lock"));
        Assert.Equal(40, PlayerPrefs.GetInt("Money"));
        PlayerPrefs.SetInt("2lock", 0);
        // With LikedFB now saved, a second like leaves 2lock at 0.
        Press("OnFB");
        Frames(100);
        Assert.Equal(0, PlayerPrefs.GetInt("2lock"));
    }

    [Fact]
    public void QuitReportsTheMoneyGained()
    {
        PlayerPrefs.SetInt("Money", 10);
        Menu();
        // The 5 coins from the ad must survive a flight and return, and then appear on the
        // analytics line as the tracker's field name and value.
        Press("OnAdComplete", 5);
        Press("FlyNow");
        Frames(2);
        Press("ToMenu");
        Frames(2);
        Press("QuitGame");
        Assert.Contains("Analytics event MoneyGain iMoneyGain=5", Log);
        // QuitGame is expected to stop the engine.
        Assert.False(EngineHost.running);
    }

    [Fact]
    public void VersionTextNamesTheApplicationVersion()
    {
        Menu();
        Assert.Equal("V " + Application.version, Text("Version_Txt"));
    }

    [Fact]
    public void MenuDemoWigglesTheSticksForAboutThreeSeconds()
    {
        Menu();
        // The menu model is held with a drag of 5 while the demo wiggles the sticks; throttle
        // stays at -0.999.
        Assert.Equal(5f, Body.drag);
        Frames(10);
        Assert.Equal(-0.999f, Receiver.fInC3);
        Assert.NotEqual(0f, Part<HingeJoint>("AileronL").spring.targetPosition);
        Frames(180);
        Assert.Equal(new[] { 0f, 0f, -0.999f, 0f }, Channels);
        // The demo ends within 190 frames, and the servos reach 0 a few frames after the channels.
        Frames(5);
        Assert.Equal(0f, Part<HingeJoint>("AileronL").spring.targetPosition);
    }

    /// <summary>
    /// Columns are money, models to browse past, whether it is bought, and whether NoCoins shows:
    /// 99 is one short of 100, and model 4 is unfinished, so neither happens even with 1000.
    /// </summary>
    [Theory]
    [InlineData(150, 1, true, false)]
    [InlineData(99, 1, false, true)]
    [InlineData(1000, 4, false, false)]
    public void BuyingNeedsCoinsAndAFinishedModel(int iMoney, int iModel, bool bBought, bool bNoCoins)
    {
        PlayerPrefs.SetInt("Money", iMoney);
        Menu();
        for (int i = 0; i < iModel; i++) Press("NextModel");
        Press("BuyCurrPlaneBtn");
        Assert.Equal(bBought, PlayerPrefs.GetInt(iModel + "lock") == 1);
        Assert.Equal(bNoCoins, On("NoCoins"));
    }

    /// <summary>
    /// The tip shows for 16 to 79 coins and only while AskMoney is unsaved.
    /// </summary>
    [Theory]
    [InlineData(15, false, false)]
    [InlineData(16, false, true)]
    [InlineData(80, false, false)]
    [InlineData(50, true, false)]
    public void MoneyTipOnlyFor16To79CoinsOnce(int iMoney, bool bAskedBefore, bool bShown)
    {
        PlayerPrefs.SetInt("Money", iMoney);
        if (bAskedBefore) PlayerPrefs.SetInt("AskMoney", 1);
        Menu();
        Assert.Equal(bShown, On("MoneyTut"));
    }
}
