/*
 * Initializes Unity Ads in Awake when the platform supports it. The static showAd plays the
 * rewarded placement and reports through a callback: 1 finished, 2 skipped, 0 failed. Manager's
 * WatchVideoChoose acts on these codes.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class OpenChoose : MonoBehaviour
{
    void Awake()
    {
        if (Advertisement.isSupported)
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        }
        else
        {
            Debug.Log("Platform not supported");
        }
    }

    public delegate void UnityAdsCallback<T>(T value); //delegate with 1 parameter

    public static void showAd(UnityAdsCallback<int> onVideoPlayed)
    {
        string rewardPlacementID = "rewardedVideoZone";

        ShowOptions options = new ShowOptions
        {
            resultCallback = result =>
            {
                // Any ShowResult outside the three cases triggers no callback.
                switch (result)
                {
                    case ShowResult.Finished:
                        onVideoPlayed(1);
                        break;
                    case ShowResult.Skipped:
                        onVideoPlayed(2);
                        break;
                    case ShowResult.Failed:
                        onVideoPlayed(0);
                        break;
                }
            }
        };

        // When the placement isn't ready nothing is shown and the caller is told it failed.
        if (Advertisement.isReady(rewardPlacementID))
        {
            Advertisement.Show(rewardPlacementID, options);
        }
        else
        {
            // Called synchronously here, before showAd returns, unlike the later result callback.
            onVideoPlayed(0);
        }
    }

}
