// Tests of the pause menu, shop, task panel, sound, screen recording, achievements and language: their rules on small
// scenes built here, and the jobs through the Battle_new scene as the host builds it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Every test shares the one static engine and the game's singletons, so none run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh run, with the platform set to Android and the network reachable
/// over LAN before the ChannelSdk and SysSerSdk classes are registered. Every engine log line lands
/// in m_log, so the tests can check for "sdk: ..." lines.
/// </summary>
public class PanelTests : GameTest
{
	/// <summary>
	/// Both Fresh's writer and Log's reader lock this list, so a copy is never taken while a line
	/// is being added.
	/// </summary>
	readonly List<string> m_log = new List<string>();

	public PanelTests()
	{
		// Fresh clears the engine and the game's singletons before anything below registers, so
		// nothing from an earlier test carries over.
		Fresh(l => { lock (m_log) m_log.Add(l); });
		Application.platform = RuntimePlatform.Android;
		// The shop checks reachability before it calls the SDK; "net off" in the battle test flips
		// this to show the tips panel instead.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		ChannelSdk.Register();
		SysSerSdk.Register();
	}


	/// <summary>
	/// Returns a snapshot, so assertions can enumerate it while more lines may still arrive.
	/// </summary>
	string[] Log() { lock (m_log) return m_log.ToArray(); }
	/// <summary>
	/// Matches a whole line exactly; tests that check only a prefix use Log() with StartsWith
	/// instead.
	/// </summary>
	bool Logged(string line) { return Log().Contains(line); }

	/// <summary>
	/// With a parent, SetParent with worldPositionStays false keeps the child at its local origin
	/// under that parent; a null parent leaves it at the scene root.
	/// </summary>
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
		// Owner/num holds one Image per digit of the coin count, and "max" is its sibling; the
		// battle shop test later reads these same paths.
		GameObject num = Child(Child(shop, "Owner"), "num");
		foreach (string n in new[] { "1", "2", "3" }) Child(num, n, typeof(Image));
		Child(shop.transform.Find("Owner").gameObject, "max");
		GameObject goods = Child(shop, "goods");
		// There are four goods, each with the name, price and button paths that
		// ShopShowsEachGoodsPrice and OnClickGoods look up.
		for (int i = 1; i <= 4; i++)
		{
			GameObject item = Child(goods, "item" + i);
			Child(item, "name", typeof(RectTransform), typeof(Image));
			Child(item, "price", typeof(Text));
			Child(item, "Button", typeof(Button));
		}
		PanelShop panel = shop.AddComponent<PanelShop>();
		// One frame is run so the panel's setup has happened, and prices are filled in, before the
		// shop is returned.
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

	/// <summary>
	/// Each case pairs a goods item with the coins it grants. For example, item 2 from 3 gold gives
	/// 18 gold and raises Rich from 5 to 20.
	/// </summary>
	[Theory]
	[InlineData(1, 2)]
	[InlineData(2, 15)]
	[InlineData(3, 40)]
	[InlineData(4, 100)]
	public void PaidGoodsAddTheirCoins(int nItem, int nCoins)
	{
		using DataServer server = new DataServer(l => { });
		// Points HttpMgr at this test's server, so Posted can read what the shop sends.
		GlobalDefine.DATA_URL = server.Url;
		// The starting values 3 and 5 differ, so each sum below shows which counter it came from.
		PlayerPrefs.SetInt(GlobalDefine.DATA_GOLD_NUM, 3);
		PlayerPrefs.SetInt("Data_Key_Rich", 5);
		PanelShop shop = BuildShop();
		GameObject btn = shop.transform.Find("goods/item" + nItem + "/Button").gameObject;
		// Unpaid: the first click initialises, the second logs in, the third buys and is refused.
		for (int i = 0; i < 3; i++) shop.OnClickGoods(btn);
		Assert.True(ThirdPtfMgr.Instance.IsInit && ThirdPtfMgr.Instance.IsSDKLoginIn);
		Assert.Contains(Log(), l => l.StartsWith("sdk: Purchase " + GlobalDefine.ARR_IOS_PRODUCT_ID[nItem - 1]));
		// The refused purchase leaves the gold at 3, yet a post carrying that gold still goes out.
		Assert.Equal(3, PlayerDataMgr.GetInstance().GoldNum);
		Assert.Equal("item_count/ 10001|200|1|3|0", Posted(server, 1));

		// From here on the channel SDK accepts payments; Dispose sets this back to false for the
		// next test.
		ChannelSdk.Pays = true;
		shop.OnClickGoods(btn);
		// For item 4 this gives 103 gold in memory and in PlayerPrefs, Rich 105, a leaderboard
		// commit of 105 and a second post with 103.
		Assert.Equal(3 + nCoins, PlayerDataMgr.GetInstance().GoldNum);
		Assert.Equal(3 + nCoins, PlayerPrefs.GetInt(GlobalDefine.DATA_GOLD_NUM));
		Assert.Equal(5 + nCoins, PlayerPrefs.GetInt("Data_Key_Rich"));
		Assert.Contains(Log(), l => l.StartsWith("sdk: CommitLeaderboards 0 " + (5 + nCoins)));
		Assert.Equal("item_count/ 10001|200|1|" + (3 + nCoins) + "|0", Posted(server, 2));
	}

	[Fact]
	public void AllClicksAndAllSkillsEachGiveTheirAchievementOnce()
	{
		Child(null, "ThirdPtfMgr", typeof(ThirdPtfMgr), typeof(ThirdPtfCallBack_Android));
		Engine.Frame(0.02f);
		// These calls initialise and log in directly, as the shop's first two clicks do.
		ThirdPtfMgr.Instance.SDKInit();
		ThirdPtfMgr.Instance.ShowLoginView();
		AchievementDataMgr ach = AchievementDataMgr.GetInstance();
		var clicks = (AchievementDataMgr.eClickType[])Enum.GetValues(typeof(AchievementDataMgr.eClickType));
		// Every click type except the END marker and AUDIO is clicked twice; the repeat must add
		// nothing.
		foreach (var c in clicks.Where(c => c != AchievementDataMgr.eClickType.E_CLICK_END && c != AchievementDataMgr.eClickType.E_CLICK_AUDIO))
		{
			ach.CheckClickState(c);
			ach.CheckClickState(c);
		}
		// With every type but audio clicked, the task flag is set but the audio one is not, and no
		// achievement has been sent yet.
		Assert.Equal(1, PlayerPrefs.GetInt("DATA_CLICK_TASK"));
		Assert.Equal(0, PlayerPrefs.GetInt("DATA_CLICK_AUDIO"));
		Assert.DoesNotContain(Log(), l => l.StartsWith("sdk: CommitAchievements"));
		// Clicking audio completes the set and sends achievement 1; clicking pause once more must
		// not send it again.
		ach.CheckClickState(AchievementDataMgr.eClickType.E_CLICK_AUDIO);
		ach.CheckClickState(AchievementDataMgr.eClickType.E_CLICK_PAUSE);
		Assert.Single(Log(), l => l.StartsWith("sdk: CommitAchievements 1"));

		var skills = (AchievementDataMgr.eUseSkillType[])Enum.GetValues(typeof(AchievementDataMgr.eUseSkillType));
		// Each skill type except the END marker is used once, which sends achievement 3 exactly
		// once.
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
		// PanelTop is built with the Record indicator (an Animator), its "Image (3)" point and
		// Btn_Record. After its first frame the indicator is hidden.
		SysSerMgr mgr = Child(null, "SysSerMgr", typeof(SysSerMgr)).GetComponent<SysSerMgr>();
		GameObject top = Child(null, "PanelTop");
		GameObject record = Child(top, "Record", typeof(Animator));
		GameObject point = Child(record, "Image (3)");
		GameObject btn = Child(top, "Btn_Record");
		top.AddComponent<PanelTop>();
		Engine.Frame(0.02f);
		Assert.False(record.activeSelf);

		// The first click starts recording; the SDK returns 0, and the state, the indicator, the
		// point and the Animator all turn on.
		Engine.Click(btn);
		Assert.True(Logged("sdk: SysSer.StartRecord -> 0"));
		Assert.Equal(SysSerMgr.eRecordState.e_RecrodIng, mgr.m_eRecordState);
		Assert.True(record.activeSelf && point.activeSelf && record.GetComponent<Animator>().enabled);

		// The second click stops it and turns all of them off again.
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

	// ---- the jobs, through the Battle_new scene ----

	// Stage 3 from a save with that gold, played past its intro and task panel.
	void Play(string lang = "zh", int gold = 0)
	{
		// Stage 3 is both unlocked and last played, so Main's start button loads it; gold goes in
		// as one more PlayerPrefs key.
		Saved(3, 3, (GlobalDefine.DATA_GOLD_NUM, gold));
		Load(lang);
		Run("tap", "wait 6");
	}

	// Shows the top bar and taps one of its buttons.
	string Top(string btn) { return Run("click Canvas/BtnShowPause", "click Canvas/PanelTop/" + btn); }
	static bool Active(string path) { return Game.Find(path).activeSelf; }
	/// <summary>
	/// Returns the sprite's name, which the tests compare against image names such as SZ_7.
	/// </summary>
	static string Sprite(string path) { return Game.Find(path).GetComponent<Image>().sprite.name; }
	static string Text(string path) { return Game.Find(path).GetComponent<Text>().text; }

	[Fact]
	public void Pause_StopsTime_CreditsOpenAndClose_SdkViewsAskLoginFirst_BackResumes_HomeGoesToMain()
	{
		Play();
		Top("BtnPause");
		// Pausing disables the joystick and sets timeScale to 0.
		Assert.True(Active("Canvas/PanelPause") && !PlayerDataMgr.GetInstance().m_mainJoystick.enable);
		Assert.Equal(0, Time.timeScale);
		Run("click Canvas/PanelPause/Btn/Btn_Show");
		// The credits are the first child of PanelPos. While they show, the Home button is hidden.
		GameObject credits = Game.Find("Canvas/PanelPause/PanelPos").transform.GetChild(0).gameObject;
		Assert.True(credits.activeSelf && credits.transform.Find("Tex").gameObject.activeSelf && !Active("Canvas/PanelPause/Btn/Btn_Home"));
		Run("click Canvas/PanelPause/Btn/Btn_Back");
		Assert.True(!credits.activeSelf && Active("Canvas/PanelPause/Btn/Btn_Home") && Active("Canvas/PanelPause"));

		// With login cleared, the first Leaderboards click only shows the login view; the second
		// then opens the leaderboards.
		ThirdPtfMgr.Instance.IsSDKLoginIn = false;
		string first = Run("click Canvas/PanelPause/Btn/Btn_Leaderboards");
		Assert.True(first.Contains("sdk: ShowloginView") && !first.Contains("sdk: ShowLeaderboards"));
		Assert.Contains("sdk: ShowLeaderboards", Run("click Canvas/PanelPause/Btn/Btn_Leaderboards"));
		Assert.Contains("sdk: ShowAchievements", Run("click Canvas/PanelPause/Btn/Btn_Achievements"));

		Run("click Canvas/PanelPause/Btn/Btn_Back");
		Assert.True(!Active("Canvas/PanelPause") && PlayerDataMgr.GetInstance().m_mainJoystick.enable);
		Assert.Equal(1, Time.timeScale);
		// Sending the app away and bringing it back opens the pause panel and stops time again.
		// Home then loads Main with timeScale back at 1.
		Run("away", "back");
		Assert.True(Active("Canvas/PanelPause"));
		Assert.Equal(0, Time.timeScale);
		Assert.Contains("scene loaded: Main", Run("click Canvas/PanelPause/Btn/Btn_Home", "wait 0.5"));
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void Shop_ShowsCoinsAndPrices_OfflineOnlyTips_UnpaidAddsNothing_PaidAddsCoinsRichAndPost()
	{
		Play(gold: 7);
		Top("BtnStore");
		Assert.True(Active("Canvas/PanelShop"));
		Assert.Equal(0, Time.timeScale);
		// A gold count of 7 shows as a single digit sprite, with the second digit and "max"
		// hidden.
		Assert.Equal("SZ_7", Sprite("Canvas/PanelShop/Owner/num/1"));
		Assert.False(Active("Canvas/PanelShop/Owner/num/2") || Active("Canvas/PanelShop/Owner/max"));
		Assert.Equal("¥6", Text("Canvas/PanelShop/goods/item2/price"));

		// Offline, a click reaches no SDK and shows the FHTS_05 tip instead.
		Run("net off");
		Assert.DoesNotContain("sdk:", Run("click Canvas/PanelShop/goods/item2/Button"));
		Assert.Equal("FHTS_05", Sprite("Canvas/PanelWarnTips/root/Image"));
		Run("net on");
		ThirdPtfMgr.Instance.IsSDKLoginIn = false;
		Assert.Contains("sdk: ShowloginView", Run("click Canvas/PanelShop/goods/item2/Button"));
		Assert.Contains("sdk: Purchase " + GlobalDefine.ARR_IOS_PRODUCT_ID[1] + " ", Run("click Canvas/PanelShop/goods/item2/Button"));
		Assert.Equal(7, PlayerDataMgr.GetInstance().GoldNum);
		// As in the small-scene test, the refused purchase still posts the unchanged gold of 7.
		Assert.Equal("item_count/ 10001|200|1|7|0", Posted(m_game.Server, 1));

		ChannelSdk.Pays = true;
		// Paying for item 2 adds 15: gold goes from 7 to 22, Rich from 0 to 15, and the second
		// digit becomes SZ_2.
		Assert.Contains("sdk: CommitLeaderboards 0 15", Run("click Canvas/PanelShop/goods/item2/Button"));
		Assert.Equal(22, PlayerPrefs.GetInt(GlobalDefine.DATA_GOLD_NUM));
		Assert.Equal(15, PlayerPrefs.GetInt("Data_Key_Rich"));
		Assert.Equal("SZ_2", Sprite("Canvas/PanelShop/Owner/num/2"));
		Assert.Equal("item_count/ 10001|200|1|22|0", Posted(m_game.Server, 2));
		// Ten purchases of item 4 raise the gold beyond what the digits show, so "max" replaces
		// them.
		for (int i = 0; i < 10; i++) Run("click Canvas/PanelShop/goods/item4/Button");
		Assert.True(Active("Canvas/PanelShop/Owner/max") && !Active("Canvas/PanelShop/Owner/num"));

		Run("click Canvas/PanelShop/Btn_Return");
		Assert.False(Active("Canvas/PanelShop"));
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void TaskPanel_ShowsGoalAndProgress_ClosesByItsButtonOrAfterItsTime()
	{
		Play();
		Top("BtnTask");
		Assert.True(Active("Canvas/PanelTask"));
		Assert.Equal(0, Time.timeScale);
		// Stage 3's goal reads as the jade item, with none of 3 collected.
		Assert.Equal(new[] { "玉佩", "0/3" }, new[] { Text("Canvas/PanelTask/Bg/Task1/Tips1/Name"), Text("Canvas/PanelTask/Bg/Task1/Tips1/Num") });
		Run("click Canvas/PanelTask/Btn", "wait 1");
		Assert.False(Active("Canvas/PanelTask"));
		Assert.Equal(1, Time.timeScale);
		// Reopened and left alone, the panel is still shown at 2.5 s and gone by 4 s.
		Top("BtnTask");
		Run("wait 2.5");
		Assert.True(Active("Canvas/PanelTask"));
		Run("wait 1.5");
		Assert.False(Active("Canvas/PanelTask"));
	}

	[Fact]
	public void Sound_OffIsSavedPausesTheMusicAndSilencesEffects_OnResumes()
	{
		Play();
		AudioSource bg = Game.Find("AudioController/Bg").GetComponent<AudioSource>();
		AudioSource[] effects = Game.Find("AudioController/Effect").GetComponents<AudioSource>();
		// Sound 67's resource name is the click clip that opening the pause panel plays.
		string click = SoundDataMgr.GetInstance().GetSoundData(67).resName;
		Assert.Contains("clip TYbgm, playing", Run("show AudioController/Bg"));
		// BtnSoundOpen turns sound off: it saves 0, pauses the music and swaps in BtnSoundClose.
		// With sound off, pausing plays no effect.
		Top("BtnSoundOpen");
		Assert.Equal(0, PlayerPrefs.GetInt(GlobalDefine.DATA_AUDIO_STATE));
		Assert.Contains("clip TYbgm, not playing", Run("show AudioController/Bg"));
		Assert.True(Active("Canvas/PanelTop/BtnSoundClose"));
		Top("BtnPause");
		Assert.DoesNotContain(effects, e => e.isPlaying);
		Run("click Canvas/PanelPause/Btn/Btn_Back");
		// Turning sound back on saves 1, resumes the music and lets the pause click sound again.
		Top("BtnSoundClose");
		Assert.Equal(1, PlayerPrefs.GetInt(GlobalDefine.DATA_AUDIO_STATE));
		Assert.True(bg.isPlaying && Active("Canvas/PanelTop/BtnSoundOpen"));
		Top("BtnPause");
		Assert.Contains(effects, e => e.isPlaying && e.clip.name == click);
	}

	[Fact]
	public void Recording_TheTopBarButtonStartsAndStopsIt_TheIndicatorFollowsTheSdk()
	{
		Play();
		Assert.Contains("sdk: SysSer.StartRecord -> 0", Top("Btn_Record"));
		Assert.Equal(SysSerMgr.eRecordState.e_RecrodIng, SysSerMgr.Instance.m_eRecordState);
		Assert.True(Game.Find("Canvas/PanelTop/Record/Image (3)").activeInHierarchy);
		Assert.Contains("sdk: SysSer.StopRecord", Top("Btn_Record"));
		Assert.False(Active("Canvas/PanelTop/Record"));
		Top("BtnTask");
		// The task panel's share button asks the SDK to display the recording.
		Assert.Contains("sdk: SysSer.DisplayRecord", Run("click Canvas/PanelTask/Btn_Share"));
	}

	[Fact]
	public void Achievements_EveryClickTypeInBattle_SendsTheClickAchievementOnce()
	{
		Play();
		Top("BtnTask");
		Run("click Canvas/PanelTask/Btn", "wait 1");
		Top("BtnStore");
		Run("click Canvas/PanelShop/Btn_Return");
		Top("BtnSoundOpen");
		Top("BtnPause");
		Run("click Canvas/PanelPause/Btn/Btn_Leaderboards", "click Canvas/PanelPause/Btn/Btn_Achievements");
		// Every other click type has been made by now, yet achievement 1 waits until the credits
		// button is clicked.
		Assert.DoesNotContain("sdk: CommitAchievements 1", m_game.Output);
		Assert.Contains("sdk: CommitAchievements 1", Run("click Canvas/PanelPause/Btn/Btn_Show"));
		Run("click Canvas/PanelPause/Btn/Btn_Back", "click Canvas/PanelPause/Btn/Btn_Back");
		Top("BtnPause");
		Assert.Equal(1, PlayerPrefs.GetInt("DATA_CLICK_ZZR"));
		// Pausing again afterwards does not resend it, so the whole output holds exactly one such
		// line.
		Assert.Single(m_game.Output.Split('\n'), l => l.StartsWith("sdk: CommitAchievements 1"));
	}

	[Fact]
	public void English_TheBattlePanelsUseTheEnglishTablesAndImages()
	{
		// With English chosen, the task name, the shop's name sprite, the pause title grid and the
		// credits text all switch to their English versions.
		Play("en");
		Top("BtnTask");
		Assert.Equal("Jade", Text("Canvas/PanelTask/Bg/Task1/Tips1/Name"));
		Run("click Canvas/PanelTask/Btn", "wait 1");
		Top("BtnStore");
		Assert.Equal("WZ_12", Sprite("Canvas/PanelShop/goods/item2/name"));
		Run("click Canvas/PanelShop/Btn_Return");
		Top("BtnPause");
		Assert.True(Active("Canvas/PanelPause/Stage_Title/Grid_En") && !Active("Canvas/PanelPause/Stage_Title/Grid"));
		Run("click Canvas/PanelPause/Btn/Btn_Show");
		Transform credits = Game.Find("Canvas/PanelPause/PanelPos").transform.GetChild(0);
		Assert.True(credits.Find("Tex_En").gameObject.activeSelf && !credits.Find("Tex").gameObject.activeSelf);
	}
}
