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

public class MonsterTests : IDisposable
{
	readonly List<string> m_log = new List<string>();
	readonly string m_save = Path.Combine(Path.GetTempPath(), "MonsterTests-" + Guid.NewGuid());
	Game m_game;

	public MonsterTests()
	{
		Engine.Reset();
		foreach (Type t in typeof(GlobalDefine).Assembly.GetTypes())
			if (!t.ContainsGenericParameters)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsLiteral && !f.IsInitOnly && (f.FieldType == t || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
						f.SetValue(null, null);
		Application.dataPath = Path.Combine(Game.RepoRoot(), "Assets");
		Application.persistentDataPath = m_save;
		Application.systemLanguage = SystemLanguage.ChineseSimplified;
		Engine.Log = l => { lock (m_log) m_log.Add(l); };
		BattlePrefabs.Register();
		BattleMonsters.Register();
		UnityEngine.Random.InitState(7);
	}

	public void Dispose()
	{
		if (m_game != null) m_game.Dispose();
		Engine.Log = Console.WriteLine;
		if (Directory.Exists(m_save)) Directory.Delete(m_save, true);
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
	public void Hit_TakesTheHerosAttackOncePerAttackIntervalAndTheDeathDropsNotifiesAndRemovesTheBody()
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

		((Delegate)typeof(PlayerController).GetField("OnNotifyReborn", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).DynamicInvoke(1);
		Assert.True(snake.gameObject.activeSelf);
		Assert.Equal(RoleBase.eRoleState.E_WALK, snake.RoleState);
		Assert.Equal(3, snake.Hp);
		Assert.Equal(new Vector3(0, 0.6f, 0), snake.transform.localPosition);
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
}
