using UnityEngine;

// Android 端录屏功能对接
public class SysSer
{
    private const string SDK_JAVA_CLASS = "com.channel.sdk.SysSer";

    private static void callSdkApi(string apiName, params object[] args)
    {
        Debug.Log("Unity3D " + apiName + " calling...");
        using (AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS))
        {
            jc.CallStatic(apiName, args);
        }
    }

    public static void StartRecord()
    {
    }
    public static void StopRecord()
    {
    }
    public static void DiscardRecord()
    {
    }
    public static void DisplayRecord()
    {
    }
}
