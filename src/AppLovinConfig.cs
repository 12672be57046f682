/*
 * Passes an AppLovin SDK key to a Java Android bridge object through Unity's JNI wrappers. The
 * lazily created singleton's constructor fetches the bridge from the bridge's static getInstance,
 * so an instance must exist before setSdkKey is called.
 */
using UnityEngine;

public class AppLovinConfig
{
		private static AppLovinConfig mInstance;
		private static AndroidJavaObject _androidBridge = null;
		private static readonly string AndroidBridge = "com.supersonic.unity.androidbridge.AndroidBridge";

		public static AppLovinConfig Instance
		{
				get
				{
						if (mInstance == null) mInstance = new AppLovinConfig();

						return mInstance;
				}
		}

		public AppLovinConfig()
		{
				// The using block disposes only the class handle; the bridge object it returned
				// stays held in the static field.
				using (AndroidJavaClass AndroidBridgeClass = new AndroidJavaClass(AndroidBridge))
				{
						_androidBridge = AndroidBridgeClass.CallStatic<AndroidJavaObject>("getInstance");
				}
		}

		/// <summary>
		/// Sets the SDK key.
		/// </summary>
        /// <param name="key">appLovin SDK key</param>
		public void setSdkKey(string key)
		{
				_androidBridge.Call("setAppLovinSDKKey", key);
		}
}
