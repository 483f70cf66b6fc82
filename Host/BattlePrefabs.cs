// The battle's prefabs by Resources path: the hero's five bodies, the stages, the item props and the effects the hero's code loads.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using UnityStandardAssets.ImageEffects;
using static Scenes;

public static class BattlePrefabs
{
	// The Animator's int parameter "state" is (int)RoleBase.eRoleState; the states the code waits for by name.
	static readonly string[] s_states = { "Idle", "Attack", "Death", "", "Jump", "Run", "Climb", "Jump", "DJump", "Drop", "Hit", "Climb", "Free", "Swim", "", "Drop" };

	public static void Register()
	{
		for (int i = 0; i <= (int)PlayerDataMgr.eRoleType.eRoleType_Girl; i++) { int n = i; Engine.RegisterPrefab("prefab/player/player_s_" + n, () => Player(n)); }
		for (int i = 1; i <= GlobalDefine.N_STAGE_NUM; i++) { int n = i; Engine.RegisterPrefab("prefab/stage/stage_" + n, () => Stage(n)); }
		// The item table names its props item_<id>; PropGenMgr adds PropBase.
		for (int i = 1; i <= 12; i++) { string n = "item_" + i; Engine.RegisterPrefab("prefab/prop/" + n, () => Box(new GameObject(n), 1, 1)); }
		Engine.RegisterPrefab("prefab/effect/E_monkey_Attack", () => Box(Body("E_monkey_Attack"), 0.5f, 0.5f));
		Engine.RegisterPrefab("prefab/effect/E_dingshen", () => new GameObject("E_dingshen"));
		BattleMonsters.Register();
		for (int i = 1; i <= 3; i++) { string n = "XYD_0" + i; Engine.RegisterPrefab("prefab/effect/guide/" + n, () => new GameObject(n, typeof(RectTransform))); }
		BattleTerrain.Register();
		Engine.RegisterPrefab("prefab/ui/PanelShow", () =>
		{
			GameObject g = new GameObject("PanelShow", typeof(RectTransform));
			At(g, "Tex");
			At(g, "Tex_En").SetActive(false);
			return g;
		});
	}

	// A new object at PATH under root (missing parents are made), with its components.
	public static GameObject At(GameObject root, string path, params Type[] comps)
	{
		int cut = path.LastIndexOf('/');
		Transform parent = cut < 0 ? root.transform : root.transform.Find(path.Substring(0, cut)) ?? At(root, path.Substring(0, cut)).transform;
		GameObject g = new GameObject(path.Substring(cut + 1), comps);
		g.transform.SetParent(parent, false);
		return g;
	}

	// An object moved by its Rigidbody2D, whose gravity the game's code simulates where it wants it.
	public static GameObject Body(string name, params Type[] comps)
	{
		GameObject g = new GameObject(name, typeof(Rigidbody2D));
		g.GetComponent<Rigidbody2D>().gravityScale = 0;
		foreach (Type t in comps) g.AddComponent(t);
		return g;
	}

	// A trigger box (terrain, props and triggers in this game are all triggers).
	public static GameObject Box(GameObject g, float w, float h, bool trigger = true, float y = 0)
	{
		BoxCollider2D box = g.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		box.offset = new Vector2(0, y);
		box.isTrigger = trigger;
		return g;
	}

	// The hero at body n (0 smallest .. 4 largest).
	static GameObject Player(int n)
	{
		GameObject p = Body("player_s_" + n, typeof(AudioSource));
		p.transform.localScale = Vector3.one * (1 + 0.1f * n);
		Box(At(p, "Body"), 0.63f, 1.62f, false, 0.25f);
		Animator anim = At(p, "Body/Idle").AddComponent<Animator>();
		anim.defaultState = "Idle";
		anim.AddState("SceneIn", 2f);
		for (int i = 0; i < s_states.Length; i++) if (s_states[i] != "") anim.MapState(i, s_states[i]);
		At(p, "Body/Idle/Bip001");
		foreach (string c in new[] { "Body/Idle/Swim", "Body/Idle/E_Skill_Flush", "Body/Idle/E_Skill_Ding", "Body/Idle/Bone028", "Body/Idle/SwimSpeed",
			"RunEffectPos", "JumpEffectPos", "DropEffectPos", "Attack1", "E_Skill_RangedAttack", "E_Skill_Kill", "HpUp", "HpDown" })
			Hidden(At(p, c));
		Hidden(Box(At(p, "Body/Idle/E_Skill_Ding/E_Skill_Ding/Skill_Ding_2/collider_skill_ding"), 3, 2));
		Box(At(p, GlobalDefine.PLAYER_BODY), 0.63f, 1.62f, true, 0.25f);
		Box(At(p, "Attack", typeof(ShortAttackCheck)), 2.4f, 1.6f, true, 0.25f);
		return p;
	}

	// Stage n: ground across the config's camera area (less a pool on the fish stages), a step to jump on and drop through,
	// a ladder up to a high step, a death area below each end, and the Camera child with its vignette; stage 1 adds the tutorial's objects.
	static GameObject Stage(int n)
	{
		GameObject s = new GameObject("stage_" + n);
		string[] cfg = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "configs/stage" + n + ".config"));
		float w = float.Parse(cfg[1], CultureInfo.InvariantCulture) + 12, pool = n == 3 || n == 7 ? 25 : n == 6 ? 38 : w;
		Block(s, "map/2/dm/0", 0, pool, -3.5f, -2.5f);
		if (pool < w)
		{
			Block(s, "map/2/dm/1", pool + 8, w, -3.5f, -2.5f);
			Block(s, "terr/water_" + (int)TerrBase.eTerrType.E_TERR_WATER + "_1/0", pool, pool + 8, -7, -3);
			// The pool's surface (just above a swimmer come to rest in it), floor and sides, which hold only a swimmer.
			foreach (var (type, x0, x1, y0, y1) in new[] { (TerrBase.eTerrType.E_TERR_OBSTACKE_TB, pool, pool + 8, -2.1f, -1.6f), (TerrBase.eTerrType.E_TERR_OBSTACKE_TB, pool, pool + 8, -7.5f, -7f),
				(TerrBase.eTerrType.E_TERR_OBSTACKE_LR, pool, pool + 0.5f, -7f, -1.6f), (TerrBase.eTerrType.E_TERR_OBSTACKE_LR, pool + 7.5f, pool + 8, -7f, -1.6f) })
				BattleTerrain.Block(s, type, x0, x1, y0, y1, typeof(TerrForbitSwim));
		}
		string step = "terr/step_" + (int)TerrBase.eTerrType.E_TERR_STEP + "_1/";
		Block(s, step + "0", 8, 12, -0.4f, 0);
		Block(s, step + "1", 16.5f, 21.5f, 3.1f, 3.5f);
		Block(s, "terr/ladder_" + (int)TerrBase.eTerrType.E_TERR_STAIR + "_1/0", 15.5f, 16.5f, -2.5f, 3.5f);
		Block(s, "terr/pit_" + (int)TerrBase.eTerrType.E_TERR_TRAP_DIEDAREA + "_1/0", -10, 0, -12, -5);
		Block(s, "terr/pit_" + (int)TerrBase.eTerrType.E_TERR_TRAP_DIEDAREA + "_1/1", w, w + 10, -12, -5);
		At(s, "Camera", typeof(VignetteAndChromaticAberration));
		if (n == 1)
		{
			foreach (string c in new[] { "guide_jump", "guide_jump2" }) At(s, c);
			foreach (string c in new[] { "WH", "GTH" }) Hidden(At(s, c));
		}
		BattleTerrain.Build(s, n);
		BattleMonsters.Place(s, n, w, -2.5f);
		return s;
	}

	// A terrain box from (x0, y0) to (x1, y1).
	static void Block(GameObject s, string path, float x0, float x1, float y0, float y1)
	{
		Box(At(s, path), x1 - x0, y1 - y0).transform.localPosition = new Vector3((x0 + x1) / 2, (y0 + y1) / 2, 0);
	}
}
