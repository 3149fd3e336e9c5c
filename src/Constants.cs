/*
 * Holds build-wide settings: platform keys and store identifiers, version numbers, physics layer
 * masks, object tags, movement compensation factors, the currency code and the pause state name.
 * VersionString joins the three version numbers into one dotted string.
 */
using UnityEngine;

public static class Constants
{
	// Flurry

	public const string FLURRY_KEY_IOS = "YOUR_FLURRY_KEY_IOS";
	public const string FLURRY_KEY_ANDROID = "YOUR_FLURRY_KEY_ANDROID";
	public const string FLURRY_KEY_WP8 = "YOUR_FLURRY_KEY_WP8";
	
	// Game Ids : bundle id, store id
	
	public const string IOS_BUNDLE_ID = "com.zalnolixmobile.romansfrommars";
	public const string IOS_STORE_ID = "YOUR_IOS_STORE_ID";
	public const string ANDROID_ID = "com.zalnolixmobile.romans_goo";
	
	// Amazon ID
	
	public const string AMAZON_ID = "com.zalnolixmobile.romans_ama";
	
	public const string WIN8_APP_ID = "YOUR_WIN8_APP_ID";
	
	// Version related
	
	public const int VERSION_MAJOR = 1;
	public const int VERSION_MINOR = 1;
	public const int VERSION_REVISION = 88;

	public const int DATA_VERSION = 21;

	// Game related constants

	public static int physicsLayerClickableArea = (1 << 8);
	public static int physicsLayerEnemies = (1 << 9);
	public static int physicsLayerBounds = (1 << 11);

	public static string tagClickableWall = "tagClickableWall";
	public static string tagClickableField = "tagClickableField";

	public static float zDepthCompensation = 2.2f;
	public static float zMoveCompensation = 0.5f;
	public static float xzMoveCompensation = 0.75f;

	// Payment related constants
	
	public static string CURRENCY_SYMBOLS = "USD";

	public static string gamePauseState = "pause";
	
	public static string VersionString()
	{
		// With the values above, this returns "1.1.88". DATA_VERSION is not part of the string.
		return VERSION_MAJOR + "." + VERSION_MINOR + "." + VERSION_REVISION;
	}
}
