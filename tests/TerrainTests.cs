// Tests of terrain, traps, camera and story triggers and the tutorials, through the Battle_new scene as the host builds it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using selneRo.Script.Battle.Guide;
using UnityEngine;
using UnityEngine.StandIn;
using UnityStandardAssets.ImageEffects;
using Xunit;
using G = selneRo.Script.Battle.Guide.GuideMgr.eGuideStep;

public class TerrainTests : GameTest
{


	static PlayerDataMgr Data { get { return PlayerDataMgr.GetInstance(); } }
	static CameraController Cam { get { return Camera.main.GetComponent<CameraController>(); } }
	static Vector2 RecordPos { get { return (Vector2)typeof(PlayerDataMgr).GetField("m_v2RecordPos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Data); } }
	static G Step { get { return (G)typeof(GuideMgr).GetField("m_eCurStep", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GuideMgr.GetInstance()); } }
	static Transform Terr(int stage, TerrBase.eTerrType type, int i = 0) { return Game.Find("stage_" + stage + "(Clone)/terr/t_" + (int)type + "_1/" + i).transform; }

	// Stage n from a save with it last played, past the loading, the intro and the task panel; with calm, the monster generator stays off.
	void Play(int n, bool calm = true, string done = null)
	{
		Saved(n, n);
		if (done != null) { PlayerPrefs.SetInt(done, 1); PlayerPrefs.Save(); }
		Load();
		Run("tap");
		if (calm) Game.Find("BirthPoint").GetComponent<MonsterGenMgr>().enabled = false;
		Run("wait 6");
	}

	void Jump() { Run("press Canvas/BtnJump", "release Canvas/BtnJump"); }

	// Where PanelWarn's markers point now (x for drops from above, y for side shots).
	static float[] Warned()
	{
		PanelWarn panel = Game.Find("Canvas/PanelWarn").GetComponent<PanelWarn>();
		var list = (System.Collections.IEnumerable)typeof(PanelWarn).GetField("m_listWarn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
		return list.Cast<object>().Select(d => (float)d.GetType().GetField("fPosWorld").GetValue(d)).ToArray();
	}

	// Puts the hero at (x, y), still, for a frame.
	void Put(float x, float y)
	{
		Hero.transform.position = new Vector3(x, y, 0);
		Hero.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		m_game.Frames(1);
	}

	bool Landed() { return Until(() => Hero.PosState == RoleColliderController.ePosState.E_ON_THE_GROUND, 2); }

	[Fact]
	public void Rules_LandingRecordsTheRevivePoint_CarriersMoveTheirRider_StepsBreakAndComeBack_BuffsTimeFromTheExit()
	{
		// Stage 6. Dropped over the moving platform (top 0) the hero lands on its top and that spot is the revive point; it then carries him.
		Play(6);
		Transform platform = Terr(6, TerrBase.eTerrType.E_TERR_MOVE);
		Put(platform.position.x, 1.5f);
		Assert.True(Landed());
		Assert.Equal(0.559f, Pos.y, 2);
		Assert.True(Vector3.Distance(Pos, RecordPos) < 0.1f);
		float dx = Pos.x - platform.position.x;
		Run("wait 1");
		Assert.Equal(dx, Pos.x - platform.position.x, 1);
		Assert.True(Pos.x > 24);

		// The ship sails once ridden, with its rider, recording him as it goes; the pendulum and the rope carry theirs.
		Transform ship = Terr(6, TerrBase.eTerrType.E_TERR_SHIP);
		Put(39.5f, -1);
		Run("wait 1");
		Assert.Equal(RoleColliderController.ePosState.E_ON_THE_GROUND, Hero.PosState);
		Assert.InRange(Pos.x, 40.8f, 42);
		Assert.Equal(ship.position.x, Pos.x - 0.5f, 0);
		Assert.True(Vector3.Distance(Pos, RecordPos) < 0.1f);
		foreach (TerrBase.eTerrType type in new[] { TerrBase.eTerrType.E_TERR_PENDULUM, TerrBase.eTerrType.E_TERR_ROPE })
		{
			Transform carrier = Terr(6, type);
			Put(carrier.position.x, carrier.position.y + 1);
			Run("wait 0.2");
			Vector3 from = carrier.position, at = Pos;
			Run("wait 0.3");
			Assert.True(Vector3.Distance(carrier.position, from) > 0.05f);
			Assert.True(Vector3.Distance(carrier.position - from, Pos - at) < 0.01f);
		}

		// A wheel's spokes carry their rider round.
		Transform spoke = Game.Find("stage_6(Clone)/terr/t_18_1/0").transform.GetChild(0);
		Put(spoke.position.x, spoke.position.y + 1);
		Assert.True(Landed());
		Vector3 was = spoke.position, stood = Pos;
		Run("wait 0.3");
		Assert.True(Vector3.Distance(spoke.position - was, Pos - stood) < 0.01f);

		// On the slope the hero walks up; the turning platform tips its rider off 0.3 s after he lands.
		Put(51, 1.5f);
		Run("wait 0.3", "stick 1 0", "wait 0.5", "stick 0 0");
		Assert.Equal(RoleColliderController.ePosState.E_ON_THE_S_LADDER, Hero.PosState);
		Assert.True(Pos.x > 52);
		Assert.Equal(-1.9f + (Pos.x - 50) / 2, Pos.y, 1);
		Put(61.5f, 1);
		Assert.True(Landed());
		Run("wait 0.4");
		Assert.True(Terr(6, TerrBase.eTerrType.E_TERR_ROTATION).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("rightAction"));
		Assert.True(Until(() => Pos.y < -1, 1));

		// In the pool the current pushes the swimmer left, and the swim camera marks the deadly spikes.
		Put(44, -5);
		Run("wait 0.5");
		Assert.Equal(RoleBase.eRoleState.E_SWIM, Hero.GetRoleState());
		Assert.True(Game.Find("stage_6(Clone)/" + GlobalDefine.CAMEAR_WATER_NAME).activeSelf);
		Assert.NotNull(Game.Find("YVJING_01(Clone)(Clone)"));
		float x = Pos.x;
		Run("wait 1");
		Assert.InRange(x - Pos.x, 1.2f, 1.8f);

		// Stage 4. A checkpoint records its own revive point; each hurting trap takes a life (the weakening one never the last one).
		Play(4);
		Put(23.3f, Pos.y);
		Run("wait 0.1");
		Assert.Equal(new Vector2(23, -1.9f), RecordPos);
		foreach (float at in new[] { 44.25f, 47.25f, 51.5f, 54.25f })
		{
			if (Data.Hp < 2) Data.AddHp();
			Assert.True(Until(() => !Data.Immortal, 2));
			int hp = Data.Hp;
			Put(at, -1.9f);
			Assert.True(Until(() => Data.Hp == hp - 1, 3), "at " + at);
			Put(20, -1.9f);
		}
		Assert.True(Until(() => !Data.Immortal, 2));
		Put(47.25f, -1.9f);
		Run("wait 0.5");
		Assert.Equal(1, Data.Hp);

		// A bounce pad throws a falling hero toward its target.
		Put(40.5f, 0);
		Assert.True(Until(() => Data.IsElasticState, 1));
		Assert.True(Landed());
		Assert.True(Pos.x > 42);

		// The slow buff lasts while in the trap and times out 3 s after leaving it, with the animation speed; so too in a slow trap
		// whose component sits on its collider's parent (at 15).
		TrapSlow parent = new GameObject("slow", typeof(TrapSlow)).GetComponent<TrapSlow>();
		parent.TerrType = TerrBase.eTerrType.E_TERR_TRAP_SLOW;
		BattlePrefabs.Box(new GameObject("box"), 2, 1).transform.SetParent(parent.transform);
		parent.transform.position = new Vector3(15, -2, 0);
		foreach (float at in new[] { 26f, 15f })
		{
			Put(at, Pos.y);
			Run("wait 0.5");
			Assert.Equal(0, Data.GetBuffData(BuffMgr.eBuffType.E_SLOW).fTimeBeg);
			Run("wait 2");
			Assert.NotNull(Data.GetBuffData(BuffMgr.eBuffType.E_SLOW));
			Put(20, Pos.y);
			Run("wait 2.8");
			Assert.NotNull(Data.GetBuffData(BuffMgr.eBuffType.E_SLOW));
			Run("wait 0.4");
			Assert.Null(Data.GetBuffData(BuffMgr.eBuffType.E_SLOW));
			Assert.Equal(1, Hero.transform.Find("Body/Idle").GetComponent<Animator>().speed);
		}

		// The ram hurts while it strikes. A broken step gives way a second after it is landed on, and is back on revive.
		Data.AddHp();
		Assert.True(Until(() => !Data.Immortal, 2));
		Put(57.5f, -1.9f);
		Assert.True(Until(() => Data.Hp == 1, 2));
		Transform step = Terr(4, TerrBase.eTerrType.E_TERR_BROKEN_STEP);
		Put(37, 1);
		Assert.True(Landed());
		Run("wait 0.9");
		Assert.Equal(-0.2f, step.position.y, 2);
		Assert.True(Until(() => !step.gameObject.activeSelf, 2));
		Assert.True(Pos.y < -1);
		Data.Reborn();
		Assert.True(step.gameObject.activeSelf);
		Assert.Equal(-0.2f, step.position.y, 2);

		// The deadly trap kills and strikes.
		Put(61.5f, -1.9f);
		Assert.True(Until(() => Hero.GetRoleState() == RoleBase.eRoleState.E_DIED, 1));
		Assert.True(Terr(4, TerrBase.eTerrType.E_TERR_TRAP_DIED).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("atk"));
	}

	[Fact]
	public void TerrainAndTraps_SlowConfuseFreezeAndKill_SpawnersFireWithEdgeWarnings()
	{
		// Stage 4: the slow trap halves speed and animation, the confusion trap turns the stick round, the freeze trap holds the hero 5 s,
		// the hurting trap takes the last life.
		Play(4);
		Run("stick 1 0");
		Assert.True(Until(() => Data.GetBuffValue(BuffMgr.eBuffType.E_SLOW) != 0, 6));
		Assert.Equal(0.5f, Data.GetBuffValue(BuffMgr.eBuffType.E_SLOW));
		Assert.Equal(0.5f, Hero.transform.Find("Body/Idle").GetComponent<Animator>().speed);
		Assert.True(Until(() => Data.GetBuffValue(BuffMgr.eBuffType.E_CONFUSION) != 0, 3));
		float x = Pos.x;
		Run("wait 0.3");
		Assert.True(Pos.x < x);
		Run("stick -1 0");
		Assert.True(Until(() => Data.ForbitMove, 4));
		x = Pos.x;
		Run("wait 4.5");
		Assert.Equal(x, Pos.x, 1);
		Assert.True(Until(() => !Data.ForbitMove, 1));
		Run("stick 1 0");
		Assert.True(Until(() => Hero.GetRoleState() == RoleBase.eRoleState.E_DIED, 6));
		Assert.InRange(Pos.x, 43, 45);

		// Stage 10: the drop area and the rock fire from the start, each warned at the screen's top edge first; entering the trigger at 26
		// drops a deadly trap from a screen above; in the side-shot zone (30-40) warned shots come from the screen's sides until one hits.
		Play(10);
		Assert.True(Until(() => Game.Find("stage_10(Clone)").GetComponentsInChildren<TrapRock>().Length > 0, 3));
		Assert.True(Until(() => Warned().Contains(76), 2));
		Assert.True(Until(() => Warned().Any(x => x >= 62 && x <= 70), 2));
		Run("stick 1 0");
		Assert.True(Until(() => Game.Find("stage_10(Clone)/terr/t_5_1").GetComponentsInChildren<TrapDrop>().Any(d => d.m_eHurtType == GlobalDefine.eHurtType.E_DIED), 6));
		Assert.True(Until(() => Hero.GetRoleState() == RoleBase.eRoleState.E_DIED, 6));
		Assert.InRange(Pos.x, 30, 40);
		Assert.Contains(Game.Find("stage_10(Clone)/terr/t_34_1").GetComponentsInChildren<TrapDrop>(), d => d.m_eHurtType == GlobalDefine.eHurtType.E_HP);

		// The rock lands on the ground and stays there. A freeze (ding) that comes while the monsters are paused, the hero in the
		// side-shot zone: once it is over the zone fires again.
		Play(10);
		TrapRock rock = Game.Find("stage_10(Clone)").GetComponentInChildren<TrapRock>();
		Assert.True(Until(() => rock.transform.position.y < 0 && rock.GetComponent<Rigidbody2D>().velocity == Vector2.zero, 3));
		float landed = rock.transform.position.y;
		Run("wait 2");
		Assert.True(rock != null && rock.transform.position.y == landed);
		Put(35, -1.9f);
		FieldInfo trigger = typeof(TerrTriggerBulletLR).GetField("m_bTrigger", BindingFlags.NonPublic | BindingFlags.Instance);
		TerrTriggerBulletLR lr = Terr(10, TerrBase.eTerrType.E_TERR_BULLET_LR).GetComponent<TerrTriggerBulletLR>();
		Assert.True((bool)trigger.GetValue(lr));
		Raise("OnNotifyMonsterPause");
		Raise("OnNotifyMonsterDing");
		Assert.False((bool)trigger.GetValue(lr));
		Run("wait " + (GlobalDefine.F_TIME_DING_EFFECT + 0.1f));
		Assert.True((bool)trigger.GetValue(lr));
	}

	[Fact]
	public void CameraAndStory_FogVignette_CameraArea_CaveCover_CutscenesMovedOnByTaps_GuideSprite_ControlComesBack()
	{
		// Stage 14: fog 24-34, camera floor 36-40, cave 44, cutscene 50, guide sprite 56 (stop 62, on 66, end 72), cutscene 80.
		Play(14);
		VignetteAndChromaticAberration vignette = Game.Find("stage_14(Clone)/Camera").GetComponent<VignetteAndChromaticAberration>();
		Run("stick 1 0");
		Assert.True(Until(() => Pos.x > 26, 6));
		Assert.InRange(vignette.intensity, 0.5f, 0.6f);
		Assert.True(vignette.enabled && Camera.main.GetComponent<ScreenOverlay>().enabled);
		Assert.True(Until(() => Pos.x > 35.5f, 3));
		Assert.Equal(GlobalDefine.F_FOG_SIZE, vignette.intensity, 3);
		Assert.False(Camera.main.GetComponent<ScreenOverlay>().enabled);
		Assert.True(Until(() => Pos.x > 38, 1));
		Assert.InRange(Cam.m_RectCameraMove.yMin, 2.5f, 4.5f);
		Assert.True(Until(() => Pos.x > 42, 1));
		Assert.Equal(5, Cam.m_RectCameraMove.yMin);

		GameObject cave = Game.Find("stage_14(Clone)/cave");
		Assert.True(Until(() => cave.GetComponent<Renderer>().material.color.a < 1, 2));
		Assert.Equal(Rect.MinMaxRect(12, 2, 108, 6), Cam.m_RectCameraMove);
		Assert.True(Until(() => !cave.activeSelf, 1));

		// The first cutscene holds the hero and the camera; a tap after its clip moves it on, and its end hands control back.
		Animator stage = Game.Find("stage_14(Clone)").GetComponent<Animator>();
		Assert.True(Until(() => Data.ForbitOperate, 2));
		Assert.True(stage.enabled && stage.GetCurrentAnimatorStateInfo(0).IsName("donghua1") && !Cam.m_bFollowPlayer);
		Run("wait 2.2", "tap");
		Assert.True(stage.GetCurrentAnimatorStateInfo(0).IsName("donghua2"));
		Assert.True(Until(() => !Data.ForbitOperate, 3));
		Assert.True(Cam.m_bFollowPlayer && !stage.enabled);

		// The guide sprite appears at 56, hides at 62, comes back at 66, and at 72 flies to its goal and starts the door cutscene.
		Run("stick 1 0");
		GameObject sprite = Game.Find("stage_14(Clone)/guihuo");
		Assert.True(Until(() => sprite.activeSelf, 3));
		Assert.Same(sprite.GetComponent<selneRo.Script.Battle.Effect.SpriteAction>(), Data.m_saGuide);
		Assert.True(Until(() => Pos.x > 63, 4));
		Assert.False(sprite.activeSelf);
		Assert.True(Until(() => Pos.x > 67, 2));
		Assert.True(sprite.activeSelf);
		Assert.True(Until(() => Data.ForbitOperate, 3));
		// At its goal it plays its way out before it goes.
		Assert.True(Until(() => sprite.transform.GetChild(0).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("T_guihuo_out"), 6));
		Assert.True(sprite.activeSelf);
		Assert.True(Until(() => stage.enabled && stage.GetCurrentAnimatorStateInfo(0).IsName("plot_door_2"), 6));
		Assert.False(sprite.activeSelf || Cam.m_bFollowPlayer);
		Assert.True(Until(() => !Data.ForbitOperate, 3));

		// At 80 the door cutscene waits for a tap, then plays its closing clip and hands control back.
		Run("stick 1 0");
		Assert.True(Until(() => Data.ForbitOperate, 4));
		Assert.True(stage.GetCurrentAnimatorStateInfo(0).IsName("plot_door_4"));
		Run("wait 2.2", "tap");
		Assert.True(stage.GetCurrentAnimatorStateInfo(0).IsName("plot_door_3"));
		Assert.True(Until(() => !Data.ForbitOperate, 3));
		Assert.True(Cam.m_bFollowPlayer);
	}

	static bool Shown(string hint) { return Game.Find("Canvas/PanelGuide/" + hint + "(Clone)").activeSelf; }
	static bool Paused(string monster) { return Game.Find("stage_1(Clone)/" + monster).GetComponent<MonsterBase>().m_bForbitAction; }

	[Fact]
	public void Tutorials_Stage1LeadsMoveJumpDoubleJumpPigsBirds_Stage9TheClimb_NotAgainOnceSaved()
	{
		// Stage 1: the move hint, jumping banned and the monsters held; walking left off the ground a bounce pad lifts the hero to a ledge.
		Play(1, false);
		Assert.Equal(G.E_STEP_MOVE, Step);
		Assert.True(Shown("XYD_02") && Data.ForbitJump);
		Assert.True(Paused("monster_1") && Paused("monster_2") && Paused("monster_3"));
		Run("stick -1 0");
		Assert.Equal(G.E_STEP_MOVE_ING, Step);
		Assert.False(Shown("XYD_02"));
		Assert.True(Until(() => Pos.y > 2 && Hero.PosState == RoleColliderController.ePosState.E_ON_THE_GROUND, 20));

		// Right along the ledge to guide_2 (-41.1): the jump hint, moving banned; an ordinary jump meets the guide again, which moves up.
		Run("stick 1 0");
		Assert.True(Until(() => Step == G.E_STEP_JUMP, 10));
		Assert.True(Shown("XYD_01") && Data.ForbitMove && !Data.ForbitJump);
		Run("stick 0 0", "wait 0.5");
		Jump();
		Assert.Equal(G.E_STEP_JUMP_ING, Step);
		Assert.False(Shown("XYD_01"));
		Assert.True(Until(() => Step == G.E_STEP_JUMP2, 1));
		Assert.Equal(-34.9f, Game.Find("stage_1(Clone)/guide_2(Clone)").transform.position.x, 2);

		// The high wall: the guide, moved up, frees the hero in the first jump; the double jump takes him over, to the high road.
		Assert.True(Until(() => Hero.PosState == RoleColliderController.ePosState.E_ON_THE_GROUND && Pos.x > -37, 3));
		Jump();
		Assert.True(Until(() => Step == G.E_STEP_JUMP2_ING, 1));
		Assert.False(Data.ForbitMove);
		Run("stick 1 0", "wait 0.2");
		Jump();
		Assert.True(Until(() => Hero.PosState == RoleColliderController.ePosState.E_ON_THE_GROUND, 2));
		Assert.True(Pos.y > 8);

		// Along the road (guide_5 at 10.67 ends the jumps) to its end, where the moving platform picks the hero up and carries him, held
		// while the first pig is let go and charges, to 23.49, where the pig is held and the hint frees the hero; the pig, killed, goes.
		Assert.True(Until(() => Step == G.E_STEP_ATTACK_PIG, 22));
		Assert.True(Data.ForbitMove && Data.ForbitJump && !Game.Find("stage_1(Clone)/guide_jump").activeSelf);
		Assert.True(Until(() => Game.Find("stage_1(Clone)/WH").activeSelf, 1));
		Assert.True(Until(() => !Paused("monster_1"), 1.5f));
		Transform pig = Game.Find("stage_1(Clone)/monster_1").transform;
		Assert.True(Until(() => pig.GetChild(0).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Attack") && pig.GetComponent<Rigidbody2D>().velocity.x < 0, 5));
		Assert.True(Until(() => Step == G.E_STEP_ATTACK_PIG2, 6));
		Assert.True(Paused("monster_1"));
		Assert.True(Until(() => Shown("XYD_02") && !Data.ForbitMove, 1));
		Assert.True(Until(() => Step == G.E_STEP_ATTACK_PIG3, 0.5f));
		Assert.False(Paused("monster_1") || Data.ForbitJump);
		Assert.True(Until(() => pig == null, 6));

		// On under the second pig's ledge (41.9 lets it go) onto the raft: at 42.9 the bird lesson holds the hero while the raft sails
		// to 71.23 and the bird comes; there the jump hint; the jump lets the bird go and lands on the bank.
		Assert.True(Until(() => Step == G.E_STEP_ATTACK_BIRD, 6));
		Assert.False(Paused("monster_2"));
		Assert.True(Data.ForbitMove && Data.ForbitJump);
		Assert.True(Until(() => !Paused("monster_3"), 3));
		Assert.True(Until(() => Step == G.E_STEP_ATTACK_BIRD2, 12));
		Assert.True(Until(() => Shown("XYD_01") && !Data.ForbitJump, 1));
		Run("stick 0 0", "wait 0.5");
		Jump();
		Assert.Equal(G.E_STEP_ATTACK_BIRD3, Step);
		Assert.False(Paused("monster_3"));

		// Along the bank the guide past the bird brings birds 4 and 5, the stick moves on to BIRD5, and the exit clears the stage and
		// saves the tutorial.
		Data.Immortal = true;
		Run("wait 1", "stick 1 0");
		Assert.True(Until(() => Step == G.E_STEP_ATTACK_BIRD5, 4));
		Assert.True(Game.Find("stage_1(Clone)/monster_4").activeSelf && Game.Find("stage_1(Clone)/monster_5").activeSelf);
		Assert.True(Until(() => PlayerPrefs.HasKey(GlobalDefine.GUIDE_COMPLETE_1), 6));

		// Stage 9, the climb: the same way up; at guide_2 (-61.32) the ladder hint; the jump catches the ladder, which frees the hero;
		// the jump off its top ends the tutorial with its achievement.
		Play(9, false);
		Assert.Equal(G.E_STEP_CLIMB_1, Step);
		Assert.True(Data.ForbitJump);
		Run("stick -1 0");
		Assert.True(Until(() => Pos.y > 3 && Hero.PosState == RoleColliderController.ePosState.E_ON_THE_GROUND, 25));
		Run("stick 1 0");
		Assert.True(Until(() => Step == G.E_STEP_CLIMB_2, 10));
		Assert.True(Shown("XYD_03") && Data.ForbitMove && !Data.ForbitJump);
		Run("stick 0 0");
		Jump();
		Assert.True(Until(() => Step == G.E_STEP_CLIMB_4, 1));
		Assert.Equal(RoleColliderController.ePosState.E_ON_THE_STAIR, Hero.PosState);
		Assert.True(!Shown("XYD_03") && !Data.ForbitMove && Game.Find("BirthPoint").GetComponent<MonsterGenMgr>().enabled);
		Run("stick 0 1", "wait 3", "stick 1 0");
		Assert.True(Pos.y > 8);
		string end = Run("press Canvas/BtnJump", "release Canvas/BtnJump", "wait 1");
		Assert.Equal(G.E_STEP_CLIMB_5, Step);
		Assert.Contains("sdk: CommitAchievements " + (int)ThirdPtfMgr.eAchievementsType.eAchievementsType_1, end);
		Assert.True(Until(() => Hero.PosState == RoleColliderController.ePosState.E_ON_THE_GROUND && Pos.y > 8, 2));

		// Once saved done, neither tutorial starts: nothing is banned and no hint is made.
		foreach (var (n, key) in new[] { (1, GlobalDefine.GUIDE_COMPLETE_1), (9, GlobalDefine.GUIDE_COMPLETE_2) })
		{
			Play(n, false, key);
			Assert.False(Data.ForbitJump || Data.ForbitMove);
			Assert.Equal(0, Game.Find("Canvas/PanelGuide").transform.childCount - 1);
		}
	}
}
