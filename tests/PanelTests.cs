// Tests of the shop, purchase, achievement and screen-recording rules, on small scenes built here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Every test shares the one static engine and the game's singletons, so none run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PanelTests : IDisposable
{
	readonly List<string> m_log = new List<string>();

	public PanelTests()
	{
		Engine.Reset();
		// Each test is a fresh run: the game's singletons and static events start empty.
		foreach (Type t in typeof(GlobalDefine).Assembly.GetTypes())
			if (!t.ContainsGenericParameters)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsInitOnly && (f.FieldType == t || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
						f.SetValue(null, null);
		Application.dataPath = Path.Combine(RepoRoot(), "Assets");
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "PanelTests-" + Guid.NewGuid());
		Application.platform = RuntimePlatform.Android;
		Application.systemLanguage = SystemLanguage.ChineseSimplified;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Engine.Log = l => { lock (m_log) m_log.Add(l); };
		ChannelSdk.Register();
		SysSerSdk.Register();
	}

	public void Dispose()
	{
		ChannelSdk.Pays = false;
		Engine.Log = Console.WriteLine;
	}

	static string RepoRoot([CallerFilePath] string src = "")
	{
		foreach (string start in new[] { AppContext.BaseDirectory, src })
			for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
				if (File.Exists(Path.Combine(dir, "Assembly-CSharp.sln"))) return dir;
		throw new DirectoryNotFoundException("Assembly-CSharp.sln");
	}

	string[] Log() { lock (m_log) return m_log.ToArray(); }
	bool Logged(string line) { return Log().Contains(line); }

	static GameObject Child(GameObject parent, string name, params Type[] types)
	{
		GameObject g = new GameObject(name, types);
		if (parent != null) g.transform.SetParent(parent.transform, false);
		return g;
	}

	// The shop as PanelShop finds it, with the persistent ThirdPtfMgr and its Android callback.
	static PanelShop BuildShop()
	{
		Child(null, "ThirdPtfMgr", typeof(ThirdPtfMgr), typeof(ThirdPtfCallBack_Android));
		GameObject shop = Child(null, "PanelShop");
		GameObject num = Child(Child(shop, "Owner"), "num");
		foreach (string n in new[] { "1", "2", "3" }) Child(num, n, typeof(Image));
		Child(shop.transform.Find("Owner").gameObject, "max");
		GameObject goods = Child(shop, "goods");
		for (int i = 1; i <= 4; i++)
		{
			GameObject item = Child(goods, "item" + i);
			Child(item, "name", typeof(RectTransform), typeof(Image));
			Child(item, "price", typeof(Text));
			Child(item, "Button", typeof(Button));
		}
		PanelShop panel = shop.AddComponent<PanelShop>();
		Engine.Frame(0.02f);
		return panel;
	}

	[Fact]
	public void ShopShowsEachGoodsPrice()
	{
		PanelShop shop = BuildShop();
		string[] prices = Enumerable.Range(1, 4).Select(i => shop.transform.Find("goods/item" + i + "/price").GetComponent<Text>().text).ToArray();
		Assert.Equal(new[] { "¥1", "¥6", "¥12", "¥25" }, prices);
	}

	[Theory]
	[InlineData(1, 2)]
	[InlineData(2, 15)]
	[InlineData(3, 40)]
	[InlineData(4, 100)]
	public async Task PaidGoodsAddTheirCoins(int nItem, int nCoins)
	{
		// The data server: a listener on the loopback that takes HttpMgr's posts.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		using HttpListener server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		GlobalDefine.DATA_URL = "http://127.0.0.1:" + port + "/";
		var post = server.GetContextAsync();

		PlayerPrefs.SetInt(GlobalDefine.DATA_GOLD_NUM, 3);
		PlayerPrefs.SetInt("Data_Key_Rich", 5);
		PanelShop shop = BuildShop();
		GameObject btn = shop.transform.Find("goods/item" + nItem + "/Button").gameObject;
		// Unpaid: the first click initialises, the second logs in, the third buys and is refused.
		for (int i = 0; i < 3; i++) shop.OnClickGoods(btn);
		Assert.True(ThirdPtfMgr.Instance.IsInit && ThirdPtfMgr.Instance.IsSDKLoginIn);
		Assert.Contains(Log(), l => l.StartsWith("sdk: Purchase " + GlobalDefine.ARR_IOS_PRODUCT_ID[nItem - 1]));
		Assert.Equal(3, PlayerDataMgr.GetInstance().GoldNum);
		(await post.WaitAsync(TimeSpan.FromSeconds(5))).Response.Close();
		post = server.GetContextAsync();

		ChannelSdk.Pays = true;
		shop.OnClickGoods(btn);
		Assert.Equal(3 + nCoins, PlayerDataMgr.GetInstance().GoldNum);
		Assert.Equal(3 + nCoins, PlayerPrefs.GetInt(GlobalDefine.DATA_GOLD_NUM));
		Assert.Equal(5 + nCoins, PlayerPrefs.GetInt("Data_Key_Rich"));
		Assert.Contains(Log(), l => l.StartsWith("sdk: CommitLeaderboards 0 " + (5 + nCoins)));
		HttpListenerContext ctx = await post.WaitAsync(TimeSpan.FromSeconds(5));
		HttpListenerRequest req = ctx.Request;
		Assert.Equal("/item_count/", req.Url.AbsolutePath);
		Assert.Equal("10001|200|1|" + (3 + nCoins) + "|0", new StreamReader(req.InputStream).ReadToEnd());
		ctx.Response.Close();
	}

	[Fact]
	public void AllClicksAndAllSkillsEachGiveTheirAchievementOnce()
	{
		Child(null, "ThirdPtfMgr", typeof(ThirdPtfMgr), typeof(ThirdPtfCallBack_Android));
		Engine.Frame(0.02f);
		ThirdPtfMgr.Instance.SDKInit();
		ThirdPtfMgr.Instance.ShowLoginView();
		AchievementDataMgr ach = AchievementDataMgr.GetInstance();
		var clicks = (AchievementDataMgr.eClickType[])Enum.GetValues(typeof(AchievementDataMgr.eClickType));
		foreach (var c in clicks.Where(c => c != AchievementDataMgr.eClickType.E_CLICK_END && c != AchievementDataMgr.eClickType.E_CLICK_AUDIO))
		{
			ach.CheckClickState(c);
			ach.CheckClickState(c);
		}
		Assert.Equal(1, PlayerPrefs.GetInt("DATA_CLICK_TASK"));
		Assert.Equal(0, PlayerPrefs.GetInt("DATA_CLICK_AUDIO"));
		Assert.DoesNotContain(Log(), l => l.StartsWith("sdk: CommitAchievements"));
		ach.CheckClickState(AchievementDataMgr.eClickType.E_CLICK_AUDIO);
		ach.CheckClickState(AchievementDataMgr.eClickType.E_CLICK_PAUSE);
		Assert.Single(Log(), l => l.StartsWith("sdk: CommitAchievements 1"));

		var skills = (AchievementDataMgr.eUseSkillType[])Enum.GetValues(typeof(AchievementDataMgr.eUseSkillType));
		foreach (var s in skills.Where(s => s != AchievementDataMgr.eUseSkillType.E_USESKILL_END)) ach.CheckUseSkillState(s);
		Assert.Single(Log(), l => l.StartsWith("sdk: CommitAchievements 3"));
		Assert.Equal(1, PlayerPrefs.GetInt("DATA_USE_GHOST"));

		// A later run reads what is done from PlayerPrefs and gives nothing again.
		ach = new AchievementDataMgr();
		ach.CheckClickState(AchievementDataMgr.eClickType.E_CLICK_SHOP);
		ach.CheckUseSkillState(AchievementDataMgr.eUseSkillType.E_DING);
		Assert.Equal(2, Log().Count(l => l.StartsWith("sdk: CommitAchievements")));
	}

	[Fact]
	public void RecordButtonDrivesTheSdkAndTheIndicatorFollowsItsAnswer()
	{
		SysSerMgr mgr = Child(null, "SysSerMgr", typeof(SysSerMgr)).GetComponent<SysSerMgr>();
		GameObject top = Child(null, "PanelTop");
		GameObject record = Child(top, "Record", typeof(Animator));
		GameObject point = Child(record, "Image (3)");
		GameObject btn = Child(top, "Btn_Record");
		top.AddComponent<PanelTop>();
		Engine.Frame(0.02f);
		Assert.False(record.activeSelf);

		Engine.Click(btn);
		Assert.True(Logged("sdk: SysSer.StartRecord -> 0"));
		Assert.Equal(SysSerMgr.eRecordState.e_RecrodIng, mgr.m_eRecordState);
		Assert.True(record.activeSelf && point.activeSelf && record.GetComponent<Animator>().enabled);

		Engine.Click(btn);
		Assert.True(Logged("sdk: SysSer.StopRecord"));
		Assert.Equal(SysSerMgr.eRecordState.e_RecordStop, mgr.m_eRecordState);
		Assert.False(record.activeSelf || point.activeSelf || record.GetComponent<Animator>().enabled);

		mgr.DiscardRecord();
		mgr.DisplayRecord();
		Assert.True(Logged("sdk: SysSer.DiscardRecord") && Logged("sdk: SysSer.DisplayRecord"));

		// An SDK that refuses: the indicator stays off and the next click asks again.
		AndroidJavaClass.Register("com.channel.sdk.SysSer", (m, a) => { });
		Engine.Click(btn);
		Assert.Equal(SysSerMgr.eRecordState.e_RecordReady, mgr.m_eRecordState);
		mgr.OnNotifyStartRecordResult("1");
		Assert.Equal(SysSerMgr.eRecordState.e_RecordStop, mgr.m_eRecordState);
		Assert.False(record.activeSelf);
	}
}
