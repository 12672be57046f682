/*
 * Forwards a Chartboost app ID and app signature to a Java Android bridge through Unity's JNI
 * wrappers. Constructing the class, as the lazy Instance getter does, stores the bridge returned
 * by the bridge class's static getInstance, and both setters call methods on it.
 */
using UnityEngine;

public class ChartboostConfig
{
      private static ChartboostConfig mInstance;
		  /// <summary>
		  /// Static, so every instance and both setters share whichever bridge the most recent
		  /// constructor fetched.
		  /// </summary>
		  private static AndroidJavaObject _androidBridge = null;
		  private static readonly string AndroidBridge = "com.supersonic.unity.androidbridge.AndroidBridge";

      public static ChartboostConfig Instance
      {
          get
          {
              if (mInstance == null) mInstance = new ChartboostConfig();

              return mInstance;
          }
      }

      public ChartboostConfig()
		  {
				using (AndroidJavaClass AndroidBridgeClass = new AndroidJavaClass(AndroidBridge))
				{
						_androidBridge = AndroidBridgeClass.CallStatic<AndroidJavaObject>("getInstance");
				}
		  }

		  /// <summary>
		  /// Sets the app identifier.
		  /// </summary>
		  /// <param name="appId">string.</param>
		public void setAppId(string appId)
		{
				_androidBridge.Call("setChartboostAppId", appId);
		}

		/// <summary>
		/// Sets the app signature.
		/// </summary>
		/// <param name="appSignature">app Signature.</param>
		public void setAppSignature(string appSignature)
		{
        _androidBridge.Call ("setChartboostAppSignature", appSignature);
		}
}
