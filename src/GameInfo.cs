/*
 * Compile-time settings for the build: client and server version strings, the server URL, a bundle
 * identifier for each platform, the Mobage server environment and the app's Mobage OAuth
 * credentials.
 */
using UnityEngine;
using Mobage;

public class GameInfo
{
	public const string BundleVersion = "1.0.5";
	public const string ServerVersion = "1.0.5";

    public const string ServerUrl = "https://app.game.example";

    public const string IOSBundleIdentifier = "YOUR_IOS_BUNDLE_IDENTIFIER";
    public const string AndroidBundleIdentifier = "YOUR_ANDROID_BUNDLE_IDENTIFIER";

	public const ServerEnvironment MobageEnvironment = ServerEnvironment.SERVER_ENVIRONMENT_PRODUCTION;

    // OAuth keys for Mobage app validation
	public const string AppKey = "YOUR_APP_KEY";
	public const string OAuthKey = "YOUR_OAUTH_KEY";
	public const string OAuthSecret = "YOUR_OAUTH_SECRET";

}
