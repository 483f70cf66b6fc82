// Stands in for the channel SDK's Java class com.channel.sdk.ThirdPtf, reached through AndroidJavaClass.
using UnityEngine;

public static class ChannelSdk
{
	// The stand-in account every login answers with, as "uid,channel".
	public const string User = "10001,200";
	// Only tests set this: then purchases are paid; otherwise every purchase answers unpaid.
	public static bool Pays;

	public static void Register()
	{
		AndroidJavaClass.Register("com.channel.sdk.ThirdPtf", thirdPtf);
	}

	static void thirdPtf(string method, object[] args)
	{
		string answer = null;
		if (method == "SDKInit") answer = json("InitSDK", 0, "");
		else if (method == "ShowloginView") answer = json("Login", 0, User);
		else if (method == "Purchase") answer = json("Pay", Pays ? 0 : 1, "");
		Debug.Log("sdk: " + string.Join(" ", method, string.Join(" ", args)).Trim() + (answer != null ? " -> " + answer : ""));
		ThirdPtfCallBack_Android cb = Object.FindObjectOfType<ThirdPtfCallBack_Android>();
		if (answer != null && cb != null)
			cb.gameObject.SendMessage("OnGameSdkCallback", answer);
	}

	static string json(string type, int code, string data)
	{
		return "{\"callbackType\":\"" + type + "\",\"code\":" + code + ",\"data\":\"" + data + "\"}";
	}
}
