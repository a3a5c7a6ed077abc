/*
 * Bridges Unity and the Android activity for login, payment, gift, ad and config features.
 * Outgoing requests pass an integer code from SendAndroid plus a string payload to the activity's
 * ReciveMessageFromUnity method. Yes/no queries call named boolean methods on the activity
 * directly and return its answer synchronously. Incoming events arrive as JSON text at
 * recieveMessageFromAndroid, and Dowork passes each one to the listener registered for that kind.
 * A listener must be registered through its init method before its first event arrives, because
 * Dowork calls it without checking.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MarReceive : MonoBehaviour
{

    /// <summary>
    /// Set in Awake and read through Instance, so it stays null until this component has woken. A
    /// second MarReceive replaces the first.
    /// </summary>
    public static MarReceive instance;
    /// <summary>
    /// Filled by initADListener. SdkSystem registers itself here in its Start, so rewarded-video
    /// results reach SdkSystem.RewardVideo.
    /// </summary>
    private ADListener adListener;

    private LoginListener loginListener;

    private PayListener payListener;

    private GiftListener giftListener;

    private QueryGameDataListener QueryGameDataListener;
    public bool isLogin = false;

    public static MarReceive Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Each init method keeps only the latest listener of its kind and replaces any earlier one.
    /// </summary>
    public void initADListener(ADListener adListener)
    {
        this.adListener = adListener;
    }

    public void initLoginListener(LoginListener loginListener)
    {
        this.loginListener = loginListener;
    }

    public void initPayListener(PayListener payListener)
    {
        this.payListener = payListener;
    }

    public void initGiftListener(GiftListener giftListener)
    {
        this.giftListener = giftListener;
    }

    public void initQueryGameDataListener(QueryGameDataListener QueryGameDataListener)
    {
        this.QueryGameDataListener = QueryGameDataListener;
    }




    // Use this for initialization
    void Awake()
    {
        instance = this;
        // Gives the object a fixed name, so it can be looked up by that name whatever it was
        // called in the scene.
        this.gameObject.name = "MarReceive";

        // Keeps the receiver alive across scene loads, so callbacks still find a listener after a
        // level change.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// 接受安卓回调
    /// </summary>
    /// <param name="data"></param>
    public void recieveMessageFromAndroid(string data)
    {
        // The payload must be a JSON object with "type" and "msg". For example
        // {"type":7,"msg":"1"} becomes Dowork(7, "1"), which ends in adListener.RewardVideo("1").
        LitJson.JsonReader reader = new LitJson.JsonReader(data);
        LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(reader);
        // type is parsed from its text form, so it may come as a JSON number or as a numeric
        // string. Any other text makes int.Parse throw.
        int Type = int.Parse(jsonData["type"].ToString());
        string msg = jsonData["msg"].ToString();
        Dowork(Type, msg);
    }

    public void Dowork(int Type, string msg)
    {
        // Only FromAndroid codes are matched. Any other number falls through and does nothing, and
        // Exit is matched but also ignored.
        switch (Type)
        {
            case FromAndroid.InitSDKSuccessful:
                Debug.Log("Unity InitSDKSuccessful ================================= MSRSDK =============================== 调用成功");
                loginListener.InitSDKSuccessful();
                break;
            case FromAndroid.InitSDKFail:
                Debug.Log("Unity InitSDKFail ================================= MSRSDK =============================== 调用失败");
                loginListener.InitSDKFail();
                break;
            case FromAndroid.LoginSuccess:
                Debug.Log("Unity LoginSuccess=================================MSRSDK===============================调用成功");
                loginListener.LoginSuccess();
                break;
            case FromAndroid.LoginFail:
                Debug.Log("Unity LoginFail====================================MSRSDK===============================调用失败");
                loginListener.LoginFail();
                break;
            // For payment results, msg is itself JSON, such as
            // {"payResult":1,"productId":"p1","orderId":"o9"}. Its three fields are unpacked
            // before payListener is called.
            case FromAndroid.PayResult:
                LitJson.JsonReader reader = new LitJson.JsonReader(msg);
                LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(reader);
                int payResult = int.Parse(jsonData["payResult"].ToString());
                string productId = jsonData["productId"].ToString();
                string orderId = jsonData["orderId"].ToString();
                payListener.PayResult(payResult, productId, orderId);
                break;
            case FromAndroid.onRedeemResult:
                LitJson.JsonReader giftReader = new LitJson.JsonReader(msg);
                LitJson.JsonData giftJson = LitJson.JsonMapper.ToObject(giftReader);
                // The explicit cast needs propNumber to be a JSON integer. payResult above also
                // accepts a numeric string, because it is parsed from text.
                int propNumber = (int)giftJson["propNumber"];
                string propType = giftJson["propType"].ToString();
                string giftMsg = giftJson["msg"].ToString();
                giftListener.onRedeemResult(propNumber, propType, giftMsg);
                break;
            case FromAndroid.onResourceResult:
                // The config payload is handed on raw, with no parsing.
                QueryGameDataListener.onResourceResult(msg);
                break;
            case FromAndroid.onResult:
                // msg is passed on unchanged. SdkSystem.RewardVideo treats only "1" as a finished
                // video.
                adListener.RewardVideo(msg);
                break;
            case FromAndroid.Exit:
                break;
        }
    }
    /// <summary>
    /// 调用登陆接口
    /// </summary>
    public void Login()
    {
        // Commands that take no argument still send an empty string as the payload.
        SendMessageToAndroid(SendAndroid.Login, "");
        Debug.Log("Unity调用登录");
    }
    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="Price"></param>
    /// <param name="ProductId"></param>
    /// <param name="ProductName"></param>
    /// <param name="ProductDesc"></param>
    public void Pay(int Price, string ProductId, string ProductName, string ProductDesc)
    {
        // Packs the four product fields into one JSON object, which becomes the payload of the Pay
        // command.
        LitJson.JsonData jsonData = new LitJson.JsonData();
        jsonData["Price"] = Price;
        jsonData["ProductId"] = ProductId;
        jsonData["ProductName"] = ProductName;
        jsonData["ProductDesc"] = ProductDesc;
        string data = jsonData.ToJson();
        SendMessageToAndroid(SendAndroid.Pay, data);
    }
    /// <summary>
    /// Unity通知安卓道具已经到账
    /// </summary>
    /// <param name="orderId"></param>
    public void setPropDeliveredComplete(string orderId)
    {
        // Sends the order id of an item already granted to the player, so the Android side can
        // mark that order as delivered.
        SendMessageToAndroid(SendAndroid.payOK, orderId);
    }
    /// <summary>
    /// 礼包兑换
    /// </summary>
    /// <param name="msg"></param>
    public void Gift(string msg)
    {
        SendMessageToAndroid(SendAndroid.Gift, msg);
    }
    /// <summary>
    /// 展示banner广告
    /// </summary>
    /// <param name="msg"></param>
    public void ShowBanner(string msg)
    {
        SendMessageToAndroid(SendAndroid.BannerAD, msg);
    }

    public void HideBanner()
    {
        SendMessageToAndroid(SendAndroid.HideBanner, "");
    }
    /// <summary>
    /// 展示开屏广告
    /// </summary>
    public void ShowSplash()
    {
        SendMessageToAndroid(SendAndroid.ShowSplash, "");
    }

    /// <summary>
    /// 展示插屏广告
    /// </summary>
    public void ShowInters()
    {
        // Sends nothing when the activity reports no ready interstitial, and the caller gets no
        // sign of that.
        if (getIntersFlag())
        {
            SendMessageToAndroid(SendAndroid.ShowInterVideo, "");
        }
    }
    /// <summary>
    /// 展示激励视频
    /// </summary>
    public void ShowReward()
    {
        // Sends nothing when no rewarded video is reported. In that case this call produces no
        // onResult callback.
        if (getVideoFlag())
        {
            SendMessageToAndroid(SendAndroid.ShowRewardedVideo, "");
        }
    }
    /// <summary>
    /// 展示支持退出界面
    /// </summary>
    public void Exit()
    {
        SendMessageToAndroid(SendAndroid.Exit, "");
    }

    /// <summary>
    /// 获取在线配置
    /// </summary>
    /// <param name="Url"></param>
    public void queryGameData(string Url)
    {
        SendMessageToAndroid(SendAndroid.queryGameData, Url);
    }
    /// <summary>
    /// 打开官方交流群
    /// </summary>
    public void Openforum()
    {
        SendMessageToAndroid(SendAndroid.OpenMoment, "");
    }

    /// <summary>
    /// 获取原生广告是否加载成功
    /// </summary>
    /// <returns></returns>
    public bool getBigNativeFlag()
    {
        using AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // Each query builds and disposes its own UnityPlayer and currentActivity proxies. It
        // blocks until the Java method returns.
        return jo.Call<bool>("getBigNativeFlag");
    }
    /// <summary>
    /// 查询插屏广告是否成功加载并设置了显示间隔
    /// </summary>
    /// <returns></returns>
    public bool getIntersFlag()
    {
        using AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");


        using AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        return jo.Call<bool>("getIntersFlag");
    }
    /// <summary>
    /// 查询是否存在激励视频
    /// </summary>
    /// <returns></returns>
    public bool getVideoFlag()
    {
        using AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");


        using AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        return jo.Call<bool>("getVideoFlag");
    }
    /// <summary>
    /// 展示原生
    /// </summary>
    /// <returns></returns>
    public void showBigNative()
    {
        SendMessageToAndroid(SendAndroid.showBigNative, "");
    }

    public void hideBigNative()
    {
        SendMessageToAndroid(SendAndroid.hideBigNative, "");
    }

    public void checkBigNative()
    {
        SendMessageToAndroid(SendAndroid.checkBigNative, "");
    }
    /// <summary>
    /// 打开更多游戏
    /// </summary>
    public void OpenMoreGame()
    {
        SendMessageToAndroid(SendAndroid.OpenMoreGame, "");
    }
    /// <summary>
    /// 是否是支持退出的渠道包
    /// </summary>
    /// <returns></returns>
    public bool isSupportExit()
    {
        using AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // Asks the activity whether this build's channel provides its own exit dialog.
        return jo.Call<bool>("isSupportExit");
    }
    //统一发送消息到Android
    public void SendMessageToAndroid(int Type, string msg)
    {
        // 构造java类
        using AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");


        using AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        //调用安卓方法，第一个字符串表示Android中方法的名字
        jo.Call("ReciveMessageFromUnity", Type, msg);
    }

    /// <summary>
    /// 获取渠道名
    /// </summary>
    /// <returns></returns>
    public string getChannelName()
    {
        using AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // The Java method name is spelled reqeustChannelValue and must match the activity's method
        // exactly.
        return jo.Call<string>("reqeustChannelValue");
    }

    /// <summary>
    /// Command codes sent from Unity to Android. The activity decides what each number means, so
    /// any change must be made on both sides. The numbers 9 and 10 are skipped.
    /// </summary>
    public class SendAndroid
    {
        public const int InitSDK = 0;


        public const int Login = 1;


        public const int Pay = 2;


        public const int ShowInterVideo = 3;


        public const int BannerAD = 4;


        public const int ShowRewardedVideo = 5;


        public const int Gift = 6;


        public const int payOK = 7;


        public const int Exit = 8;
        public const int ShowSplash = 11;
        public const int queryGameData = 12;
        public const int OpenMoment = 13;
        public const int HideBanner = 14;
        public const int getBigNativeFlag = 15;
        public const int hideBigNative = 16;
        public const int checkBigNative = 17;
        public const int OpenMoreGame = 18;
        public const int showBigNative = 19;
    }

    /// <summary>
    /// Event codes received from Android. They form their own numbering, separate from SendAndroid:
    /// 7 means payOK when sent but onResult when received.
    /// </summary>
    public class FromAndroid
    {
        public const int InitSDKSuccessful = 0;


        public const int InitSDKFail = 1;


        public const int LoginSuccess = 2;


        public const int LoginFail = 3;


        public const int Exit = 4;


        public const int PayResult = 5;


        public const int onRedeemResult = 6;


        public const int onResult = 7;
        public const int onResourceResult = 8;
    }

}
