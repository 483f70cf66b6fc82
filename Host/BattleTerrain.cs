// The stages' terrain, traps, camera and story triggers and the tutorials' layouts, and the prefabs the traps load.
using System;
using selneRo.Script.Battle;
using selneRo.Script.Battle.Terr;
using UnityEngine;
using UnityEngine.StandIn;
using static Scenes;
using T = TerrBase.eTerrType;

public static class BattleTerrain
{
	public static void Register()
	{
		foreach (string n in new[] { "trap_1_1", "trap_1_2" }) Engine.RegisterPrefab("prefab/trap/" + n, () => Box(BattlePrefabs.Body(n), 0.5f, 0.5f));
		Engine.RegisterPrefab("prefab/trap/RockFall", () =>
		{
			GameObject g = Box(BattlePrefabs.Body("RockFall"), 1, 1);
			Child(g, "Idle", 0, 0).AddComponent<Animator>();
			Anim(g.transform.GetChild(0).gameObject, ("In", 0.5f), ("Idle", 1f));
			return g;
		});
		Engine.RegisterPrefab("prefab/terrain/terr_18_1_1", () => Box(new GameObject("terr_18_1_1"), 1.5f, 0.3f));
		Engine.RegisterPrefab("prefab/effect/YVJING_01", () => new GameObject("YVJING_01"));
		// The tutorial's trigger volumes; GuideMgr places them. guide_2 is tall: it is met on a ledge, and after its move on a higher one.
		Engine.RegisterPrefab("prefab/effect/guide/guide_2", () => Box(new GameObject("guide_2"), 1, 4));
		Engine.RegisterPrefab("prefab/effect/guide/guide_5", () => Box(new GameObject("guide_5"), 1, 1));
	}

	// What stage n holds beyond the common ground, step and ladder (world units; ground top y -2.5; the hero starts at x 3 and walks right):
	// 1, 9   the tutorials (below);
	// 4      traps: checkpoint 23, slow 25-27, confusion 29-31, freeze 33-34, broken step 36-38, bounce pad 40-41, hurt 44, weak 47,
	//        orbiting trap 51.5, fire 54, ram 56.5-59, deadly trap 61-62, deadly area 65-67;
	// 6      carriers: moving platform 22-25 (8.5 right and back), ship on the pool 38-41, current in the pool 40-46, slope 50-56, turning platform 60-62,
	//        pendulum 66-68 (swinging to 74), rope 78 (rising 1.5), wheel 86, deadly spikes over the pool (the swim camera marks them);
	// 10     spawners: a drop on entering 26-27, side shots while in 30-40, a drop area 62-70 and a falling rock at 76 (both from the start);
	// 14     camera and story: fog 24-34, camera floor 36-40 (2 to 5), cave cover 44, cutscene 50, guide sprite 56 (stops 62, goes on 66,
	//        ends 72 into a cutscene), cutscene with a tap choice 80.
	public static void Build(GameObject s, int n)
	{
		switch (n)
		{
			case 1: Tutorial1(s); break;
			case 9: Tutorial9(s); break;
			case 4:
				Block<TerrRebornPos>(s, T.E_TERR_REBORN, 22.5f, 23.5f, -2.5f, 1).m_v2Pos = new Vector2(23, -1.9f);
				Block<TrapSlow>(s, T.E_TERR_TRAP_SLOW, 25, 27, -2.5f, 0).m_fSlowRate = 0.5f;
				Block<TrapConfusion>(s, T.E_TERR_TRAP_CONFUSION, 29, 31, -2.5f, 0);
				Block(s, T.E_TERR_TRAP_FREEZE, 33, 34, -2.5f, 0);
				Block(s, T.E_TERR_BROKEN_STEP, 36, 38, -0.4f, 0, typeof(BrokenStep));
				Pad(Block(s, T.E_TERR_ELASTIC, 40, 41, -2.5f, -2.2f, typeof(TerrElastic)), 46, 6, 600, false);
				Block(s, T.E_TERR_TRAP_HURT, 44, 44.5f, -2.5f, -1.5f, typeof(TerrTrapHurt));
				Block(s, T.E_TERR_TRAP_WEAK, 47, 47.5f, -2.5f, -1.5f);
				Block<TrapSurroundMove>(s, T.E_TERR_TRAP_SURROUND, 51.25f, 51.75f, -1.75f, -1.25f).m_fSurSpeed = 120;
				Anim(Block(s, T.E_TERR_TRAP_HURT, 54, 54.5f, -2.5f, -1, typeof(TerrTrapFireSurround), typeof(Animator)), ("fire", 1f));
				Ram(s, 56.5f);
				Anim(Block(s, T.E_TERR_TRAP_DIED, 61, 62, -2.5f, -1.5f, typeof(Animator)), ("Idle", 1f), ("atk", 0.5f));
				Block(s, T.E_TERR_TRAP_DIEDAREA, 65, 67, -2.5f, -2);
				break;
			case 6:
				Mover(Block(s, T.E_TERR_MOVE, 22, 25, -0.5f, 0), 31.5f, -0.25f, 2);
				Ship(s, 38, -3, 2);
				Block<TerrFlow>(s, T.E_TERR_FLOW, 40, 46, -7, -3.2f).m_fSpeedX = -1.5f;
				GameObject slope = Block(s, T.E_TERR_S_LADDER, 50, 56, -2.5f, 0.5f);
				Child(slope, "0", -3, -1.5f);
				Child(slope, "1", 3, 1.5f);
				Anim(Block(s, T.E_TERR_ROTATION, 60, 62, -0.4f, 0, typeof(Animator)), ("Idle", 1f), ("rightAction", 1f), ("leftAction", 1f));
				Block(s, T.E_TERR_PENDULUM, 66, 68, -0.5f, 0, typeof(TerrPendulum));
				Mover(Row(s, T.E_TERR_PENDULUM), 6, 0, 2);
				Block(s, T.E_TERR_ROPE, 77.8f, 78.2f, -1, 1, typeof(TerrRope));
				Mover(Row(s, T.E_TERR_ROPE), 0, 1.5f, 1);
				TerrWheel wheel = Child(Row(s, T.E_TERR_WHEEL), "0", 86, 1).AddComponent<TerrWheel>();
				wheel.m_fRotationSpeed = 30;
				wheel.m_fRadius = 2.5f;
				Block(s, T.E_TERR_TRAP_DIEDAREA, 45, 46, 4, 4.5f);
				GameObject warn = Hidden(Box(Child(s, GlobalDefine.CAMEAR_WATER_NAME, 0, 0), 1, 1));
				warn.AddComponent<Rigidbody2D>().isKinematic = true;
				warn.AddComponent<CameraWaterEffect>();
				break;
			case 10:
				Block<TerrTriggerBullet>(s, T.E_TERR_TRAP, 26, 27, -2.5f, 1.5f).m_fTrapSpeed = 8;
				TerrTriggerBulletLR lr = Block<TerrTriggerBulletLR>(s, T.E_TERR_BULLET_LR, 30, 40, -2.5f, 1.5f);
				lr.m_v2RandomRange = new Vector2(-3.5f, -3.5f);
				lr.m_fTrapSpeed = 8;
				Block(s, T.E_TERR_DROPTRAP_AREA, 62, 70, 5.5f, 6, typeof(TerrDropTrapArea));
				Block(s, T.E_TERR_ROCK, 75.5f, 76.5f, 4.5f, 5.5f, typeof(TerrAutoDropRock));
				break;
			case 14:
				Block(s, T.E_TERR_TRIGGER_CAMERA_FOG, 24, 34, -2.5f, 7.5f);
				TerrTriggerCameraMove move = Block<TerrTriggerCameraMove>(s, T.E_TERR_TRIGGER_CAMERA_MOVE, 36, 40, -2.5f, 7.5f);
				move.m_fLeftY = 2;
				move.m_fRightY = 5;
				TerrTriggerScene cave = Block<TerrTriggerScene>(s, T.E_TERR_TRIGGER_CAMERA_MOVE, 44, 45, -2.5f, 7.5f);
				cave.m_rectCameraRange = Rect.MinMaxRect(12, 2, 108, 6);
				cave.m_goHoleBg = Child(s, "cave", 50, 2);
				cave.m_goHoleBg.AddComponent<SpriteRenderer>();
				Child(cave.m_goHoleBg, "rock", 0, 0).AddComponent<SpriteRenderer>();
				Plot(s, 50, "donghua1");
				GameObject fire = Hidden(Child(s, "guihuo", 0, 0));
				Child(fire, "T_guihuo", 0, 0).AddComponent<Animator>();
				Anim(fire.transform.GetChild(0).gameObject, ("T_guihuo", 1f), ("T_guihuo_out", 0.5f)).MapBool("Out", "T_guihuo_out");
				foreach (var (x, type) in new[] { (56f, TerrTriggerSprite.eTriggerType.E_NORMAL), (62f, TerrTriggerSprite.eTriggerType.E_STOP),
					(66f, TerrTriggerSprite.eTriggerType.E_RESTART), (72f, TerrTriggerSprite.eTriggerType.E_END) })
				{
					TerrTriggerSprite sprite = Block<TerrTriggerSprite>(s, T.E_TERR_TRIGGER_CAMERA_MOVE, x, x + 1, -2.5f, 7.5f);
					sprite.m_objEffect = fire;
					sprite.m_eType = type;
					sprite.m_v2GuideDst = new Vector2(75, 0);
					if (type == TerrTriggerSprite.eTriggerType.E_END) sprite.m_strTriAnimName = "plot_door_2";
				}
				Plot(s, 80, "plot_door_4");
				Animator stage = s.AddComponent<Animator>();
				stage.defaultState = "Idle";
				Anim(s, ("donghua1", 2f), ("donghua2", 2f), ("plot_door_2", 2f), ("plot_door_3", 2f), ("plot_door_4", 2f));
				break;
		}
	}

	// Stage 1, laid for GuideMgr's fixed points and its monsters: left along the ground, off its end onto a bounce pad that lifts the
	// hero to a ledge (top 1.9, low enough that the jump after the hint at guide_2 (-41.1) meets that guide again); right past a low wall
	// to a high wall, where the moved guide_2 (-34.9) frees him in a jump and a held second jump takes him up (top 8); down to the road
	// (top 5, guide_5 at 10.67), whose end (a wall at 11) waits for the moving platform; it carries him, held while the first pig (30)
	// charges, past 13.1 to 23.49; on along the road, under the second pig's ledge (let go at 41.9), onto a raft that carries him, held
	// while the first bird (95) comes, from 42.9 past 71.23; the jump from it lands on the far bank (top 6.5, above the raft's rider),
	// where a guide trigger (80) brings birds 4 and 5, and the exit is at 87; a death area lies under the far end. The camera's area
	// opens to the left at the start.
	static void Tutorial1(GameObject s)
	{
		Camera(s, -72, 94, 4);
		Block(s, T.E_TERR_GROUND, -62, 0, -3.5f, -2.5f);
		Pad(Block(s, T.E_TERR_ELASTIC, -66, -62.5f, -5, -4.5f, typeof(TerrElastic)), -64, 20, 450, true);
		Pad(Block(s, T.E_TERR_ELASTIC, -76, -60, 5.5f, 6, typeof(TerrElastic)), -68, 30, 30, false).m_bStopElastic = true;
		Block(s, T.E_TERR_GROUND, -78, -35.6f, 1.4f, 1.9f);
		Block(s, T.E_TERR_OBSTACKE_LR, -78.5f, -78, 1.9f, 5);
		Block(s, T.E_TERR_OBSTACKE_LR, -42.2f, -41.8f, 1.9f, 2.3f);
		Block(s, T.E_TERR_OBSTACKE_LR, -36, -35.6f, 1.9f, 7.9f);
		Block(s, T.E_TERR_GROUND, -35.6f, -20, 7.5f, 8);
		Block(s, T.E_TERR_GROUND, -20, 11, 4.5f, 5);
		Block(s, T.E_TERR_OBSTACKE_LR, 11, 11.3f, 5, 7);
		Mover(Block(s, T.E_TERR_MOVE, 10, 13, 4.5f, 5), 24, 4.75f, 2.5f);
		Block(s, T.E_TERR_GROUND, 24, 38, 4.5f, 5);
		Block(s, T.E_TERR_GROUND, 34, 38, 7.5f, 8);
		Ship(s, 38, 4.5f, 3);
		Block(s, T.E_TERR_GROUND, 72, 90, 6, 6.5f);
		Block(s, T.E_TERR_END, 87, 88, 7, 10);
		Block(s, T.E_TERR_TRAP_DIEDAREA, 70, 140, -12, -5);
		Box(Child(s, "guide_5", 80, 8), 1, 1).AddComponent<TerrTriggerGuide>();
		// The tutorial's monster_1..5 (monster ids 1..5); birds 4 and 5 come on at its BIRD4 step.
		foreach (var (type, id, x, y) in new[] { (typeof(PigController), 1, 30f, 5f), (typeof(PigController), 2, 36f, 8f), (typeof(BirdController), 3, 95f, 12f),
			(typeof(BirdController), 4, 84f, 10f), (typeof(BirdBombController), 5, 88f, 11f) })
			BattleMonsters.Placed(s, type, id, x, y).gameObject.SetActive(id < 4);
		s.transform.Find("guide_jump").localPosition = new Vector3(-42, 4, 0);
		s.transform.Find("guide_jump2").localPosition = new Vector3(-36, 9, 0);
	}

	// Stage 9, the climb: the same way up to a ledge (top 2.9); right along it to a low wall before guide_2 at -61.32, a ladder right
	// behind it up to a high ledge (top 8.5) where the moved guide_2 waits at -54.01; then down to the ground and on to the exit door.
	static void Tutorial9(GameObject s)
	{
		Camera(s, -96, 54, 12);
		Block(s, T.E_TERR_GROUND, -82, 0, -3.5f, -2.5f);
		Pad(Block(s, T.E_TERR_ELASTIC, -86, -82.5f, -5, -4.5f, typeof(TerrElastic)), -84, 20, 450, true);
		Pad(Block(s, T.E_TERR_ELASTIC, -98, -80, 5.5f, 6, typeof(TerrElastic)), -88, 30, 30, false).m_bStopElastic = true;
		Block(s, T.E_TERR_GROUND, -100, -62, 2.4f, 2.9f);
		Block(s, T.E_TERR_OBSTACKE_LR, -100.5f, -100, 2.9f, 5);
		Block(s, T.E_TERR_OBSTACKE_LR, -62.4f, -62, 2.9f, 3.3f);
		Block(s, T.E_TERR_STAIR, -62, -61, 2.9f, 8.5f);
		Block(s, T.E_TERR_GROUND, -61, -50, 8, 8.5f);
	}

	// A camera-area trigger around the birth point that opens the camera's range from xMin to xMax (y 2 to yMax).
	static void Camera(GameObject s, float xMin, float xMax, float yMax)
	{
		Block<TerrTriggerScene>(s, T.E_TERR_TRIGGER_CAMERA_MOVE, 1, 5, -2.5f, 1).m_rectCameraRange = Rect.MinMaxRect(xMin, 2, xMax, yMax);
	}

	// A trigger block from (x0, y0) to (x1, y1) in the stage's row terr/t_<type>_1, with its components.
	public static GameObject Block(GameObject s, T type, float x0, float x1, float y0, float y1, params Type[] comps)
	{
		Transform row = Row(s, type).transform;
		GameObject g = Box(new GameObject(row.childCount.ToString(), comps), x1 - x0, y1 - y0);
		g.transform.SetParent(row, false);
		g.transform.position = new Vector3((x0 + x1) / 2, (y0 + y1) / 2, 0);
		return g;
	}

	static C Block<C>(GameObject s, T type, float x0, float x1, float y0, float y1) where C : Component
	{
		return Block(s, type, x0, x1, y0, y1, typeof(C)).GetComponent<C>();
	}

	static GameObject Row(GameObject s, T type)
	{
		string name = "t_" + (int)type + "_1";
		Transform terr = s.transform.Find("terr") ?? Child(s, "terr", 0, 0).transform;
		return (terr.Find(name) ?? Child(terr.gameObject, name, 0, 0).transform).gameObject;
	}

	static GameObject Child(GameObject parent, string name, float x, float y)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	static GameObject Box(GameObject g, float w, float h) { return BattlePrefabs.Box(g, w, h); }

	// TerrMove on g: to (x, y) and back at speed.
	static void Mover(GameObject g, float x, float y, float speed)
	{
		TerrMove m = g.GetComponent<TerrMove>() ?? g.AddComponent<TerrMove>();
		m.m_fPosX = x;
		m.m_fPosY = y;
		m.m_fSpeed = speed;
	}

	// A ship (3 wide) from x with its bottom at y, sailing right at speed once ridden, and the off-screen markers it drives.
	static void Ship(GameObject s, float x, float y, float speed)
	{
		GameObject ship = Block(s, T.E_TERR_SHIP, x, x + 3, y, y + 0.5f, typeof(Rigidbody2D), typeof(TerrShip));
		ship.GetComponent<Rigidbody2D>().isKinematic = true;
		ship.GetComponent<TerrShip>().m_fSpeedX = speed;
		ShipTagMgr tags = Child(s, "ShipTag", 0, 0).AddComponent<ShipTagMgr>();
		tags.m_gameobjLeft = Child(tags.gameObject, "Left", 0, 0);
		tags.m_gameobjRight = Child(tags.gameObject, "Right", 0, 0);
	}

	static TerrElastic Pad(GameObject g, float x, float y, float force, bool forbit)
	{
		TerrElastic e = g.GetComponent<TerrElastic>();
		e.m_v2PosDst = new Vector2(x, y);
		e.m_fForce = force;
		e.m_bForbitOperate = forbit;
		Anim(Child(g, "pad", 0, 0), ("Jump", 0.5f));
		return e;
	}

	// A ram at x: the row holds its body "ram" (a solid box with the looping animator) and the trigger that hurts while it strikes.
	static void Ram(GameObject s, float x)
	{
		GameObject body = Child(Row(s, T.E_TERR_RAM), "ram", x + 1, -1.75f);
		BattlePrefabs.Box(body, 1, 1.5f, false);
		Anim(body, ("atk", 1f)).defaultState = "atk";
		Block(s, T.E_TERR_RAM, x, x + 2.5f, -2.5f, 0, typeof(TerrRam));
	}

	static void Plot(GameObject s, float x, string anim)
	{
		Block<TerrTriggerPlot>(s, T.E_TERR_TRIGGER_CAMERA_MOVE, x, x + 1, -2.5f, 7.5f).m_strAnimName = anim;
	}
}
