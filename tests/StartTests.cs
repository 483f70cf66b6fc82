// Tests of the start (splash, SDK init and login, Main) and of picking a stage, through the scenes as the host builds them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the game from its start through the splash, Main, Loading and Battle_new scenes by timed
/// commands, and checks what each step leaves behind. Each test starts the game in one language on
/// the shared save, then moves time forward with Run's waits, clicks and taps. The first test
/// follows SDK init and login. The others pick a stage on Main and follow the loading texts. Each
/// check sits after a wait long enough for the scene or text before it to finish.
/// </summary>
public class StartTests : GameTest
{


	/// <summary>
	/// Paths are relative to the main panel, so "StageState/4/S_Pass" reads
	/// Canvas/PanelMain/StageState/4/S_Pass.
	/// </summary>
	static bool Active(string path) { return Game.Find("Canvas/PanelMain/" + path).activeSelf; }
	/// <summary>
	/// Text_Des grows while it types out, so what this returns depends on when it is read.
	/// </summary>
	static string Text(string path) { return Game.Find("PanelLoading/child/" + path).GetComponent<Text>().text; }

	[Fact]
	public void StartUp_PlaysTheSplashInitsTheSdkOpensMainAndLogsIn()
	{
		m_game = Game.Start("zh", m_save);
		// 3.5 s covers the splash and SDK init but not the switch to Main, which the next 1 s
		// brings.
		string splash = m_game.Run("wait 3.5");
		Assert.Contains("sdk: SDKInit -> {\"callbackType\":\"InitSDK\",\"code\":0,\"data\":\"\"}", splash);
		Assert.True(ThirdPtfMgr.Instance.IsInit);
		Assert.True(Game.Find("Canvas/PanelNotice/Studio/Picture_IOS").activeSelf);
		Assert.DoesNotContain("scene loaded: Main", splash);

		string main = m_game.Run("wait 1");
		Assert.Contains("scene loaded: Main", main);
		// Login starts only after Main has loaded; its callback data gives uid 10001.
		Assert.DoesNotContain("ShowloginView", main);
		Assert.Contains("sdk: ShowloginView -> {\"callbackType\":\"Login\",\"code\":0,\"data\":\"10001,200\"}", m_game.Run("wait 3"));
		Assert.True(ThirdPtfMgr.Instance.IsSDKLoginIn);
		Assert.Equal("10001", ThirdPtfMgr.Instance.m_strUid);

		// The data server the game posts to is the stand-in; two posts made at once each arrive with their own url and body.
		HttpMgr.HttpPost(GlobalDefine.DATA_URL + "game_stage/", "10001|200|2|0");
		HttpMgr.HttpPost(GlobalDefine.DATA_URL + "item_count/", "10001|200|1|3|0");
		// Waits for both posts; sorting makes the comparison independent of arrival order.
		Assert.NotNull(Posted(m_game.Server, 2));
		Assert.Equal(new[] { "game_stage/ 10001|200|2|0", "item_count/ 10001|200|1|3|0" }, m_game.Server.Posts.OrderBy(p => p));
	}

	[Fact]
	public void PickStage_SavedUnlocksShow_LeftRightStartChoose_TextsTypeOut_TapBegins()
	{
		// Stage 5 unlocked, 3 last played: lower stages show passed, 5 is open, 6 and up are
		// locked, and 3 starts selected.
		Saved(5, 3);
		m_game = Game.Start("zh", m_save);
		m_game.Run("wait 7");
		Assert.True(Active("StageState/4/S_Pass"));
		Assert.False(Active("StageState/5/S_Pass") || Active("StageState/5/S_Lock"));
		Assert.True(Active("StageState/6/S_Lock") && Active("StageState/15/S_Lock"));
		Assert.True(Active("StageState/3/S_Sel"));

		m_game.Run("click Canvas/PanelMain/BtnRight");
		m_game.Run("wait 1");
		Assert.True(Active("StageState/4/S_Sel") && !Active("StageState/3/S_Sel"));
		m_game.Run("click Canvas/PanelMain/BtnLeft");
		// Right, then two lefts, moves the selection 3, 4, 2.
		m_game.Run("click Canvas/PanelMain/BtnLeft");
		m_game.Run("wait 1");
		Assert.True(Active("StageState/2/S_Sel") && Active("BtnStart"));
		m_game.Run("click Canvas/PanelMain/BtnStart");
		Assert.Contains("scene loaded: Loading", m_game.Run("wait 3.5"));
		Assert.Equal(2, PlayerDataMgr.GetInstance().CurStageId);

		// Partway through typing, the description is a nonempty proper prefix of plot text 7.
		m_game.Run("wait 2.5");
		string des = PlotTextMgr.GetInstance().GetText(7);
		Assert.Equal("第二关", Text("Text_Stage"));
		Assert.True(Text("Text_Des").Length > 0 && Text("Text_Des").Length < des.Length && des.StartsWith(Text("Text_Des")));
		Assert.Contains("scene loaded: Battle_new", m_game.Run("wait 5"));
		// By the time Battle_new loads, the description is complete.
		Assert.Equal(des, Text("Text_Des"));
		Assert.True(Game.Find("PanelLoading/child/4/DJ_z").activeSelf);

		m_game.Run("tap");
		Assert.False(Game.Find("PanelLoading/child/4/DJ_z").activeSelf);
		Assert.True(Game.Find("PanelLoading").GetComponent<PanelLoading>().m_bIsClickSkip);
	}

	[Fact]
	public void PickStage_InEnglish_TheTileStartsTheOnlyOpenStage_TextsShowAtOnce()
	{
		m_game = Game.Start("en", m_save);
		m_game.Run("wait 7");
		Assert.True(Active("Stage/Grid/Item1/Img_En") && Active("Bg/Title/TextA"));
		// With no saved progress, stage 1 is the only open stage and starts selected.
		Assert.True(Active("StageState/1/S_Sel") && !Active("StageState/1/S_Pass") && Active("StageState/2/S_Lock"));

		m_game.Run("click Canvas/PanelMain/Stage/Grid/Item1");
		Assert.Contains("scene loaded: Loading", m_game.Run("wait 1.7"));
		// In English all three texts are whole 0.1 s after Loading, unlike the typed-out Chinese
		// description.
		m_game.Run("wait 0.1");
		Assert.Equal(new[] { "Stage 1", PlotTextMgr.GetInstance().GetText(2), PlotTextMgr.GetInstance().GetText(3) },
			new[] { Text("Text_Stage"), Text("Text_Title"), Text("Text_Des") });
		Assert.Contains("scene loaded: Battle_new", m_game.Run("wait 2.5"));
		Assert.True(Game.Find("PanelLoading/child/4/DJ_y").activeSelf);
	}
}
