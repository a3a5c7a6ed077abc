using UnityEngine;

/// <summary>
/// 登录接口实现
/// </summary>
public class SdkLogin : LoginListener
{

    private static SdkLogin instance;
    /// <summary>
    /// Created lazily on first access, as a component of its own kept across scene loads, which
    /// also registers the listener and starts a login.
    /// </summary>
    public static SdkLogin Instance { 

		get {
			if (instance == null) {
				instance = new GameObject ("SdkLogin").AddComponent<SdkLogin> ();
				DontDestroyOnLoad (instance.gameObject);
				instance.Init ();
			}
			return instance;
		}
	}

	private void Init()
	{
        MarReceive.Instance.initLoginListener (this);
        login();
    }

    /// <summary>
    /// 登录SDK
    /// </summary>
    public void login()
    {
        Debug.Log("SdkSystem Login");
        MarReceive.Instance.Login ();
    }

    public override void InitSDKFail()
    {
        Debug.Log("初始化失败");
    }

    public override void InitSDKSuccessful()
    {
        Debug.Log("初始化成功");
        
    }

    public override void LoginFail()
    {
        Debug.Log("登录失败");
        MarReceive.Instance.isLogin = false;
    }

    public override void LoginSuccess()
    {
        Debug.Log("登录成功");
        // Waits one second before calling StartGame through Invoke, which finds the method by
        // name.
        Invoke("StartGame",1f);
        MarReceive.Instance.isLogin =true;
    }
}
