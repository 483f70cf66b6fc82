// The battle's monster and effect prefabs, and the bosses and monsters that the stage prefabs hold, in plainest form.
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

public static class BattleMonsters
{
	// Per MonsterDataMgr.eMonsterType: body box "w h", the state its chase plays, then the children its controller looks up
	// ("~" an AudioSource on the root, "*" FindObj, "!W" a hitbox W wide with MonsterAttackCheck, "!!W" one already on;
	// the melee ones reach as far as the attack range their code measures from the body width).
	static readonly Dictionary<int, string> s_kinds = new Dictionary<int, string>
	{
		{ 1, "1.2 1,Attack" }, { 2, "1.2 1,Attack" }, { 10, "1.2 0.6,Attack" },
		{ 3, "0.8 0.6,Run,~" }, { 4, "0.8 0.6,Run,~" }, { 5, "0.8 0.6,Run,Idle/Bip001/Bomb*" },
		{ 7, "1 0.6,Run,~" }, { 8, "1 0.6,Run,~" }, { 9, "1 0.6,Run,~" }, { 15, "1 0.6,Run,~" },
		{ 6, "2.5 2,Run,~,Idle/Object013,Idle/Bip001/Hammer*,E_Attack/Hit!9,E_Skill" },
		{ 13, "2.5 1.6,Run,E_Attack/Hit!9,E_Skill" },
		{ 14, "2.5 2,Run,Idle/Bip001/Shot*,Idle/Dummy002/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Bone029/E_Attack,E_Skill" },
		{ 19, "2 2.4,Run,E_monster_18_Attack/Hit!11,E_monster_18_Skill2,E_monster_18_Skill3/Point" },
		{ 16, "1 1.6,Run,Idle/Object002,Idle/Bip001/Shot*" },
		{ 18, "1.6 1.8,Run,E_monster_17_skill/Hit!!3,E_monster_17_Attack/Hit!11" }, { 23, "1.6 1.8,Run,E_monster_17_skill/Hit!!3,E_monster_17_Attack/Hit!11" },
		{ 20, "2 1.2,Run,Weapon!!3" }, { 21, "1 0.8,Run,Idle/Group001" }, { 22, "1.2 0.6,Run,Idle/Bip001/Shot*" },
		{ 24, "1 1.2,Run,~,Idle/Object003,Idle/Bip001/Shot*" }, { 25, "1 1.2,Run,~,Idle/Object003,Idle/Bip001/Shot*" },
	};

	// The monsters that stage prefabs hold: stage, controller, monster id, x (from the stage's right end when negative).
	static readonly (int stage, Type type, int id, float x)[] s_placed =
	{
		(5, typeof(BossRhino), 7, -18), (8, typeof(BossSnake), 15, -18), (11, typeof(BossLeopard), 14, -18), (15, typeof(BossHunshi), 41, -18),
		(7, typeof(SnakeController), 11, 45), (10, typeof(SnakeRangedController), 12, 45), (12, typeof(DemonThinController), 23, 45), (13, typeof(DemonFatController), 16, 45),
	};

	public static void Register()
	{
		string[] rows = File.ReadAllText(Path.Combine(Application.dataPath, "Resources/configs/monster.csv")).Split('\r');
		for (int i = 1; i < rows.Length; i++)
		{
			string[] c = rows[i].Trim().Split(',');
			if (c.Length < 4) continue;
			int type = int.Parse(c[1]);
			string name = c[3];
			Engine.RegisterPrefab("prefab/monster/" + name, () => Monster(name, type));
		}
		foreach (string n in new[] { "hammer", "snake_shot", "E_demon_Attack", "E_monster_21_Attack", "E_monster_18_Skill1", "bomb" })
		{
			string name = n;
			Engine.RegisterPrefab("prefab/effect/" + name, () => Shot(name));
		}
	}

	// A monster of that type: rigidbody (gravity simulated by code), body box, child 0 "Idle" with the Animator mapping
	// the int "state" (RoleBase.eRoleState) to its states, then the named children.
	public static GameObject Monster(string name, int type)
	{
		string[] k = s_kinds[type].Split(',');
		string[] size = k[0].Split(' ');
		GameObject m = BattlePrefabs.Body(name);
		BattlePrefabs.Box(m, float.Parse(size[0], CultureInfo.InvariantCulture), float.Parse(size[1], CultureInfo.InvariantCulture), false);
		Animator anim = BattlePrefabs.At(m, "Idle").AddComponent<Animator>();
		anim.defaultState = "Idle";
		string[] states = { "Idle", "Attack", "Died", k[1], "Jump", "Walk", "", "", "", "", "Hit", "", "", "Swim", "Skill" };
		for (int i = 0; i < states.Length; i++) if (states[i] != "") anim.MapState(i, states[i]);
		for (int i = 2; i < k.Length; i++)
		{
			if (k[i] == "~") { m.AddComponent<AudioSource>(); continue; }
			int hit = k[i].IndexOf('!');
			GameObject g = BattlePrefabs.At(m, k[i].Substring(0, hit < 0 ? k[i].Length : hit).TrimEnd('*'));
			if (k[i].EndsWith("*")) g.AddComponent<FindObj>();
			if (hit < 0) continue;
			bool on = k[i][hit + 1] == '!';
			// The effects holding a hitbox turn about y by +-90 to face; the hitbox's own quarter turn keeps its width in x.
			BattlePrefabs.Box(g, float.Parse(k[i].Substring(hit + (on ? 2 : 1)), CultureInfo.InvariantCulture), float.Parse(size[1], CultureInfo.InvariantCulture) * 0.6f);
			g.transform.localEulerAngles = new Vector3(0, 90, 0);
			g.AddComponent<MonsterAttackCheck>().m_bEnable = on;
		}
		return m;
	}

	// A shot or bomb: TrapDrop/TrapBomb, added by the code, moves it by its rigidbody and hits by its trigger box.
	static GameObject Shot(string name)
	{
		GameObject g = BattlePrefabs.Box(BattlePrefabs.Body(name), 0.6f, 0.6f);
		if (name != "bomb") return g;
		BattlePrefabs.At(g, "Plane01");
		BattlePrefabs.At(g, "E_baozha").SetActive(false);
		return g;
	}

	// Puts stage n's placed monsters into its prefab (width w), standing on the ground at groundY: each with its controller
	// and the inspector values its code reads (m_nMonsterId, the boss's move and alert ranges, the patrol range).
	public static void Place(GameObject stage, int n, float w, float groundY)
	{
		foreach (var p in s_placed)
		{
			if (p.stage != n) continue;
			float x = p.x < 0 ? w + p.x : p.x;
			Component c = Placed(stage, p.type, p.id, x, groundY);
			Scenes.Set(c, "m_v2MoveRange", new Vector2(x - 10, x + 10));
			if (c is BossBase || c is BossLeopard) Scenes.Set(c, "m_v2TriggerMoveRange", new Vector2(x - 20, w));
		}
	}

	// A monster of that id put into a stage prefab at x, standing on y: built as every monster is, with its controller and id.
	public static Component Placed(GameObject stage, Type controller, int id, float x, float y)
	{
		MonsterDataMgr.MonsterData data = MonsterDataMgr.GetInstance().GetMonsterData(id);
		GameObject m = Monster(data.strResName, data.nType);
		m.transform.SetParent(stage.transform, false);
		m.transform.localPosition = new Vector3(x, y + m.GetComponent<BoxCollider2D>().size.y / 2 + 0.1f, 0);
		Component c = m.AddComponent(controller);
		Scenes.Set(c, "m_nMonsterId", id);
		return c;
	}
}
