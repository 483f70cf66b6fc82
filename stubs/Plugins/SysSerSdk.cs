// Stands in for the recording SDK's Java class com.channel.sdk.SysSer, reached through AndroidJavaClass.
using UnityEngine;

public static class SysSerSdk
{
	public static void Register()
	{
		AndroidJavaClass.Register("com.channel.sdk.SysSer", call);
	}

	// Recording always starts: "0" goes back to SysSerMgr, as the SDK's callback message does.
	static void call(string method, object[] args)
	{
		Debug.Log("sdk: SysSer." + method + (method == "StartRecord" ? " -> 0" : ""));
		if (method == "StartRecord" && SysSerMgr.Instance != null)
			SysSerMgr.Instance.gameObject.SendMessage("OnNotifyStartRecordResult", "0");
	}
}
