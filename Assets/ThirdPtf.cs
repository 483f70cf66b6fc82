/*
 * Bridges the game to an Android platform SDK for init, login, payment, leaderboards and
 * achievements. ThirdPtf sends requests by calling Java static methods and does nothing off
 * Android. ThirdPtfCallBack_Android receives results as JSON strings in OnGameSdkCallback,
 * dispatches on callbackType and passes successes on to ThirdPtfMgr.Instance. Init reports
 * SDKInitFinished, login hands the SDK's data string to SDKLoginIn, payment reports "0" or "1" to
 * SDKPurchaseFinished, and the exit callback quits the application.
 */
using UnityEngine;

using System.Collections.Generic;
using LitJson;

public class ThirdPtf
{
    private const string SDK_JAVA_CLASS = "com.channel.sdk.ThirdPtf";

    private static void callSdkApi(string apiName, params object[] args)
    {
        Debug.Log("Unity3D " + apiName + " calling...");
        // Arguments are passed through params, so CommitLeaderboards sends an int and a long, and
        // these types must match the Java method's parameters.
        using (AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS))
        {
            jc.CallStatic(apiName, args);
        }
    }

    // 初始化第三方SDK
    public static void SDKInit()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            callSdkApi("SDKInit");
        }
    }

    // 显示 登陆界面
    public static void ShowLoginView()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            callSdkApi("ShowloginView");
        }
    }

    // 支付
    public static void Purchase(string data)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            callSdkApi("Purchase", data);
        }
    }

    // 显示排行榜
    public static void ShowLeaderboards()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            callSdkApi("ShowLeaderboards");
        }
    }
    public static void CommitLeaderboards(int nIdx, long score)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            callSdkApi("CommitLeaderboards", nIdx, score);
        }
    }

    // 显示成就
    public static void ShowAchievements()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            callSdkApi("ShowAchievements");
        }
    }

    // 提交成就
    public static void CommitAchievements(int nIdx)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            callSdkApi("CommitAchievements", nIdx);
        }
    }

    private static void HandleProgressReported(bool success)
    {
        Debug.Log("*** HandleProgressReported: success = " + success);
    }
}



public class ThirdPtfCallBack_Android : MonoBehaviour
{
    static Dictionary<string, int> cz;

    public ThirdPtfCallBack_Android()
    {
    }
    /// <summary>
    /// Expects a JSON object with a callbackType string, an integer code and a data value; for the
    /// handled types the (string) casts need data to be a JSON string.
    /// </summary>
    public void OnGameSdkCallback(string jsonstr)
    {
        Debug.Log("SdkCallbackMessage - OnGameSdkCallback message: jsonstr=" + jsonstr);
        JsonData json = JsonMapper.ToObject(jsonstr);

        string callbackType = (string)json["callbackType"];
        int code = (int)json["code"];
        JsonData data = json["data"];

        // Types with empty cases are accepted and ignored, as are any types not listed.
        switch (callbackType)
        {
            case "InitSDK":// android
                OnInitResult(code, (string)data);
                break;
            case "Login":
                OnLoginResult(code, (string)data);
                break;
            case "Logout":// android
                OnLogout(code, (string)data);
                break;
            case "FloatMenu":
                break;
            case "UserCenter":
                break;
            case "EnterUI":
                break;
            case "Pay":
                // The pay data is not read; only code decides the result.
                OnPayCallback(code,"");
                break;
            case "UPointCharge":
                break;
            case "IsUCVip":
                break;
            case "GetUCVipInfo":
                break;
            case "ExitSDK":
                OnExitSDK(code, (string)data);
                break;
            case "WxShare":
                OnWxShare(code, (string)data);
                break;
        }
    }

    private void OnInitResult(int code, string msg)
    {
        Debug.Log(string.Format("OnGameSdkCallback - OnInitResult: code={0}, msg={1}", code, msg));
        // Only code 0 notifies the manager, with a null argument; a failed init is just logged.
        if (code == 0)
        {
            Debug.Log("init succeeded");
            ThirdPtfMgr.Instance.SDKInitFinished(null);
            
        }
        else
        {
			
        }
    }

    // 回调参数 存储了登陆 信息
    private void OnLoginResult(int code, string msg)
    {
        Debug.Log(string.Format("OnGameSdkCallback - OnLoginResult: code={0}, msg={1}", code, msg));
        if (code == 0)
        {
            Debug.Log("login success!");
            // The SDK's data string is passed on unchanged as the login info.
            ThirdPtfMgr.Instance.SDKLoginIn(msg);
        }
    }

    private void OnLogout(int code, string msg)
    {
        Debug.Log(string.Format("OnGameSdkCallback - OnLogout: code={0}, msg={1}", code, msg));
        if (code == 0)
        {
            Debug.Log("Logout Suc!");
        }
        else 
        {
            Debug.Log("Logout Error!");
        }
    }

    // android 退出 光环sdk 后游戏也退出
    private void OnExitSDK(int code, string msg)
    {
        Debug.Log("SDK ensure exit!");
        // Quits whatever the code, so any exit callback ends the game.
        Application.Quit();
    }

    private void OnPayCallback(int code,string msg)
    {
        Debug.Log("pay callback");

        // Code 0 maps to "0" and any other code to "1", the same convention SysSerMgr uses, where
        // "0" means success.
        if (code == 0)
        {
            ThirdPtfMgr.Instance.SDKPurchaseFinished("0");
        }
        else 
        {
            ThirdPtfMgr.Instance.SDKPurchaseFinished("1");
        }
    }

    /// <summary>
    /// 分享回调
    /// </summary>
    /// <param name="code"></param>
    /// <param name="msg"></param>
    private void OnWxShare(int code, string msg)
    {
        // Only logged; the share result does not reach the game.
        Debug.Log("android wxShare finished");
        
    }
}
