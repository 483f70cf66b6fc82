// Tests of monsters and bosses: the rules (hit and death, the spawn table, drops) on small scenes built here, and the jobs through the battle scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using selneRo.Script.Battle.Prop;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MonsterTests : GameTest
{

	public MonsterTests()
	{
		Fresh(l => { });
		BattlePrefabs.Register();
		BattleMonsters.Register();
		UnityEngine.Random.InitState(7);
	}


	static void Frames(float seconds)
	{
		for (int i = 0; i < Math.Round(seconds * 30); i++) Engine.Frame(1f / 30);
	}

	// A camera, ground with its top at y 0 from x -50 to 50, and a stand-in hero at heroX; returns the birth point.
	static GameObject SmallScene(float heroX)
	{
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
		GameObject ground = BattlePrefabs.Box(new GameObject("ground", typeof(TerrBase)), 100, 1);
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.GetComponent<TerrBase>().TerrType = TerrBase.eTerrType.E_TERR_GROUND;
		PlayerDataMgr.GetInstance().m_ObjPlayer = new GameObject("hero");
		PlayerDataMgr.GetInstance().m_ObjPlayer.transform.position = new Vector3(heroX, 1, 0);
		PlayerDataMgr.GetInstance().GetCameraParam();
		return new GameObject("BirthPoint");
	}

	// The monster of that id as MonsterGenMgr makes it: its prefab, its controller, the id.
	static T Monster<T>(int id, float x) where T : MonsterBase
	{
		MonsterDataMgr.MonsterData data = MonsterDataMgr.GetInstance().GetMonsterData(id);
		GameObject g = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("prefab/monster/" + data.strResName));
		T m = g.AddComponent<T>();
		m.SetMonsterId(id);
		g.transform.position = new Vector3(x, 0.6f, 0);
		return m;
	}

	[Fact]
	public void Hit_TakesTheHerosAttackOncePerAttackInterval_TheKillingHitNotifiesAndTheBodyGoesAfterItsDeathClip()
	{
		SmallScene(30);
		PlayerDataMgr.GetInstance().Atk = 1;
		var died = new List<int>();
		MonsterBase.OnNotifyMonsterDied += (id, pos) => died.Add(id);
		PigController pig = Monster<PigController>(1, 0);
		Frames(0.5f);
		Assert.Equal(2, pig.Hp);

		Assert.False(pig.Hit());
		Assert.Equal(1, pig.Hp);
		Assert.Equal(RoleBase.eRoleState.E_HIT, pig.RoleState);
		Assert.False(pig.Hit());
		Assert.Equal(1, pig.Hp);

		Frames(0.6f);
		Assert.True(pig.Hit());
		Assert.Equal(RoleBase.eRoleState.E_DIED, pig.RoleState);
		Assert.Equal(new[] { 1 }, died);
		Frames(0.6f);
		Assert.False(pig.Hit());
		Assert.True(pig != null);
		Frames(1.2f);
		Assert.True(pig == null);
	}

	[Fact]
	public void Monster_HearsNoTriggerExitAboutACollidersObjectDestroyedBesideIt()
	{
		SmallScene(30);
		var log = new List<string>();
		Engine.Log = log.Add;
		SnakeController snake = Monster<SnakeController>(11, 0);
		GameObject fruit = BattlePrefabs.Box(new GameObject("fruit"), 4, 4);
		fruit.transform.position = snake.transform.position;
		Frames(0.2f);
		UnityEngine.Object.Destroy(fruit);
		Frames(0.2f);
		Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void StagePlacedMonster_IsHiddenOnDeathAndTheHerosReviveBringsItBack()
	{
		SmallScene(30);
		PlayerDataMgr.GetInstance().Atk = 5;
		SnakeController snake = Monster<SnakeController>(11, 0);
		Frames(0.5f);
		snake.transform.position = new Vector3(-5, 0.6f, 0);
		Assert.True(snake.Hit());
		Frames(2);
		Assert.True(snake != null);
		Assert.False(snake.gameObject.activeSelf);

		Raise("OnNotifyReborn", 1);
		Assert.True(snake.gameObject.activeSelf);
		Assert.Equal(RoleBase.eRoleState.E_WALK, snake.RoleState);
		Assert.Equal(3, snake.Hp);
		Assert.Equal(new Vector3(0, 0.6f, 0), snake.transform.localPosition);
	}

	[Fact]
	public void HerosFreezes_DingHoldsAMonsterSevenSecondsUnderItsEffect_PauseThenResumeHurtsIt()
	{
		SmallScene(30);
		PigController pig = Monster<PigController>(1, 0);
		Frames(0.5f);
		Raise("OnNotifyMonsterDing");
		GameObject effect = pig.transform.Find("E_dingshen(Clone)").gameObject;
		Assert.True(pig.m_bForbitAction && effect.activeSelf);
		Frames(GlobalDefine.F_TIME_DING_EFFECT - 0.5f);
		Assert.True(pig.m_bForbitAction);
		Frames(1);
		Assert.False(pig.m_bForbitAction || effect.activeSelf);

		Raise("OnNotifyMonsterPause");
		Assert.True(pig.m_bForbitAction);
		Frames(0.6f);
		Raise("OnNotifyMonsterResume", 1);
		Assert.False(pig.m_bForbitAction);
		Assert.Equal(1, pig.Hp);
	}

	[Fact]
	public void BombBird_DropsItsOneBombOnTheHeroBelow()
	{
		SmallScene(0);
		BirdBombController bird = Monster<BirdBombController>(5, 0);
		bird.transform.position = new Vector3(0.3f, 4, 0);
		Frames(0.2f);
		TrapBomb[] bombs = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<TrapBomb>()).ToArray();
		Assert.Single(bombs);
		Assert.Equal(1, bombs[0].m_nAttack);
		Assert.False(bird.GetComponentInChildren<FindObj>(true).gameObject.activeSelf);
		Assert.Equal(RoleBase.eRoleState.E_ATTACK, bird.RoleState);

		// The hero's pause holds the falling bomb where it is; his resume lets it fall on.
		Raise("OnNotifyMonsterPause");
		float y = bombs[0].transform.position.y;
		Frames(0.3f);
		Assert.Equal(y, bombs[0].transform.position.y);
		Raise("OnNotifyMonsterResume", 0);
		Frames(0.1f);
		Assert.True(bombs[0].transform.position.y < y);
	}

	[Fact]
	public void SpawnTable_EveryStagesMonstersAndTheSummonsSpawnWithTheirController()
	{
		GameObject birth = SmallScene(0);
		MonsterGenMgr gen = birth.AddComponent<MonsterGenMgr>();
		gen.enabled = false;
		gen.m_GameObjBirthPoint = birth;
		Assert.Equal("1|2|3", StageMonsterDataMgr.GetInstance().GetRefreshMonsterId(2));
		var ids = Enumerable.Range(1, GlobalDefine.N_STAGE_NUM).SelectMany(n => StageMonsterDataMgr.GetInstance().GetRefreshMonsterId(n).Split('|')).Select(int.Parse)
			.Concat(new[] { 23, 40 }).Distinct().ToList();
		var controllers = new HashSet<string>();
		foreach (int id in ids)
		{
			MonsterDataMgr.MonsterData data = MonsterDataMgr.GetInstance().GetMonsterData(id);
			float[] refresh = data.strRefreshTime.Split('|').Select(float.Parse).ToArray();
			Assert.True(refresh.Length == 2 && refresh[0] <= refresh[1], "refresh time of " + id);
			Assert.Equal(2, data.strBirthRangeY.Split('|').Select(int.Parse).Count());

			gen.GenerateMonster(id, new Vector3(id, 5, 0), new Vector2(-1, 0), true);
			MonsterBase m = birth.transform.GetChild(birth.transform.childCount - 1).GetComponent<MonsterBase>();
			Assert.Equal(id, m.m_nMonsterId);
			Assert.Equal(new Vector3(id, 5, 0), m.transform.localPosition);
			Assert.NotNull(m.transform.GetChild(0).GetComponent<Animator>());
			controllers.Add(m.GetType().Name);
		}
		Assert.Equal(12, controllers.Count);
	}

	[Fact]
	public void Drops_FollowTheMonstersDropTable()
	{
		SmallScene(0);
		GameObject parent = new GameObject("BirthPoint");
		var dropped = new List<int>();
		for (int i = 0; i < 100; i++)
		{
			foreach (int id in new[] { 1, 7 })
			{
				GameObject body = new GameObject("body");
				body.transform.SetParent(parent.transform);
				body.transform.position = new Vector3(i * 3, id, 0);
				int before = parent.transform.childCount;
				PropGenMgr.GetInstance().KillMonsterDropProp(body.transform, id);
				if (parent.transform.childCount > before) dropped.Add(id * 100 + parent.transform.GetChild(before).GetComponent<PropBase>().PropId);
			}
		}
		// Pig (id 1) drops item 1 or 5 (weights 10|5, raised after each miss); the boss (id 7) drops nothing.
		Assert.Equal(new[] { 101, 105 }, dropped.Distinct().OrderBy(d => d));
		Assert.True(dropped.Count(d => d == 101) > dropped.Count(d => d == 105));
	}

	// ---- the jobs, through the battle scene as the host builds it ----

	static MonsterBase[] Spawned { get { return Game.Find("BirthPoint").GetComponentsInChildren<MonsterBase>(); } }

	// Stage n from a save with it last played: Main, start, the loading tapped, the intro and the task panel over.
	void Play(int n)
	{
		Saved(n, n);
		Load();
		Run("tap", "wait 6");
	}

	[Fact]
	public void FightMonsters_TheStagesMonstersSpawnAndBiteTheHero_HisAttackKillsThemTowardTheGoal()
	{
		// Stage 2 spawns ids 1|2|3: pigs and sparrows, from the table's refresh times on.
		Play(2);
		Assert.True(Until(() => Spawned.Length > 0, 10));
		Assert.All(Spawned, m => Assert.Equal(m.m_nMonsterId == 3 ? typeof(BirdController) : typeof(PigController), m.GetType()));
		Assert.All(Spawned, m => Assert.Contains(m.m_nMonsterId, new[] { 1, 2, 3 }));
		// The hero's kill skill kills what is on screen.
		PlayerDataMgr.GetInstance().PlaySkill(SkillBase.eSkillType.E_SKILL_KILL);
		m_game.Run("wait 0.2");
		Assert.All(Spawned, m => Assert.Equal(RoleBase.eRoleState.E_DIED, m.RoleState));
		// The hero standing still is reached and bitten: at one life he dies.
		Assert.True(Until(() => Hero.GetRoleState() == RoleBase.eRoleState.E_DIED, 60));
		Assert.Contains(Spawned, m => Mathf.Abs(m.transform.position.x - Hero.transform.position.x) < 1.5f);

		// Walking on, he strikes what comes at him; each death counts toward the goal (5 of id 1).
		Play(2);
		var died = new List<int>();
		MonsterBase.OnNotifyMonsterDied += (id, pos) => died.Add(id);
		m_game.Run("stick 1 0");
		Assert.True(Until(() => died.Count >= 1, 15));
		Assert.Equal(died.Count, PlayerDataMgr.GetInstance().KilledMonsNum);
		Assert.Equal(died.Count(id => id == 1), StageCompleteDataMgr.GetInstance().GetCompleteNum(StageCompleteDataMgr.eStageCompleteType.E_KILL_MONSTER, 1));
		// What they drop comes from their drop tables (items 1|5, 1|9, 1).
		Assert.All(Game.Find("BirthPoint").GetComponentsInChildren<PropBase>().Where(p => !p.IsForeverExist), p => Assert.Contains(p.PropId, new[] { 1, 5, 9 }));
	}

	// The stage's generator stopped, one monster of that id made by it at that offset from the hero, facing dir.
	static T Spawn<T>(int id, Vector3 offset, Vector2 dir) where T : MonsterBase
	{
		Transform birth = Game.Find("BirthPoint").transform;
		birth.GetComponent<MonsterGenMgr>().enabled = false;
		birth.GetComponent<MonsterGenMgr>().GenerateMonster(id, Hero.transform.position - birth.position + offset, dir, true);
		return birth.GetComponentInChildren<T>();
	}

	[Fact]
	public void Tank_RollsAtTheHero_ItsRumbleStartsOnceAsItRolls()
	{
		Play(13);
		PlayerDataMgr.GetInstance().Immortal = true;
		TankController tank = Spawn<TankController>(17, new Vector3(8, 0.5f, 0), new Vector2(-1, 0));
		m_game.Run("wait 0.5");
		Assert.True(tank.GetComponent<Rigidbody2D>().velocity.x < 0);
		Assert.Single(Game.Find("AudioController/Effect").GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name.EndsWith("sound_41"));
	}

	[Fact]
	public void JumpFish_WalkingAfterItsChase_LeapsAtTheHeroFromTheSwimBoundary_AndTheLeapKeepsItsArc()
	{
		Play(6);
		JumpFishController fish = Spawn<JumpFishController>(10, new Vector3(-3, 5, 0), new Vector2(1, 0));
		m_game.Frames(2);
		typeof(JumpFishController).GetField("m_bJudgedPursuit", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(fish, true);
		fish.SetState(RoleBase.eRoleState.E_WALK);
		BattlePrefabs.Box(new GameObject("surface", typeof(TerrForbitSwim)), 1, 1).transform.position = fish.transform.position;
		m_game.Frames(1);
		Vector2 leap = fish.GetComponent<Rigidbody2D>().velocity;
		Assert.True(leap.x > 3 && leap.y > 10);
		m_game.Run("wait 0.2");
		Assert.Equal(leap.x, fish.GetComponent<Rigidbody2D>().velocity.x);
		Assert.True(fish.GetComponent<Rigidbody2D>().velocity.y > 5);
	}

	[Theory]
	[InlineData("E_demon_Attack", 1)]
	[InlineData("E_demon_Attack", 2)]
	[InlineData("bomb", 2)]
	public void ShotOrBomb_HurtsTheHeroByItsOwnAttack(string effect, int attack)
	{
		Play(2);
		PlayerDataMgr.GetInstance().Hp = 2;
		Vector3 at = Hero.transform.position;
		GameObject g = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("prefab/effect/" + effect));
		if (effect == "bomb")
		{
			TrapBomb bomb = g.AddComponent<TrapBomb>();
			bomb.Create(at + new Vector3(0, 2, 0), 20);
			bomb.m_nAttack = attack;
		}
		else
		{
			TrapDrop shot = g.AddComponent<TrapDrop>();
			shot.Create(at + new Vector3(3, 0.3f, 0), new Vector2(-10, 0), GlobalDefine.eHurtType.E_HP);
			shot.m_nAttack = attack;
		}
		m_game.Run("wait 1");
		Assert.Equal(attack >= 2, Hero.GetRoleState() == RoleBase.eRoleState.E_DIED);
		if (attack < 2) Assert.Equal(1, PlayerDataMgr.GetInstance().Hp);
	}

	[Fact]
	public void BossFight_NearStartsItAndTheBar_ItChargesAndThrows_ItsDeathStopsSpawnsSendsTheAchievementAndClears()
	{
		// Stage 5's goal is its boss, the rhino (id 7), placed near the stage's end.
		Play(5);
		BossRhino boss = Game.Find("stage_5(Clone)").GetComponentInChildren<BossRhino>();
		Assert.Equal(30, boss.Hp);
		Assert.False(Game.Find("Canvas/PanelHp").activeSelf);
		PlayerDataMgr.GetInstance().Immortal = true;
		Hero.transform.position = new Vector3(70, -1.9f, 0);
		Assert.True(Until(() => Game.Find("Canvas/PanelHp").activeSelf, 10));
		Assert.Contains(boss.RoleState, new[] { RoleBase.eRoleState.E_PURSUIT, RoleBase.eRoleState.E_ATTACK });

		// Ten seconds after its first blow it charges; below 70 % it throws its hammer at a hero out of reach.
		Animator anim = boss.transform.GetChild(0).GetComponent<Animator>();
		Assert.True(Until(() => anim.GetCurrentAnimatorStateInfo(0).IsName("Skill"), 15));
		// The bar's value is its HP left; the Fill image follows it at once, Fill_Bg trails behind.
		Transform bar = Game.Find("Canvas/PanelHp/Slider").transform;
		UnityEngine.UI.Image fill = bar.Find("FillArea/Fill").GetComponent<UnityEngine.UI.Image>(), trail = bar.Find("FillArea/Fill_Bg").GetComponent<UnityEngine.UI.Image>();
		boss.Hit(10);
		m_game.Frames(1);
		Assert.Equal(boss.Hp / 30f, bar.GetComponent<UnityEngine.UI.Slider>().value, 3);
		Assert.Equal(boss.Hp / 30f, fill.fillAmount, 3);
		float trailed = trail.fillAmount;
		m_game.Frames(10);
		Assert.True(trailed > fill.fillAmount + 0.2f && trail.fillAmount < trailed);
		m_game.Run("stick -1 0");
		Assert.True(Until(() => Game.Find("stage_5(Clone)").GetComponentsInChildren<TrapDrop>().Any(t => t.name.StartsWith("hammer")), 8));

		// The hero's blows (made strong) kill it: spawns stop, the bar goes, the achievement is sent, the stage is cleared.
		string death = StrikeDown(boss, 30);
		Assert.False(Game.Find("BirthPoint").GetComponent<MonsterGenMgr>().enabled);
		death += m_game.Run("wait 4");
		Assert.Contains("CommitAchievements", death);
		Assert.False(Game.Find("Canvas/PanelHp").activeSelf);
		// Shown again, the faded bar is whole: opaque, its trail full.
		PanelHp.GetInstance().ShowPanel(boss);
		Assert.All(bar.GetComponentsInChildren<UnityEngine.UI.Image>(), i => Assert.Equal(1, i.color.a));
		Assert.Equal(1, trail.fillAmount);
		Assert.True(Until(() => PlayerPrefs.GetInt(GlobalDefine.LAST_LEVEL) == 6, 10));
	}

	[Theory]
	[InlineData(8, 15, 5)]
	[InlineData(11, 14, 6)]
	[InlineData(15, 41, 8)]
	public void EveryBoss_StandsInItsStageWithItsId_FightsTheHeroNear_ItsDeathSendsItsAchievementAndClears(int stage, int id, int achievement)
	{
		Play(stage);
		MonsterBase boss = Game.Find("stage_" + stage + "(Clone)").GetComponentsInChildren<MonsterBase>().Single(m => m.m_nMonsterId == id);
		Assert.Equal(MonsterDataMgr.GetInstance().GetMonsterData(id).nHp, boss.Hp);
		PlayerDataMgr.GetInstance().Immortal = true;
		Vector2 range = (Vector2)boss.GetType().GetField("m_v2MoveRange").GetValue(boss);
		Hero.transform.position = new Vector3((range.x + range.y) / 2, -1.9f, 0);
		Assert.True(Until(() => Game.Find("Canvas/PanelHp").activeSelf, 10));
		Assert.True(Until(() => boss.RoleState == RoleBase.eRoleState.E_ATTACK, 10));

		string death = StrikeDown(boss, 100);
		Assert.Contains("CommitAchievements:eAchievementsType_" + achievement, death);
		Assert.True(Until(() => PlayerPrefs.GetInt(GlobalDefine.LAST_LEVEL) == Math.Min(stage + 1, GlobalDefine.N_STAGE_NUM), 15));
	}

	// The hero, his blows made that strong, turned to the boss beside it: the boss dies within half a second; returns what that printed.
	string StrikeDown(MonsterBase boss, int atk)
	{
		Run("stick 1 0", "stick 0 0");
		PlayerDataMgr.GetInstance().Atk = atk;
		Hero.transform.position = new Vector3(boss.transform.position.x - 1.5f, -1.9f, 0);
		string death = Run("wait 0.5");
		Assert.Equal(RoleBase.eRoleState.E_DIED, boss.RoleState);
		return death;
	}
}
