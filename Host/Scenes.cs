// The game's scenes in plainest form: only the objects, components and inspector values that the scripts look up; art is blank.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using galvaTra.Audio;

public static class Scenes
{
	public const string Splash = "Splash";

	public static void Register()
	{
		// Scenes get the indices 0 to 3, Splash first, and each is paired with the method that
		// builds its objects.
		Engine.RegisterScene(Splash, 0, BuildSplash);
		Engine.RegisterScene(GlobalDefine.LEVEL_MAIN, 1, BuildMain);
		Engine.RegisterScene(GlobalDefine.LEVEL_LOADING, 2, BuildLoading);
		Engine.RegisterScene(GlobalDefine.LEVEL_BATTLE, 3, BattleScene.Build);
		// Battle prefabs are registered together with the scenes, before any scene loads.
		BattlePrefabs.Register();
	}

	// A new object at PATH (names from a root; missing parents are made), with its components.
	public static GameObject Obj(string path, params Type[] comps)
	{
		// With no slash, cut is -1: the whole path becomes the name and the object stays a root.
		// For "Canvas/PanelNotice/Text_Down/Text", a missing Text_Down is created empty under
		// Canvas/PanelNotice by the recursive call, and Text is then placed under it.
		int cut = path.LastIndexOf('/');
		GameObject g = new GameObject(path.Substring(cut + 1), comps);
		if (cut >= 0)
		{
			string parentPath = path.Substring(0, cut);
			GameObject parent = Game.Find(parentPath) ?? Obj(parentPath);
			// Passing false keeps the child's own local values instead of preserving its world
			// position.
			g.transform.SetParent(parent.transform, false);
		}
		return g;
	}

	// A UI object at local position (x, y) with its size.
	public static GameObject Ui(string path, float x, float y, float w, float h, params Type[] comps)
	{
		GameObject g = Obj(path, comps);
		// Adds a RectTransform only if none of the requested components brought one.
		RectTransform rt = g.GetComponent<RectTransform>() ?? g.AddComponent<RectTransform>();
		// The position is local to the parent. Under a canvas, (0, 0) is the screen's centre.
		rt.localPosition = new Vector3(x, y, 0);
		rt.sizeDelta = new Vector2(w, h);
		return g;
	}

	public static Animator Anim(GameObject g, params (string name, float length)[] states)
	{
		// Reuses an animator that is already there. When no defaultState is set, the first state
		// added is the one the animator starts in.
		Animator a = g.GetComponent<Animator>() ?? g.AddComponent<Animator>();
		foreach (var s in states) a.AddState(s.name, s.length);
		return a;
	}

	// The game's internal classes are added by name and their inspector fields set, as Unity's serializer does.
	public static Component Add(GameObject g, string type)
	{
		// The name must be the full type name within the game's assembly. Passing true makes a
		// misspelled name throw instead of adding nothing.
		return g.AddComponent(typeof(GlobalDefine).Assembly.GetType(type, true));
	}

	public static void Set(object o, string field, object value)
	{
		// Finds only public fields. A missing or non-public field gives null here and then a
		// NullReferenceException, and the value must fit the field's type. For example, the loop
		// counter is boxed as an int for m_nStageId.
		o.GetType().GetField(field).SetValue(o, value);
	}

	public static GameObject Hidden(GameObject g)
	{
		// Returns its argument, so objects can be created, hidden and stored in one expression.
		g.SetActive(false);
		return g;
	}

	// A screen-space canvas: its centre is the screen's centre, one unit a pixel.
	public static GameObject Canvas(string name, int sortingOrder = 0)
	{
		// On a 1280 by 720 screen, the canvas sits at (640, 360) with the screen's size, so Hit's
		// screen-centre point falls at its local (0, 0).
		GameObject g = Ui(name, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height, typeof(Canvas));
		g.GetComponent<Canvas>().sortingOrder = sortingOrder;
		return g;
	}

	public static void Camera()
	{
		// The tag is what Camera.main looks for.
		Obj("Main Camera", typeof(Camera)).tag = "MainCamera";
	}

	// Scene 0: the studio splash, and the persistent managers that live on through every scene.
	public static void BuildSplash()
	{
		Camera();
		Canvas("Canvas");
		// Two 2-second states; splash is added first and so is the one that plays.
		Anim(Obj("Canvas/PanelNotice", typeof(PanelNotice)), ("splash", 2f), ("splash2", 2f));
		Hidden(Obj("Canvas/PanelNotice/Studio/Picture_IOS", typeof(Image)));
		Obj("Canvas/PanelNotice/Text_Down/Text", typeof(Text));

		// ChannelSdk finds ThirdPtfCallBack_Android through FindObjectOfType and sends login, init
		// and pay answers to it.
		Obj("ThirdPtfMgr", typeof(ThirdPtfMgr), typeof(ThirdPtfCallBack_Android));
		// SysSerSdk sends its start-record result to SysSerMgr.Instance.
		Obj("SysSerMgr", typeof(SysSerMgr));
		Obj("AudioController", typeof(AudioController));
		foreach (string s in new[] { "Bg", "Ambient", "Move" }) Obj("AudioController/" + s, typeof(AudioSource)).GetComponent<AudioSource>().loop = true;
		// Four separate AudioSources on the one Effect object.
		Obj("AudioController/Effect", typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));

		// The loading overlay draws above every scene.
		PanelLoading loading = Canvas("PanelLoading", 10).AddComponent<PanelLoading>();
		Anim(loading.gameObject, ("ShowLoading", 1f), ("HideLoading", 1f), ("ShowEn", 2f));
		// A full-screen button whose clicks go to loading.OnClick.
		GameObject child = Ui("PanelLoading/child", 0, 0, Screen.width, Screen.height, typeof(Image), typeof(Button));
		child.GetComponent<Button>().onClick.AddListener(loading.OnClick);
		Hidden(Obj("PanelLoading/child/Text_Wait", typeof(Text)));
		loading.m_textStage = Ui("PanelLoading/child/Text_Stage", 0, 200, 600, 100, typeof(TypewriterEffect)).GetComponent<TypewriterEffect>();
		loading.m_textTitle = Ui("PanelLoading/child/Text_Title", 0, 100, 1124, 100, typeof(TypewriterEffect)).GetComponent<TypewriterEffect>();
		loading.m_textDes = Ui("PanelLoading/child/Text_Des", 0, -100, 1124, 409, typeof(TypewriterEffect)).GetComponent<TypewriterEffect>();
		Hidden(Obj("PanelLoading/child/4/DJ_z", typeof(Image)));
		Hidden(Obj("PanelLoading/child/4/DJ_y", typeof(Image)));
		// The whole overlay starts hidden, and is hidden only after all its children have been
		// made under it.
		Hidden(child);
	}

	// The main menu: the title and the stage picker (three recycled tiles, the stage state row, left/right/start).
	public static void BuildMain()
	{
		Canvas("Canvas");
		// The panel's AudioSource is disabled below; it is passed on to the slider as m_asBg.
		GameObject main = Obj("Canvas/PanelMain", typeof(AudioSource), typeof(PanelMain));
		Anim(main, ("Main", 1.5f));
		main.GetComponent<AudioSource>().enabled = false;
		Obj("Canvas/PanelMain/Bg/Title/Text", typeof(Text));
		Hidden(Obj("Canvas/PanelMain/Bg/Title/TextA", typeof(Text)));

		GameObject stage = Ui("Canvas/PanelMain/Stage", 0, 0, Screen.width, Screen.height, typeof(ScrollRect), typeof(EventTrigger), typeof(SliderControl));
		GameObject bar = Ui("Canvas/PanelMain/ScrollBar", 0, -350, Screen.width, 20, typeof(Scrollbar));
		// With the pivot at the left-middle, tile i is placed at x = width × (i − 0.5) in the
		// grid's space. On a 1280-wide screen that gives 640, 1920 and 3200, each tile one screen
		// wide.
		RectTransform grid = Ui("Canvas/PanelMain/Stage/Grid", -Screen.width / 2f, 0, Screen.width, Screen.height).GetComponent<RectTransform>();
		grid.pivot = new Vector2(0, 0.5f);
		for (int i = 1; i <= 3; i++)
		{
			string tile = "Canvas/PanelMain/Stage/Grid/Item" + i;
			GameObject t = Ui(tile, Screen.width * (i - 0.5f), 0, Screen.width, Screen.height, typeof(Image), typeof(Button));
			Ui(tile + "/Cover", 0, 0, Screen.width, Screen.height, typeof(RawImage));
			// Both language grids are built. Grid_En and Img_En then start hidden.
			foreach (string g in new[] { "Grid", "Grid_En" })
			{
				Obj(tile + "/" + g + "/0", typeof(Image));
				Obj(tile + "/" + g + "/1/Image", typeof(Image));
				Obj(tile + "/" + g + "/2/Image", typeof(Image));
				Obj(tile + "/" + g + "/3", typeof(Image));
			}
			Hidden(Game.Find(tile + "/Grid_En"));
			Hidden(Obj(tile + "/Img_En", typeof(Image)));
			t.AddComponent<SetImageStageLan>().m_objGrid = Game.Find(tile + "/Grid");
			// Tiles carry stage ids 1, 2 and 3.
			Set(Add(t, "DynamicScrollItemStage"), "m_nStageId", i);
			// Stage 1 until the picker selects one (it selects none while only stage 1 is open).
			Set(Add(t, "selneRo.Script.Battle.Effect.StageItemEffect"), "m_nCurStageId", 1);
		}

		SliderControl slider = stage.GetComponent<SliderControl>();
		ScrollRect sr = stage.GetComponent<ScrollRect>();
		sr.content = grid;
		sr.horizontalScrollbar = bar.GetComponent<Scrollbar>();
		// The ScrollRect is switched off; its content and scrollbar are still handed to the slider
		// below.
		sr.enabled = false;
		slider.m_ScrollRect = sr;
		slider.m_Scrollbar = bar.GetComponent<Scrollbar>();
		slider.m_asBg = main.GetComponent<AudioSource>();
		slider.m_v2ItemSize = new Vector2(Screen.width, Screen.height);
		EventTrigger trigger = stage.GetComponent<EventTrigger>();
		// Pointer down and up on the stage reach the slider through the EventTrigger rather than
		// through handler interfaces.
		On(trigger, EventTriggerType.PointerDown, slider.OnPointerDown);
		On(trigger, EventTriggerType.PointerUp, slider.OnPointerUp);
		// BtnLeft is wired only by its listener, while BtnRight and BtnStart are also stored on
		// the slider.
		Ui("Canvas/PanelMain/BtnLeft", -560, 0, 120, 120, typeof(Button)).GetComponent<Button>().onClick.AddListener(slider.OnClickLeft);
		slider.m_BtnRight = Ui("Canvas/PanelMain/BtnRight", 560, 0, 120, 120, typeof(Button));
		slider.m_BtnRight.GetComponent<Button>().onClick.AddListener(slider.OnClickRight);
		slider.m_BtnStart = Ui("Canvas/PanelMain/BtnStart", 0, -280, 240, 100, typeof(Button));
		slider.m_BtnStart.GetComponent<Button>().onClick.AddListener(slider.OnClickStart);
		Anim(slider.m_BtnStart, ("BtnStart_01", 1f), ("BtnStart_01_Back", 1.3f));

		Obj("Canvas/PanelMain/StageState", typeof(StageStateItemGroup));
		// One row for each stage, each with pass, lock and selected markers, all hidden at first.
		for (int i = 1; i <= GlobalDefine.N_STAGE_NUM; i++)
			foreach (string s in new[] { "S_Pass", "S_Lock", "S_Sel" })
				Hidden(Obj("Canvas/PanelMain/StageState/" + i + "/" + s, typeof(Image)));

		PanelMain panel = main.GetComponent<PanelMain>();
		panel.m_sr = sr;
		// The stage and scrollbar start hidden, and the panel keeps references to them.
		panel.m_objStage = Hidden(stage);
		panel.m_objScrollBar = Hidden(bar);
	}

	static void On(EventTrigger trigger, EventTriggerType type, Action call)
	{
		// Wraps a parameterless action, so the event data is thrown away.
		EventTrigger.Entry e = new EventTrigger.Entry { eventID = type };
		e.callback.AddListener(_ => call());
		trigger.triggers.Add(e);
	}

	// Between menu and battle: PanelLoading (persistent) does the work.
	public static void BuildLoading()
	{
	}
}
