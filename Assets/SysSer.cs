/*
 * Forwards screen-recording commands to a Java class on Android; each public method checks the
 * platform and, only on Android, calls the Java static method of the same name with no arguments,
 * so elsewhere every call does nothing.
 */
using UnityEngine;

// Android 端录屏功能对接
public class SysSer
{
    private const string SDK_JAVA_CLASS = "com.channel.sdk.SysSer";

    private static void callSdkApi(string apiName, params object[] args)
    {
        Debug.Log("Unity3D " + apiName + " calling...");
        // A Java class handle is created per call and disposed by the using block, so none is kept
        // between calls.
        using (AndroidJavaClass jc = new AndroidJavaClass(SDK_JAVA_CLASS))
        {
            jc.CallStatic(apiName, args);
        }
    }

    public static void StartRecord()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            callSdkApi("StartRecord");
        }
    }
    public static void StopRecord()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            callSdkApi("StopRecord");
        }
    }
    public static void DiscardRecord()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            callSdkApi("DiscardRecord");
        }
    }
    public static void DisplayRecord()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            callSdkApi("DisplayRecord");
        }
    }
}
