using UnityEngine;

public static class AdManager
{
    public static bool initialized=false;

    public static void Init()
    {
        if (Application.isEditor) //No ads in editor mode
            return;
        if (Settings.isUpgraded) //Upgrade already made, no need to waste this poor player's time anymore
            return;
        if (!initialized)
        {
            // Set before the SDK calls, so later calls never start the SDKs a second time in one
            // run.
            initialized = true;
            WPresage.Initialize();
            Supersonic.Agent.start();
            Supersonic.Agent.initRewardedVideo( "YOUR_SUPERSONIC_APP_KEY", Settings.unique);
        }
    }

    public static void DisplayInterstitialAd()
    {
        if (Application.isEditor) //No ads in editor mode
            return;
        if (Settings.isUpgraded) //Upgrade already made, no need to waste this poor player's time anymore
            return;
        Init();
        // If WPresage throws, a Supersonic rewarded video is shown instead, when one is ready;
        // otherwise nothing is shown.
        try
        {
            WPresage.AdToServe("interstitial", new WHandlerImplDefault());
        }
        catch (System.Exception)
        {
            if ( Supersonic.Agent.isRewardedVideoAvailable() )
            {
                Supersonic.Agent.showRewardedVideo();
            }
        }
    }
    public static void LoadAVideo()
    {
        if (Application.isEditor) //No ads in editor mode
            return;
        if (Settings.isUpgraded) //Upgrade already made, no need to waste this poor player's time anymore
            return;
    }

    public static bool DisplayVideoAd()
    {
        // Returns true with no ad in the editor or after the upgrade, so callers still grant the
        // reward.
        if (Application.isEditor) //No ads in editor mode
            return true;
        if (Settings.isUpgraded) //Upgrade already made, no need to waste this poor player's time anymore
            return true;
        LoadAVideo();
        Init();
        
        // True once WPresage accepts the request, even if it later finds no ad; false only when it
        // throws and Supersonic has no video ready.
        try
        {
            WPresage.AdToServe("interstitial", new WHandlerImplReward());
            return true;
        }
        catch (System.Exception)
        {
            if (Supersonic.Agent.isRewardedVideoAvailable())
            {
                Supersonic.Agent.showRewardedVideo();
                return true;
            }
        }
        return false;
    }
}

public class WHandlerImplReward : WPresage.IADHandler
{
    public WHandlerImplReward()
    {
    }
    
    /// <summary>
    /// When WPresage has no ad, fall back to a ready Supersonic video.
    /// </summary>
    public void OnAdNotFound()
    {
        if (Supersonic.Agent.isRewardedVideoAvailable())
        {
            Supersonic.Agent.showRewardedVideo();
        }
    }
    
    public void OnAdFound()
    {
    }

    public void OnAdClosed()
    {
            }
}

public class WHandlerImplDefault : WPresage.IADHandler
{
    public WHandlerImplDefault()
    {
    }
    
    public void OnAdNotFound()
    {
        if (Supersonic.Agent.isRewardedVideoAvailable())
        {
            Supersonic.Agent.showRewardedVideo();
        }
    }
    
    public void OnAdFound()
    {
    }

    public void OnAdClosed()
    {
            }
}
