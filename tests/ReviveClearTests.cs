// Tests of death, revive and stage clear through the Battle_new scene as the host builds it, and the rules of playSuc.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ReviveClearTests : GameTest
{


	static bool Active(string path) { return Game.Find(path).activeSelf; }
	static bool Interactable(string path) { return Game.Find(path).GetComponent<Button>().interactable; }
	static string Tip() { return Game.Find("Canvas/PanelWarnTips/root/Image").GetComponent<Image>().sprite.name; }

	// Stage n from a fresh save with `unlocked` stages open (and the tutorial done): loaded, tapped, intro and task panel over.
	void Play(int n, int unlocked = 0, bool tutorialDone = false)
	{
		Saved(Math.Max(n, unlocked), n);
		if (tutorialDone) { PlayerPrefs.SetInt(GlobalDefine.GUIDE_COMPLETE_1, 1); PlayerPrefs.Save(); }
		Load();
		Run("tap", "wait 6");
	}

	// The hero's death clip played, the revive panel is open and time stopped.
	static void AssertDead()
	{
		Assert.Equal(RoleBase.eRoleState.E_DIED, Hero.GetRoleState());
		Assert.True(Active("Canvas/BtnReborn"));
		Assert.Equal(0, Time.timeScale);
	}

	// Walks off the stage's left end into the death area below; returns where the hero last stood, as recorded.
	Vector2 Fall()
	{
		Run("stick -1 0", "wait 1", "stick 0 0", "wait 1.5");
		AssertDead();
		Vector2 v = (Vector2)typeof(PlayerDataMgr).GetField("m_v2RecordPos", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PlayerDataMgr.GetInstance());
		Assert.InRange(v.x, -0.4f, 0);
		return v;
	}

	// The revive's animation over: the panel is gone, time runs, the hero stands at the record once its entry clip is done.
	void AssertRevivedAt(Vector2 record)
	{
		Run("wait 2.5");
		Assert.False(Active("Canvas/BtnReborn"));
		Assert.Equal(1, Time.timeScale);
		Assert.InRange((record - (Vector2)Hero.transform.position).magnitude, 0, 0.05f);
	}

	string Posted(int n) { return Posted(m_game.Server, n); }

	[Fact]
	public void DieAndRevive_ByCoinFromAPurchaseOrByAd_AtTheRecordedPoint_CountersLock_OfflineTip_Home_FreeOnStage1()
	{
		Play(2);
		Vector2 record = Fall();

		// No coin: the shop opens, where a paid purchase gives two. Two ads, then a coin, spend the battle's three revives.
		Run("click Canvas/BtnReborn/Btn_Ads/Button");
		Assert.True(Active("Canvas/PanelShop"));
		ChannelSdk.Pays = true;
		Run("click Canvas/PanelShop/goods/item1/Button", "click Canvas/PanelShop/Btn_Return");
		Assert.Equal(2, PlayerDataMgr.GetInstance().GoldNum);
		for (int i = 0; i < 2; i++)
		{
			if (i > 0) record = Fall();
			Assert.Contains("ad: " + GlobalDefine.STR_POINT_REBORN, Run("click Canvas/BtnReborn/Btn_Ads2/Button"));
			AssertRevivedAt(record);
		}
		record = Fall();
		Run("click Canvas/BtnReborn/Btn_Ads/Button", "wait 1.2");
		Assert.Equal(1, PlayerPrefs.GetInt(GlobalDefine.DATA_GOLD_NUM));
		AssertRevivedAt(record);
		Assert.Equal(23, PlayerPrefs.GetInt(GlobalDefine.DATA_ADS_TIMES_DAY));
		// The stage's right end (x 70) has its death area too.
		Hero.transform.position = new Vector3(68, -1.9f, 0);
		Run("stick 1 0", "wait 1", "stick 0 0", "wait 1.5");
		AssertDead();
		// Both buttons locked; a tap shows the limit tip; offline, the no-network tip.
		Assert.False(Interactable("Canvas/BtnReborn/Btn_Ads/Button") || Interactable("Canvas/BtnReborn/Btn_Ads2/Button"));
		Assert.DoesNotContain("ad:", Run("click Canvas/BtnReborn/Btn_Ads2/Button"));
		Assert.Equal("FHTS_01", Tip());
		Run("wait 2.5", "net off", "click Canvas/BtnReborn/Btn_Ads2/Button");
		Assert.Equal("FHTS_05", Tip());
		Assert.True(Active("Canvas/PanelWarnTips/root"));

		Assert.Contains("scene loaded: Main", Run("click Canvas/BtnReborn/Btn_Home/Button", "wait 1"));
		Assert.Equal(1, Time.timeScale);

		// A lethal hit on stage 1 (played again, its tutorial done): its revive leaves the coin.
		Play(1, tutorialDone: true);
		Vector2 here = Hero.transform.position;
		PlayerDataMgr.GetInstance().Hit(1);
		Run("wait 1.5");
		AssertDead();
		Run("click Canvas/BtnReborn/Btn_Ads/Button", "wait 1.2");
		Assert.False(Active("Canvas/PanelShop"));
		Assert.Equal(1, PlayerDataMgr.GetInstance().GoldNum);
		AssertRevivedAt(here);
	}

	[Fact]
	public void AdRevive_TheDaysCountIsReadBack_UsedUpTodayShowsTheDailyTip_AnEarlierDaysCountStartsAgain()
	{
		Play(2);
		Fall();
		Run("click Canvas/BtnReborn/Btn_Ads2/Button");
		Assert.Equal(24, PlayerPrefs.GetInt(GlobalDefine.DATA_ADS_TIMES_DAY));
		int today = PlayerPrefs.GetInt(GlobalDefine.DATA_ADS_TIMES_RECORD_TIME);

		// That save with the day's ads used up: the next battle's ad revive is locked, shows the daily tip and plays no ad.
		foreach (int day in new[] { today, today - 1 })
		{
			Saved(2, 2, (GlobalDefine.DATA_ADS_TIMES_DAY, 0), (GlobalDefine.DATA_ADS_TIMES_RECORD_TIME, day));
			Load();
			Run("tap", "wait 6");
			Fall();
			string ad = Run("click Canvas/BtnReborn/Btn_Ads2/Button");
			Assert.Equal(day != today, ad.Contains("ad: " + GlobalDefine.STR_POINT_REBORN));
			if (day == today) Assert.Equal("FHTS_07", Tip());
		}
		// Recorded on an earlier day, the allowance began again: one ad played, 24 left.
		Assert.Equal(24, PlayerPrefs.GetInt(GlobalDefine.DATA_ADS_TIMES_DAY));
		Assert.Equal(today, PlayerPrefs.GetInt(GlobalDefine.DATA_ADS_TIMES_RECORD_TIME));
	}

	[Fact]
	public void ClearStage_ThreeJadesShowTaskComplete_SaveLevels_PostTheStage_SendProgress_LoadTheNextStage()
	{
		// Stage 3's jade pendants lie one in each of 18-22, 44-48 and 70-74; the pool at 25-33 is swum and jumped out of.
		Play(3);
		string cleared = Run("stick 1 0");
		Assert.True(Until(() => Hero.GetRoleState() == RoleBase.eRoleState.E_SWIM, 10));
		cleared += Run("stick 1 1", "wait 2", "press Canvas/BtnJump", "release Canvas/BtnJump", "stick 1 0");
		for (int i = 0; i < 60 && !Active("Canvas/PanelTask"); i++) cleared += Run("wait 0.5");
		Assert.True(Game.Find("Canvas/PanelTask").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("TaskComplete"));
		Assert.Equal(4, PlayerPrefs.GetInt(GlobalDefine.LAST_LEVEL));
		Assert.Equal(4, PlayerPrefs.GetInt(GlobalDefine.MAX_UNLOCKLEVEL));
		Assert.Equal("game_stage/ 10001|200|4|0", Posted(1));
		Assert.Matches(@"sdk: CommitLeaderboards 2 30\d\d\d", cleared);

		Assert.Contains("scene loaded: Battle_new", Run("stick 0 0", "wait 12"));
		Assert.Equal(4, PlayerDataMgr.GetInstance().CurStageId);
	}

	// Clears the loaded stage now, as if its goal was reached `seconds` after play began, with `kills` kills; returns what that printed.
	string ClearAfter(float seconds, int kills = 0)
	{
		BattleManager bm = Game.Find("BattleManager").GetComponent<BattleManager>();
		BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
		typeof(BattleManager).GetField("m_fTimeBegin", flags).SetValue(bm, Time.time - seconds);
		PlayerDataMgr.GetInstance().KilledMonsNum = kills;
		int from = m_game.Output.Length;
		typeof(BattleManager).GetMethod("playSuc", flags).Invoke(bm, null);
		return m_game.Output.Substring(from);
	}

	[Fact]
	public void PlaySuc_ScoreIsStageTimes10000PlusTheTimeBonus_UnlockMarkOnlyRises_KillsAndTutorialSaved_MainAfterTheLast()
	{
		// Stage 1 after 30.15 s of 300 (899 of 1000) with 2 kills on 999: the kill board and the 1000-kill achievement; the tutorial is done.
		Play(1);
		PlayerPrefs.SetInt("total_kill_num", 999);
		string s = ClearAfter(30.15f, 2);
		Assert.Contains("sdk: CommitLeaderboards 2 10899", s);
		Assert.Contains("sdk: CommitLeaderboards 1 1001", s);
		Assert.Contains("sdk: CommitAchievements " + (int)ThirdPtfMgr.eAchievementsType.eAchievementsType_3, s);
		Assert.Equal(1, PlayerPrefs.GetInt(GlobalDefine.GUIDE_COMPLETE_1));

		// A replay of stage 9 with 12 unlocked: the mark stays and nothing is posted; 150.3 s earn 499; the climb tutorial is done.
		Play(9, unlocked: 12);
		Assert.Contains("sdk: CommitLeaderboards 2 90499", ClearAfter(150.3f));
		Assert.Equal(10, PlayerPrefs.GetInt(GlobalDefine.LAST_LEVEL));
		Assert.Equal(12, PlayerPrefs.GetInt(GlobalDefine.MAX_UNLOCKLEVEL));
		Assert.Equal(1, PlayerPrefs.GetInt(GlobalDefine.GUIDE_COMPLETE_2));
		Run("wait 6");
		Assert.Empty(m_game.Server.Posts);

		// The last stage after 300 s or more: no bonus; the last level stays 15; the loading goes back to Main.
		Play(15);
		Assert.Contains("sdk: CommitLeaderboards 2 150000", ClearAfter(301));
		Assert.Equal(15, PlayerPrefs.GetInt(GlobalDefine.LAST_LEVEL));
		Assert.Equal(16, PlayerPrefs.GetInt(GlobalDefine.MAX_UNLOCKLEVEL));
		Assert.Equal("game_stage/ 10001|200|16|0", Posted(1));
		Assert.Contains("scene loaded: Main", Run("wait 12"));
	}
}
