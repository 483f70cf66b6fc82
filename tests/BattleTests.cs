// Tests of the battle: starting a stage, moving the hero, items and skills, through the Battle_new scene as the host builds it.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class BattleTests : GameTest
{



	// From a save with stage n last played: splash, Main, start, loading; returns what that printed.
	string Load(int n)
	{
		Saved(n, n);
		return Load();
	}

	// Stage n loaded, the loading tapped, the intro and the task panel over: the hero is the player's.
	void Play(int n)
	{
		Load(n);
		m_game.Run("tap");
		m_game.Run("wait 6");
	}

	void Run(params string[] commands)
	{
		foreach (string c in commands) m_game.Run(c);
	}

	// The highest the hero gets within 1.5 s.
	float Peak()
	{
		float y = Pos.y;
		for (int i = 0; i < 45; i++) { m_game.Frames(1); y = Math.Max(y, Pos.y); }
		return y;
	}

	[Fact]
	public void StartStage_LoadsBodiesStageItems_TapPlaysIntroThenTaskThenHandsOver()
	{
		Assert.Contains("scene loaded: Battle_new", Load(3));
		Assert.Equal(5, PlayerDataMgr.GetInstance().m_listObjPlayer.Count);
		Assert.Equal(new Vector3(3, -1, 0), Pos);
		Assert.False(Hero.gameObject.activeSelf);
		Transform stage = Game.Find("stage_3(Clone)").transform;
		Assert.Equal(TerrBase.eTerrType.E_TERR_GROUND, stage.Find("map/2/dm/0").GetComponent<TerrBase>().TerrType);
		Assert.Equal(TerrBase.eTerrType.E_TERR_WATER, stage.Find("terr/water_27_1/0").GetComponent<TerrBase>().TerrType);
		Assert.Equal(4, Game.Find("BirthPoint").GetComponentsInChildren<PropBase>().Length);
		AudioSource bg = Game.Find("AudioController/Bg").GetComponent<AudioSource>();
		Assert.Null(bg.clip);

		Run("tap", "wait 1.2");
		Assert.True(Hero.gameObject.activeSelf && Hero.transform.Find("Body/Idle").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("SceneIn"));
		Assert.False(PlayerDataMgr.GetInstance().IsEndSceneIn || Game.Find("Joystick").activeSelf);
		Run("wait 0.3");
		Assert.True(Game.Find("Joystick").activeSelf && bg.isPlaying);
		Assert.Equal("TYbgm", bg.clip.name);

		Run("wait 1");
		Assert.True(PlayerDataMgr.GetInstance().IsEndSceneIn && Game.Find("Canvas/PanelTask").activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("玉佩", Game.Find("Canvas/PanelTask/Bg/Task1/Tips1/Name").GetComponent<Text>().text);
		Assert.Equal("0/3", Game.Find("Canvas/PanelTask/Bg/Task1/Tips1/Num").GetComponent<Text>().text);
		Assert.True(PlayerDataMgr.GetInstance().ForbitOperate);

		Run("wait 3.5");
		Assert.False(Game.Find("Canvas/PanelTask").activeSelf || PlayerDataMgr.GetInstance().ForbitOperate);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(RoleColliderController.ePosState.E_ON_THE_GROUND, Hero.PosState);
	}

	[Fact]
	public void ControlHero_Walks_JumpsHigherWhenHeld_DoubleJumps_DropsThroughStep_Climbs_Swims()
	{
		// On a device whose locale writes decimals with a comma: the tables' decimals read the same.
		Saved(3, 3);
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Load();
		Run("tap", "wait 6");
		Assert.Equal(1.5f, MonsterDataMgr.GetInstance().GetMonsterData(11).fSpeedX);
		Run("stick 1 0", "wait 1.4", "stick 0 0", "wait 0.5");
		Assert.InRange(Pos.x, 9.5f, 10.5f);
		float ground = Pos.y;

		// A tap jumps under the step (top y 0); held 0.3 s the hero lands on it; its jump effect shows.
		m_game.Run("press Canvas/BtnJump");
		m_game.Run("release Canvas/BtnJump");
		Assert.True(Hero.transform.Find("JumpEffectPos").gameObject.activeSelf);
		Assert.InRange(Peak() - ground, 0.5f, 1.5f);
		Run("press Canvas/BtnJump", "wait 0.3", "release Canvas/BtnJump", "wait 1.3");
		Assert.Equal(RoleColliderController.ePosState.E_ON_THE_GROUND, Hero.PosState);
		Assert.InRange(Pos.y, 0.5f, 0.6f);

		// Stick down and jump: through the step to the ground.
		Run("stick 0 -1", "press Canvas/BtnJump", "release Canvas/BtnJump", "stick 0 0", "wait 1");
		Assert.Equal(ground, Pos.y, 2);

		// A second press in the air jumps again; a third does not.
		Run("press Canvas/BtnJump", "release Canvas/BtnJump", "wait 0.25");
		float y1 = Pos.y;
		Run("press Canvas/BtnJump", "release Canvas/BtnJump", "wait 0.1");
		Assert.True(Pos.y > y1 + 0.3f);
		Run("wait 0.2");
		float y2 = Pos.y;
		Run("press Canvas/BtnJump", "release Canvas/BtnJump");
		Assert.True(Pos.y < y2);
		Run("wait 1");

		// Jump into the ladder, climb it with the stick up, jump off onto the high step.
		Run("stick 1 0", "wait 0.7", "stick 0 0", "wait 0.3", "stick 1 0", "press Canvas/BtnJump", "release Canvas/BtnJump", "wait 0.3");
		Assert.Equal(RoleColliderController.ePosState.E_ON_THE_STAIR, Hero.PosState);
		Assert.Equal(16, Pos.x, 2);
		float low = Pos.y;
		Run("stick 0 1", "wait 1");
		Assert.Equal(RoleBase.eRoleState.E_CLIMB, Hero.GetRoleState());
		Assert.InRange(Pos.y - low, 2.5f, 3.5f);
		Run("wait 1.5", "stick 1 0", "press Canvas/BtnJump", "release Canvas/BtnJump", "wait 1");
		Assert.True(Pos.y > 3.5f && Hero.PosState == RoleColliderController.ePosState.E_ON_THE_GROUND);

		// On into the pool (x 25..33): the hero swims up to its surface and across to its far side, which hold him; the jump
		// takes him out onto the bank.
		Run("wait 1.5");
		Assert.Equal(RoleBase.eRoleState.E_SWIM, Hero.GetRoleState());
		Assert.Equal(RoleColliderController.ePosState.E_IN_THE_WATER, Hero.PosState);
		// A press under water is a boost; its effect faces the way he swims (right, unmirrored).
		Run("press Canvas/BtnJump", "release Canvas/BtnJump");
		Assert.Equal(Vector3.one, Hero.transform.Find("Body/Idle/SwimSpeed").localScale);
		Run("wait 1.5");
		Run("stick 1 1", "wait 2");
		Vector3 held = Pos;
		Run("wait 0.5");
		Assert.True(Pos == held && Pos.x < 33 && Pos.y < -2);
		Run("press Canvas/BtnJump", "release Canvas/BtnJump", "wait 1");
		Assert.True(Pos.x > 33 && Hero.PosState == RoleColliderController.ePosState.E_ON_THE_GROUND);
	}

	[Fact]
	public void ItemsAndSkills_SkillItemArmsTheButton_ButtonUsesIt_HpGrowsTheHero_GoldCountsTowardTheGoal()
	{
		// Stage 2: a shield at x 20, a life fruit at x 45.
		Play(2);
		Run("stick 1 0", "wait 3.6");
		Assert.Equal(PropBase.ePropType.E_PROP_SHIELD, PlayerDataMgr.GetInstance().CurOwnPropType);
		Assert.True(Game.Find("Canvas/BtnSkill").activeSelf && Game.Find("Canvas/BtnSkill/5").activeSelf);
		Run("click Canvas/BtnSkill");
		Assert.False(Game.Find("Canvas/BtnSkill").activeSelf);
		Assert.NotNull(PlayerDataMgr.GetInstance().GetBuffData(BuffMgr.eBuffType.E_SHIELD));
		Assert.True(Hero.transform.Find("Attack1").gameObject.activeSelf);

		Assert.Equal("player_s_0(Clone)", Hero.name);
		Run("wait 5.5");
		Assert.Equal(2, PlayerDataMgr.GetInstance().Hp);
		Assert.Equal("player_s_1(Clone)", Hero.name);
		Assert.True(Hero.transform.localScale.x > 1);
		Assert.Equal(RoleColliderController.ePosState.E_ON_THE_GROUND, Hero.PosState);

		// Stage 3 is cleared by three jade pendants; the first lies at x 18 or 22.
		Play(3);
		Run("stick 1 0", "wait 4");
		Assert.Equal(1, StageCompleteDataMgr.GetInstance().GetCompleteNum(StageCompleteDataMgr.eStageCompleteType.E_COLLECT_PROP, 10));
		Assert.Equal("1/3", Game.Find("Canvas/TaskTipsMgr/Tips(Clone)/Text").GetComponent<Text>().text);
		Assert.Equal(3, Game.Find("BirthPoint").GetComponentsInChildren<PropBase>().Length);
	}
}
