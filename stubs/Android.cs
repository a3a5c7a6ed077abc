// Stand-in for Unity's AndroidJavaClass / AndroidJavaObject (the JNI bridge) and for the Android
// activity of the channel SDK behind it (ads, sign-in, billing, gift codes, online config).
// Written from how src/ (MarReceive.cs and the SDK listeners) calls it, not from the maker's code.
// Only the members src/ uses are here.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>A Java object reference. Here the only object is the stand-in activity.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject() { }

        /// <summary>Calls a Java method that returns a value.</summary>
        public T Call<T>(string methodName, params object[] args)
        {
            return (T)AndroidActivityStandIn.Invoke(this, methodName, args, typeof(T));
        }

        /// <summary>Calls a void Java method.</summary>
        public void Call(string methodName, params object[] args)
        {
            AndroidActivityStandIn.Invoke(this, methodName, args, typeof(void));
        }

        public void Dispose() { }
    }

    /// <summary>A Java class. Only com.unity3d.player.UnityPlayer.currentActivity is known.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";
        private readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == UnityPlayerClass && fieldName == "currentActivity"
                && typeof(T).IsAssignableFrom(typeof(AndroidJavaObject)))
            {
                return (T)(object)AndroidActivityStandIn.Activity;
            }
            throw new MissingFieldException(className, fieldName);
        }
    }

    /// <summary>
    /// The Android activity hosting the game, with the channel SDK. It keeps what the game asked
    /// for as readable state, and answers the way the SDK does: a JSON message
    /// {"type":N,"msg":"..."} sent on the next frame to the GameObject "MarReceive", method
    /// "recieveMessageFromAndroid". It never reports a purchase as paid.
    /// </summary>
    public static class AndroidActivityStandIn
    {
        // Outgoing command codes (MarReceive.SendAndroid).
        public const int CmdInitSDK = 0, CmdLogin = 1, CmdPay = 2, CmdShowInterVideo = 3,
            CmdBannerAD = 4, CmdShowRewardedVideo = 5, CmdGift = 6, CmdPayOK = 7, CmdExit = 8,
            CmdShowSplash = 11, CmdQueryGameData = 12, CmdOpenMoment = 13, CmdHideBanner = 14,
            CmdGetBigNativeFlag = 15, CmdHideBigNative = 16, CmdCheckBigNative = 17,
            CmdOpenMoreGame = 18, CmdShowBigNative = 19;

        // Reply codes (MarReceive.FromAndroid).
        public const int ReplyInitSDKSuccessful = 0, ReplyLoginSuccess = 2, ReplyPayResult = 5,
            ReplyRedeemResult = 6, ReplyVideoResult = 7, ReplyResourceResult = 8;

        /// <summary>payResult code of a purchase that did not go through.</summary>
        public const int PayFailed = -1;

        public const string ReceiverName = "MarReceive";
        public const string ReceiverMethod = "recieveMessageFromAndroid";
        public const string ChannelEnvironmentVariable = "SDK_CHANNEL";
        public const string DefaultChannel = "1007";

        internal static readonly AndroidJavaObject Activity = new AndroidJavaObject();

        // ---- Settings ----
        /// <summary>getVideoFlag answer: a rewarded video is loaded.</summary>
        public static bool VideoReady { get; set; } = true;
        /// <summary>getIntersFlag answer: an interstitial is loaded.</summary>
        public static bool IntersReady { get; set; } = true;
        /// <summary>getBigNativeFlag answer: a native ad is loaded.</summary>
        public static bool BigNativeReady { get; set; } = true;
        /// <summary>isSupportExit answer: the channel has its own exit dialog.</summary>
        public static bool SupportsExit { get; set; } = true;
        /// <summary>reqeustChannelValue answer; from SDK_CHANNEL, default "1007".</summary>
        public static string Channel { get; set; } = ChannelFromEnvironment();

        // ---- State ----
        public static bool BannerShown { get; private set; }
        public static int InterstitialCount { get; private set; }
        public static int SplashCount { get; private set; }
        public static int RewardedVideoCount { get; private set; }
        public static bool NativeShown { get; private set; }
        public static int NativeCheckCount { get; private set; }
        public static bool ExitRequested { get; private set; }
        public static bool MoreGameOpened { get; private set; }
        public static bool ForumOpened { get; private set; }
        public static int LoginCount { get; private set; }
        public static int PayCount { get; private set; }
        /// <summary>Order ids the game confirmed as delivered (payOK).</summary>
        public static List<string> DeliveredOrders { get; } = new List<string>();
        public static int LastCommandType { get; private set; } = -1;
        public static string LastCommandMsg { get; private set; }
        /// <summary>Every ReciveMessageFromUnity call, in order.</summary>
        public static List<KeyValuePair<int, string>> Commands { get; } = new List<KeyValuePair<int, string>>();
        /// <summary>Every JSON reply, in the order posted.</summary>
        public static List<string> Replies { get; } = new List<string>();

        private static string ChannelFromEnvironment()
        {
            string value = Environment.GetEnvironmentVariable(ChannelEnvironmentVariable);
            return string.IsNullOrEmpty(value) ? DefaultChannel : value;
        }

        internal static object Invoke(AndroidJavaObject target, string methodName, object[] args, Type returnType)
        {
            if (target != Activity)
                throw new MissingMethodException("AndroidJavaObject", methodName);
            args = args ?? new object[0];
            object result;
            switch (methodName)
            {
                case "getVideoFlag": result = VideoReady; break;
                case "getIntersFlag": result = IntersReady; break;
                case "getBigNativeFlag": result = BigNativeReady; break;
                case "isSupportExit": result = SupportsExit; break;
                case "reqeustChannelValue": result = Channel; break;
                case "ReciveMessageFromUnity":
                    if (args.Length != 2 || !(args[0] is int))
                        throw new ArgumentException("ReciveMessageFromUnity takes (int type, string msg)");
                    ReciveMessageFromUnity((int)args[0], args[1] as string);
                    result = null;
                    break;
                default:
                    throw new MissingMethodException("currentActivity", methodName);
            }
            if (returnType == typeof(void))
                return null;
            if (result == null ? returnType.IsValueType : !returnType.IsInstanceOfType(result))
                throw new InvalidCastException(methodName + " does not return " + returnType.Name);
            return result;
        }

        /// <summary>The activity's single entry point for commands from Unity.</summary>
        public static void ReciveMessageFromUnity(int type, string msg)
        {
            msg = msg ?? "";
            LastCommandType = type;
            LastCommandMsg = msg;
            Commands.Add(new KeyValuePair<int, string>(type, msg));
            switch (type)
            {
                case CmdInitSDK:
                    Reply(ReplyInitSDKSuccessful, "");
                    break;
                case CmdLogin:
                    LoginCount++;
                    Reply(ReplyLoginSuccess, "");
                    break;
                case CmdPay:
                    PayCount++;
                    // Billing is not available: the purchase is answered as failed, with no order.
                    Reply(ReplyPayResult, "{\"payResult\":" + PayFailed
                        + ",\"productId\":" + Quote(ReadJsonString(msg, "ProductId"))
                        + ",\"orderId\":\"\"}");
                    break;
                case CmdShowInterVideo:
                    if (IntersReady) InterstitialCount++;
                    break;
                case CmdBannerAD:
                    BannerShown = true;
                    break;
                case CmdHideBanner:
                    BannerShown = false;
                    break;
                case CmdShowRewardedVideo:
                    // "1" = watched to the end, "0" = not shown.
                    if (VideoReady) RewardedVideoCount++;
                    Reply(ReplyVideoResult, VideoReady ? "1" : "0");
                    break;
                case CmdGift:
                    // No gift-code service: nothing is granted.
                    Reply(ReplyRedeemResult, "{\"propNumber\":0,\"propType\":\"\",\"msg\":"
                        + Quote("redeem failed: gift code service unavailable") + "}");
                    break;
                case CmdPayOK:
                    DeliveredOrders.Add(msg);
                    break;
                case CmdExit:
                    ExitRequested = true;
                    break;
                case CmdShowSplash:
                    SplashCount++;
                    break;
                case CmdQueryGameData:
                    // No online configuration: empty result.
                    Reply(ReplyResourceResult, "");
                    break;
                case CmdOpenMoment:
                    ForumOpened = true;
                    break;
                case CmdShowBigNative:
                    if (BigNativeReady) NativeShown = true;
                    break;
                case CmdHideBigNative:
                    NativeShown = false;
                    break;
                case CmdCheckBigNative:
                    NativeCheckCount++;
                    break;
                case CmdOpenMoreGame:
                    MoreGameOpened = true;
                    break;
            }
        }

        /// <summary>Posts {"type":type,"msg":msg} to MarReceive for the next frame.</summary>
        private static void Reply(int type, string msg)
        {
            string json = "{\"type\":" + type + ",\"msg\":" + Quote(msg) + "}";
            Replies.Add(json);
            EngineHost.Post(() =>
            {
                GameObject receiver = GameObject.Find(ReceiverName);
                if (receiver == null)
                {
                    Debug.Log("AndroidActivityStandIn: no active GameObject \"" + ReceiverName + "\", dropped " + json);
                    return;
                }
                receiver.SendMessage(ReceiverMethod, json);
            });
        }

        /// <summary>A JSON string literal for s.</summary>
        internal static string Quote(string s)
        {
            var sb = new StringBuilder(s.Length + 2);
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>The string value of a top-level key in a JSON object, or "" if absent.</summary>
        private static string ReadJsonString(string json, string key)
        {
            try
            {
                using (var doc = System.Text.Json.JsonDocument.Parse(json))
                {
                    if (doc.RootElement.ValueKind == System.Text.Json.JsonValueKind.Object
                        && doc.RootElement.TryGetProperty(key, out var value))
                        return value.ValueKind == System.Text.Json.JsonValueKind.String
                            ? value.GetString() : value.GetRawText();
                }
            }
            catch (System.Text.Json.JsonException) { }
            return "";
        }
    }
}
