/*
 * Connects the Supersonic rewarded video events to this component while it is enabled. Every
 * handler added in OnEnable is removed in OnDisable, so a disabled or destroyed object stops
 * receiving the static events. Only the init failure handler does anything, and it logs the error
 * text; the other handlers are empty.
 */
using UnityEngine;

public class SupersonicEventsManager : MonoBehaviour {
    void OnEnable()
    {
        SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent += VideoStartEvent;
        SupersonicEvents.onVideoEndEvent += VideoEndEvent;
    }

    /// <summary>
    /// Must remove exactly the handlers that OnEnable added. A handler left subscribed would keep
    /// this component referenced after it is destroyed.
    /// </summary>
    void OnDisable()
    {
        SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
        SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
        SupersonicEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        SupersonicEvents.onVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
        SupersonicEvents.onVideoStartEvent -= VideoStartEvent;
        SupersonicEvents.onVideoEndEvent -= VideoEndEvent;
    }

    //Rewarded video
    void RewardedVideoInitSuccessEvent()
    {
    }

    void RewardedVideoInitFailEvent(SupersonicError desc)
    {
		// desc is the error passed in by the SDK, and its description is written to the Unity log.
		Debug.Log ("Init rewarded video error "+desc.getDescription());
    }

    void RewardedVideoAdOpenedEvent()
    {
    }

    void RewardedVideoAdClosedEvent()
    {
    }

    void VideoAvailabilityChangedEvent(bool available)
    {
    }

    void VideoStartEvent()
    {
    }

    void VideoEndEvent()
    {
    }

    void RewardedVideoAdRewardedEvent(SupersonicPlacement placement)
    {
    }
}
