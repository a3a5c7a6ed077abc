/*
 * Game-side facade over MarReceive for ads, channel name and exit handling. It also acts as the ad
 * listener that MarReceive calls with rewarded-video results. Start registers it with MarReceive,
 * so it relies on MarReceive's Awake having set MarReceive.Instance. ShowVideo keeps one pending
 * callback, and RewardVideo later invokes it with whether the result code was "1". Most flag
 * queries catch exceptions from the Java bridge and report false.
 */
using UnityEngine;
using System;

public class SdkSystem : ADListener
{
    private static SdkSystem instance;
    /// <summary>
    /// Holds at most one pending rewarded-video callback. A new ShowVideo call replaces any earlier
    /// one.
    /// </summary>
    private Action<bool> videoCall;

    public static SdkSystem Instance
    {
        get { return instance; }
    }
    //初始化
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        var loginInstance = SdkLogin.Instance;
        MarReceive.Instance.initADListener(this);
		
        DontDestroyOnLoad (this);
    }

    /// <summary>
    /// 开启banner
    /// 只开启1个banner
    /// </summary>
    public void ShowBanner(string msg)
    {
        Debug.Log("SdkSystem ShowBanner");
        // Hides first so only one banner stays visible. The msg argument is not forwarded, and the
        // payload sent is always "0".
        MarReceive.Instance.HideBanner();
        MarReceive.Instance.ShowBanner("0");
    }
    /// <summary>
    /// 关闭banner
    /// 关闭所有的banner
    /// </summary>
    public void HideBanner()
    {
        Debug.Log("SdkSystem HideBanner");
        MarReceive.Instance.HideBanner();
    }

    /// <summary>
    /// 显示开屏
    /// </summary>
    public void ShowSplash()
    {
        Debug.Log("SdkSystem ShowSplash");
        MarReceive.Instance.ShowSplash();
    }

    /// <summary>
    /// 显示插屏广告
    /// </summary>
    public void ShowInters()
    {
        Debug.Log("SdkSystem ShowInters");
        MarReceive.Instance.ShowInters();
    }

    /// <summary>
    /// 查询插屏广告是否成功加载并设置了显示间隔
    /// </summary>
    public bool GetIntersFlag()
    {
        try
        {
            // The log and the return value come from two separate calls, so the activity is asked
            // twice.
            Debug.Log("SdkSystem GetIntersFlag: " + MarReceive.Instance.getIntersFlag());
            return MarReceive.Instance.getIntersFlag();
        }
        catch
        {
            Debug.Log("SdkSystem GetIntersFlag: false");
            return false;
        }
    }

    /// <summary>
    /// 查询是否存在激励视频
    /// </summary>
    public bool GetVideoFlag()
    {
        try
        {
            Debug.Log("SdkSystem GetVideoFlag: " + MarReceive.Instance.getVideoFlag());
            return MarReceive.Instance.getVideoFlag();
        }
        catch
        {
            Debug.Log("SdkSystem GetVideoFlag: false");
            return false;
        }
    }
    /// <summary>
    /// 显示激励视频，视频播放完成后回调
    /// </summary>
    /// <param name="action">激励视频播放结束后的回调，参数表示是否播放完成</param>
    public void ShowVideo(Action<bool> action)
    {
        // The callback is stored before the video is requested, so it is already in place if the
        // result comes back quickly.
        this.videoCall = action;
        if (GetVideoFlag())
        {
            MarReceive.Instance.ShowReward();
        }
        else
        {
            // With no video available, the callback is dropped and never called, so the caller
            // gets no answer at all.
            videoCall = null;
        }
    }
    /// <summary>
    /// 激励广告回调
    /// </summary>
    /// <param name="code">1--成功 0--失败</param>
    public override void RewardVideo(string code)
    {
        // Any code other than "1", including "0", counts as not completed.
        if (code == "1")
        {
            Debug.Log("SdkSystem RewardVideo: true");
        }
        else
        {
            Debug.Log("SdkSystem RewardVideo: false");
        }
        videoCall.Invoke(code == "1");
        // Clearing the callback after invoking it means each stored callback runs at most once.
        videoCall = null;
    }

    /// <summary>
    /// 获取渠道名
    /// </summary>
    /// <returns></returns>
    public string GetChannelName()
    {
        Debug.Log("SdkSystem getChannelName: " + MarReceive.Instance.getChannelName());

        // Unlike the flag queries, this has no try/catch, so a failing Java call reaches the
        // caller.
        return MarReceive.Instance.getChannelName();
    }
    /// <summary>
    /// 查询渠道是否支持退出弹框
    /// </summary>
    /// <returns></returns>
    public bool IsSupportExit()
    {
        try
        {
            Debug.Log("SdkSystem IsSupportExit: " + MarReceive.Instance.isSupportExit());
            return MarReceive.Instance.isSupportExit();
        }
        catch
        {
            Debug.Log("SdkSystem IsSupportExit: false");
            return false;
        }
    }
    /// <summary>
    /// 退出弹框
    /// </summary>
    public void Exit()
    {
        Debug.Log("SdkSystem Exit");
        MarReceive.Instance.Exit();
    }
    /// <summary>
    /// 打开更多游戏界面
    /// </summary>
    public void OpenMoreGame()
    {
        Debug.Log("SdkSystem OpenMoreGame");
        MarReceive.Instance.OpenMoreGame();
    }
    /// <summary>
    /// 获取原生广告是否加载成功
    /// </summary>
    /// <returns></returns>
    public bool GetBigNativeFlag()
    {
        try
        {
            // Asks the activity only once here, unlike GetIntersFlag and GetVideoFlag.
            var isLoaded = MarReceive.Instance.getBigNativeFlag();
            if (isLoaded)
            {
                Debug.Log("SdkSystem GetBigNativeFlag: true");
                return true;
            }
            else
            {
                Debug.Log("SdkSystem GetBigNativeFlag: false");
                return false;
            }
        }
        catch
        {
            Debug.Log("SdkSystem GetBigNativeFlag: false");
            return false;
        }
    }
    /// <summary>
    /// 展示原生广告
    /// </summary>
    public void ShowBigNative()
    {
        Debug.Log("SdkSystem ShowBigNative");
        MarReceive.Instance.showBigNative();
    }

    public void HideBigNative()
    {
        Debug.Log("SdkSystem HideBigNative");
        MarReceive.Instance.hideBigNative();
    }

    public void CheckBigNative()
    {
        Debug.Log("SdkSystem CheckBigNative");
        // Any exception from the bridge is swallowed, so a failed check goes unnoticed.
        try
        {
            MarReceive.Instance.checkBigNative();
        }
        catch { }
    }

    public void HideAdvertising()
    {
        // Only the banner and the big native ad are hidden. Interstitials are left alone.
        HideBanner();
        HideBigNative();
    }
}
