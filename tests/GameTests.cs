/*
 * Each test gets a fresh instance, so the constructor points PlayerPrefs at a new temporary file,
 * sends console output into log, fixes culture, editor mode, connection and ad loading, and builds
 * a new Scene whose first frame has already run. Play clears the log, sends its commands through
 * Scene.Do and returns the screen after the last one, so each assertion on the log sees only that
 * Play's output. Input, time, ads and application settings are kept in statics, which is why
 * parallel runs are turned off for the assembly. Dispose deletes the temporary file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the scene that example/ builds, on the device in English, with its own PlayerPrefs file, and
/// reads the screen, the saved values and what the stand-ins printed.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// A downward push: 600 pixels from y 1400 to y 800 in 0.25 s, which SwipeManager reads as Down
    /// at 2400 pixels per second.
    /// </summary>
    private const string Push = "swipe 540 1400 540 800 0.25";
    private readonly StringWriter log = new StringWriter();
    /// <summary>
    /// A new file per test, so a value saved in one test is never read by another.
    /// </summary>
    private readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
    private Scene scene;

    public GameTests()
    {
        // Setting the path reads the file at once, so it comes before anything reads PlayerPrefs.
        PlayerPrefs.path = prefs;
        // Redirected before the Scene is built, so what its first frame prints lands in log.
        Console.SetOut(log);
        // Application.systemLanguage reads the UI culture, so en-US gives the English texts these
        // tests expect.
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        Application.isEditor = false;
        // Fixed here rather than read from the machine's interfaces, and reset because a test may
        // turn it off.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Advertisement.loading = false;
        scene = new Scene();
    }

    public void Dispose() => File.Delete(prefs);

    private string Play(params string[] commands)
    {
        log.GetStringBuilder().Clear();
        foreach (string command in commands)
        {
            scene.Do(command);
        }
        return scene.Screen();
    }

    [Fact]
    public void StartLoadsTheAdsChecksTheConnectionOnceAndLocksTracksFourAndFive()
    {
        // No Play has run yet, so the log still holds what the constructor's first frame printed.
        Assert.Contains("AdMob banner", log.ToString());
        Assert.Contains("AdMob interstitial YOUR_INTERSTITIAL_AD_UNIT_ID loaded", log.ToString());
        Assert.Contains("Unity Ads initialised", log.ToString());
        Assert.Contains("[chooseMenu] choose4: ic_4_lock | choose5: ic_5_lock", scene.Screen());

        // The connection seen at start is kept while it holds.
        Play("play");
        Application.internetReachability = NetworkReachability.NotReachable;
        Play("track 4", "yes");
        Assert.Contains("Unity Ads video rewardedVideoZone playing", log.ToString());
    }

    [Fact]
    public void PlayHidesTheMainMenuAndShowsTheInterstitialThenLoadsItAgain()
    {
        string screen = Play("play");
        Assert.DoesNotContain("[mainMenu]", screen);
        Assert.Contains("[chooseMenu]", screen);
        // The pattern requires the show to come before the reload in the log.
        Assert.Matches("interstitial \\S+ shown and closed\\s+AdMob interstitial \\S+ loaded", log.ToString());
    }

    [Fact]
    public void PickingATrackShowsItsLandscapePitchTextsAndHundredTiles()
    {
        string screen = Play("play", "track 2");
        Assert.DoesNotContain("[chooseMenu]", screen);
        Assert.Contains("[gameScreen] speed_text: 0 km/h | distance_text: 0 m", screen);
        Assert.Contains("bg: landscape_2 | camera z: -10.0 | tiles: 100", screen);
        Assert.Equal(1.8f, scene.cam.transform.eulerAngles.x);
    }

    [Fact]
    public void WatchingTheVideoUnlocksTheTrackAcrossARestart()
    {
        Play("play", "track 4");
        Assert.Contains("Dialog: To unlock a new track you need to watch a video. [Show] [Cancel]", log.ToString());
        Assert.Contains("choose4: ic_4 |", Play("yes", "watch"));
        Assert.Equal(1, PlayerPrefs.GetInt("choose4"));

        // Setting the path again rereads the file, as on a restart, and the new Scene clears the
        // old one's behaviours.
        PlayerPrefs.path = prefs;
        scene = new Scene();
        Assert.Contains("choose4: ic_4 | choose5: ic_5_lock", scene.Screen());
        Assert.Contains("bg: landscape_4", Play("play", "track 4"));
        // The log was cleared by this Play, so no dialog means the unlocked track opened directly.
        Assert.DoesNotContain("Dialog", log.ToString());
    }

    [Fact]
    public void TheUnlockFailsWhenTheVideoIsSkippedFailedRefusedOrOffline()
    {
        Play("play", "track 5", "yes", "skip");
        Assert.Equal(0, PlayerPrefs.GetInt("choose5"));

        Play("track 5", "yes", "fail");
        Assert.Contains("Toast: Failed to load the video. Check internet connection", log.ToString());

        // loading makes isReady false, so the video cannot be shown.
        Advertisement.loading = true;
        Play("track 5", "yes");
        Assert.Contains("Toast: Failed to load the video. Check internet connection", log.ToString());
        Advertisement.loading = false;

        // Refusing the dialog must not start a video, so the watch after it has nothing to answer.
        Play("track 5", "no", "watch");
        Assert.DoesNotContain("playing", log.ToString());
        Assert.Equal(0, PlayerPrefs.GetInt("choose5"));

        Application.internetReachability = NetworkReachability.NotReachable;
        // Built while offline, so this scene's start sees no connection.
        scene = new Scene();
        string screen = Play("play", "track 5", "yes");
        Assert.DoesNotContain("playing", log.ToString());
        Assert.Contains("Toast: Failed to load the video. Check internet connection", log.ToString());
        Assert.Contains("choose5: ic_5_lock", screen);
    }

    [Fact]
    public void InTheEditorTheVideoPlaysAtOnceAndLogsTakeTheToastsPlace()
    {
        Application.isEditor = true;
        Play("play", "track 5", "fail");
        Assert.Contains("Unity AD Show ad", log.ToString());
        Assert.Contains("Unity AD Failed", log.ToString());
        Assert.DoesNotContain("Dialog", log.ToString());
        Assert.DoesNotContain("Toast", log.ToString());
    }

    [Fact]
    public void ADownwardSwipeGlidesTheBoardLayingTilesAheadAndRemovingThemBehind()
    {
        string screen = Play("play", "track 2", Push, "wait 1");
        Assert.Contains("speed_text: 142.1 km/h | distance_text: 14 m", screen);
        Assert.Equal(14, PlayerPrefs.GetInt("distance"));

        float z = scene.cam.transform.position.z;
        float[] tiles = scene.manager.gameScreen.GetComponentsInChildren<SpriteRenderer>(true).Select(t => t.transform.position.z).ToArray();
        Assert.True(tiles.Length > 100);
        // No tile is left more than 50 units behind the camera, and some lie over 1000 units
        // ahead.
        Assert.True(tiles.Min() + 50 >= z);
        Assert.True(tiles.Max() > z + 1000);
    }

    [Fact]
    public void TheResultShowsThreeSecondsAfterTheGlideAndHoldsSwipesUntilClosed()
    {
        // After 19 s of waiting the ride has stopped but no result is up; by 21 s it is.
        string screen = Play("play", "track 2", Push, "wait 19");
        Assert.Contains("speed_text: 0 km/h | distance_text: 36 m", screen);
        Assert.DoesNotContain("[resultScreen]", screen);

        screen = Play("wait 2");
        Assert.Contains("[resultScreen] result_speed_text: MAX SPEED 180 km/h | result_distance_text: DISTANCE 36 m", screen);
        // A push while the result is up leaves the camera where it stopped.
        Assert.Contains("camera z: 3589.5", Play(Push, "wait 1"));

        screen = Play("close", Push, "wait 1");
        Assert.DoesNotContain("[resultScreen]", screen);
        Assert.DoesNotContain("camera z: 3589.5", screen);
    }

    [Fact]
    public void APushDuringTheWaitCancelsThePendingResult()
    {
        Assert.Contains("speed_text: 0 km/h", Play("play", "track 2", Push, "wait 19"));
        // A 100-pixel push during the wait keeps the result from showing by 21 s.
        Assert.DoesNotContain("[resultScreen]", Play("swipe 540 1400 540 1300 0.25", "wait 2"));
    }

    [Fact]
    public void ShareSendsTheResultsRectWithTheMaxSpeed()
    {
        Play("play", "track 2", Push, "wait 21", "share");
        Assert.Contains("Share: I rode on a skateboard with a speed 180 km/h in app Skateboard on fingers", log.ToString());
        Assert.Contains("[image 600x400]", log.ToString());
    }

    [Fact]
    public void MoreGamesOpensTheStoreSearchOnTheDeviceAndTheWebInTheEditor()
    {
        Play("more");
        Assert.Contains("OpenURL: market://search?", log.ToString());
        Application.isEditor = true;
        Play("more");
        Assert.Contains("OpenURL: http://play.google.com/store/search?", log.ToString());
    }

    [Fact]
    public void BackReturnsToTheMenusWithAnAdAndResetsTheRideAndQuitsFromTheMainMenu()
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        // Application.quitting is static, so the handler is removed again before the test ends.
        Application.quitting += onQuit;
        Play("play", "track 1", Push, "wait 1");

        string screen = Play("back");
        Assert.Contains("[mainMenu]", screen);
        Assert.Contains("[chooseMenu]", screen);
        Assert.Contains("camera z: -10.0 | tiles: 0", screen);
        Assert.Contains("interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown", log.ToString());
        Assert.False(quit);

        Play("back");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void BackShowsSendStatsAdOnTheSecondReturnAndTheInterstitialOnTheOthers()
    {
        // Each Play clears the log, so each check sees only the latest back.
        Play("play", "back", "play");
        Play("back");
        Assert.Contains("SendStat ad shown", log.ToString());
        Assert.DoesNotContain("interstitial", log.ToString());
        Play("play");
        Play("back");
        Assert.DoesNotContain("SendStat", log.ToString());
        Assert.Contains("interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown", log.ToString());
    }

    [Fact]
    public void SwipeManagerGivesTheLongerAxisForOneFrameAndTapsNoSwipe()
    {
        // Drag runs its own frames without the extra frame of Do, so the direction is read right
        // after the release frame.
        scene.Drag(new Vector3(540, 1400), new Vector3(540, 800), 0.25f);
        Assert.Equal(Swipe.Down, SwipeManager.swipeDirection);
        Assert.Equal(2400f, SwipeManager.swipeSpeed, 0.01f);
        // One more frame resets the direction to None.
        Host.Frame();
        Assert.Equal(Swipe.None, SwipeManager.swipeDirection);

        // A 2-by-2 drag is about 2.83 pixels long, under the 5-pixel minimum, so it counts as a
        // tap.
        scene.Drag(new Vector3(540, 1400), new Vector3(542, 1398), 0.25f);
        Assert.Equal(Swipe.None, SwipeManager.swipeDirection);

        // 600 across against 400 down: the longer axis wins, giving Right.
        scene.Drag(new Vector3(100, 1400), new Vector3(700, 1000), 0.25f);
        Assert.Equal(Swipe.Right, SwipeManager.swipeDirection);
    }

    [Fact]
    public void DistanceShowsMetresUpTo999AndKilometresAboveAndIsReloadedOnTheNextPick()
    {
        // Saved before any track is picked, so the pick shows it.
        PlayerPrefs.SetInt("distance", 999);
        Assert.Contains("distance_text: 999 m", Play("play", "track 1"));
        // Above 999 m the text turns to kilometres with two decimals.
        Assert.Contains("distance_text: 1.01 km", Play(Push, "wait 1"));
        Assert.Contains("distance_text: 1.01 km", Play("back", "play", "track 3"));
    }

    [Fact]
    public void ARussianDeviceGetsEveryTextInRussian()
    {
        // Only the UI culture changes, since that is the one systemLanguage reads.
        CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
        Play("play", "track 4");
        Assert.Contains("Dialog: Чтобы открыть новую беговую дорожку необходимо посмотреть видео. [Посмотреть] [Отмена]", log.ToString());
        Play("yes", "fail");
        Assert.Contains("Toast: Не удалось загрузить видео. Проверьте соединение с интернетом", log.ToString());

        Assert.Contains("speed_text: 0 км/ч | distance_text: 0 м", Play("track 1"));
        Assert.Contains("speed_text: 142.1 км/ч | distance_text: 14 м", Play(Push, "wait 1"));
        string screen = Play("wait 20", "share");
        Assert.Contains("result_speed_text: СКОРОСТЬ 180 км/ч | result_distance_text: РАССТОЯНИЕ 36 м", screen);
        Assert.Contains("Share: Я ехал на скейте со скоростью 180 км/ч", log.ToString());
    }
}
