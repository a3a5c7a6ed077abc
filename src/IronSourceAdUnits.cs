/*
 * Holds four fixed ad unit names as read-only static string properties. Each one returns the same
 * lowercase literal every time it is read.
 */
using UnityEngine;

//documentation about ad-units (rewared/interstitial/banner)
// https://developers.ironsrc.com/ironsource-mobile/unity/ironsource-mobile-unity-plugin/#step-1

public static class IronSourceAdUnits
{
    public static string REWARDED_VIDEO { get { return "rewardedvideo"; } }
    public static string INTERSTITIAL { get { return "interstitial"; } }
    public static string OFFERWALL { get { return "offerwall"; } }
    public static string BANNER { get { return "banner"; } }
}
