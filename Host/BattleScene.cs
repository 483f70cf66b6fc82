// The Battle_new scene: BattleManager with every object its fields name, wired as the inspector would; the birth point; the battle UI; the main camera.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Scenes;

public static class BattleScene
{
	// Roots wake and start in the order they are made: BattleManager first (its Start loads the stage config),
	// the camera last (CameraController.Start reads it).
	public static void Build()
	{
		// Obj takes slash-separated paths, and later paths such as "BirthPoint/SkillRange" hang
		// children under the roots made here.
		BattleManager bm = Obj("BattleManager", typeof(BattleManager)).GetComponent<BattleManager>();
		// The birth point object also holds MonsterGenMgr, whose m_GameObjBirthPoint points back
		// to that same object; the component starts disabled, so Unity calls neither its Start nor
		// its Update until something enables it.
		GameObject birth = bm.m_ObjBirthPoint = Obj("BirthPoint", typeof(MonsterGenMgr));
		MonsterGenMgr gen = birth.GetComponent<MonsterGenMgr>();
		gen.m_GameObjBirthPoint = birth;
		gen.enabled = false;
		// Box defaults to a trigger, so SkillRange is a 24 by 14 trigger area under the birth
		// point.
		Hidden(BattlePrefabs.Box(Obj("BirthPoint/SkillRange"), 24, 14));
		bm.m_ObjJoystick = Obj("Joystick", typeof(EasyJoystick));
		bm.m_ObjEasyTouch = Obj("EasyTouch", typeof(EasyTouch));
		Obj("EventSystem", typeof(EventSystem));

		// The full-screen panels are sized from the screen size read once here; a later resolution
		// change does not resize them.
		int w = Screen.width, h = Screen.height;
		Canvas("Canvas");
		bm.m_objRender = Ui("Canvas/Render", 0, 0, w, h, typeof(Image));
		bm.m_PanelGuide = Ui("Canvas/PanelGuide", 0, 0, w, h);
		bm.m_textGuideDialog = Obj("Canvas/PanelGuide/Text", typeof(Text)).GetComponent<Text>();
		bm.m_ObjTipsPanel = Ui("Canvas/PanelTips", 0, 0, w, h);
		bm.m_BtnJump = Ui("Canvas/BtnJump", 560, -270, 160, 160, typeof(Image));
		bm.m_BtnSkill = Hidden(Ui("Canvas/BtnSkill", 380, -270, 140, 140, typeof(Image)));
		foreach (string t in new[] { "0", "2", "4", "5", "6", "8", "9" }) Hidden(Obj("Canvas/BtnSkill/" + t, typeof(Image)));

		// The top bar: a strip that shows it, then pause, task, store and sound.
		bm.m_BtnShowPause = Hidden(Button("Canvas/BtnShowPause", 0, 340, 600, 70, bm.OnClickShowPause));
		bm.m_PanelTop = Hidden(Ui("Canvas/PanelTop", 0, 320, w, 110, typeof(PanelTop)));
		// Record is made as the parent of "Image (3)" and reached through transform.parent; it
		// receives the animator with a 1 second "Record" state.
		Anim(Obj("Canvas/PanelTop/Record/Image (3)").transform.parent.gameObject, ("Record", 1f));
		Ui("Canvas/PanelTop/Btn_Record", -200, 0, 100, 100, typeof(Image));
		Button("Canvas/PanelTop/BtnPause", -560, 0, 100, 100, bm.OnClickPause);
		Button("Canvas/PanelTop/BtnTask", -440, 0, 100, 100, bm.OnClickTask);
		Button("Canvas/PanelTop/BtnStore", -320, 0, 100, 100, bm.OnClickStore);
		// The open and close sound buttons share the spot (560, 0) and only the close one is made
		// hidden; the open button calls OnClickAudioClose and the close button calls
		// OnClickAudioOpen.
		bm.m_BtnSoundOpen = Button("Canvas/PanelTop/BtnSoundOpen", 560, 0, 100, 100, bm.OnClickAudioClose);
		bm.m_BtnSoundClose = Hidden(Button("Canvas/PanelTop/BtnSoundClose", 560, 0, 100, 100, bm.OnClickAudioOpen));

		bm.m_PanelWarn = Ui("Canvas/PanelWarn", 0, 0, w, h);
		Hidden(Ui("Canvas/PanelWarn/Warn", 0, 0, 80, 80, typeof(Image)));

		bm.m_PanelPause = Hidden(Ui("Canvas/PanelPause", 0, 0, w, h, typeof(Image)));
		string[] btns = { "Back", "Home", "Show", "Leaderboards", "Achievements" };
		// The pause buttons stack downward 80 apart, from y 160 for Back to y -160 for
		// Achievements, and no listener is bound to them here.
		for (int i = 0; i < btns.Length; i++) Ui("Canvas/PanelPause/Btn/Btn_" + btns[i], 0, 160 - 80 * i, 300, 70, typeof(Image));
		Ui("Canvas/PanelPause/PanelPos", 0, 0, w, h);
		StageTitle("Canvas/PanelPause/Stage_Title");

		// The task panel must be active at load: PanelTask.Start hides it. Its close button covers the screen.
		bm.m_PanelTaskTips = Anim(Ui("Canvas/PanelTask", 0, 0, w, h), ("ShowTask", 0.5f), ("HideTask", 0.5f), ("TaskComplete", 2f)).gameObject;
		Ui("Canvas/PanelTask/Btn", 0, 0, w, h, typeof(Image));
		Ui("Canvas/PanelTask/Btn_Return", -200, -300, 200, 80, typeof(Image));
		Ui("Canvas/PanelTask/Btn_Share", 200, -300, 200, 80, typeof(Image));
		// Task slot n gets n tip rows, each with Tip, Name and Num texts, so Task3 holds three
		// rows and all three slots together hold 18 Text objects.
		for (int n = 1; n <= 3; n++)
		{
			Hidden(Obj("Canvas/PanelTask/Bg/Task" + n));
			for (int i = 1; i <= n; i++)
				foreach (string c in new[] { "Tip", "Name", "Num" }) Obj("Canvas/PanelTask/Bg/Task" + n + "/Tips" + i + "/" + c, typeof(Text));
		}

		// The revive panel: pay a coin, watch an ad, or go home (its buttons are bound in code).
		GameObject reborn = bm.m_BtnReborn = Anim(Obj("Canvas/BtnReborn", typeof(PanelReborn)), ("BtnFuhuo_01", 1f)).gameObject;
		Anim(Obj("Canvas/BtnReborn/Btn_Ads"), ("CostGold", 1f));
		Ui("Canvas/BtnReborn/Btn_Ads/Button", 0, -50, 300, 100, typeof(Image), typeof(Button));
		Digits("Canvas/BtnReborn/Btn_Ads/Button/num", 3);
		foreach (string c in new[] { "max", "Img_Free", "Img_Free_En" }) Hidden(Obj("Canvas/BtnReborn/Btn_Ads/Button/" + c, typeof(Image)));
		Obj("Canvas/BtnReborn/Title/Text/Img", typeof(Image));
		Ui("Canvas/BtnReborn/Btn_Ads2/Button", 0, -170, 300, 100, typeof(Image), typeof(Button));
		Hidden(Game.Find("Canvas/BtnReborn/Btn_Ads2"));
		Ui("Canvas/BtnReborn/Btn_Home/Button", 0, -290, 300, 100, typeof(Image), typeof(Button));
		Hidden(reborn);

		// The shop component is kept in a local so the item listeners and the return button bind
		// to it.
		PanelShop shop = (bm.m_PanelShop = Obj("Canvas/PanelShop", typeof(PanelShop))).GetComponent<PanelShop>();
		Digits("Canvas/PanelShop/Owner/num", 3);
		Hidden(Obj("Canvas/PanelShop/Owner/max", typeof(Image)));
		for (int i = 1; i <= 4; i++)
		{
			Obj("Canvas/PanelShop/goods/item" + i + "/name", typeof(Image));
			Obj("Canvas/PanelShop/goods/item" + i + "/price", typeof(Text));
			// With a null call, Button adds no listener; the next line binds one that captures
			// buy, a fresh variable on each pass, so each item hands its own button to
			// OnClickGoods. The x positions run -150, 150, 450 and 750.
			GameObject buy = Button("Canvas/PanelShop/goods/item" + i + "/Button", -450 + 300 * i, 0, 200, 200, null);
			buy.GetComponent<Button>().onClick.AddListener(() => shop.OnClickGoods(buy));
		}
		Button("Canvas/PanelShop/Btn_Return", 560, 300, 100, 100, shop.OnClickReturn);
		Hidden(bm.m_PanelShop);

		bm.m_PanelWarnTips = Obj("Canvas/PanelWarnTips", typeof(PanelWarnTips), typeof(Animator));
		GameObject tipsRoot = Hidden(Obj("Canvas/PanelWarnTips/root/Image", typeof(Image)).transform.parent.gameObject);
		bm.m_PanelWarnTips.GetComponent<Animator>().AddState("ShowTips", 2f, false, tipsRoot);
		Obj("Canvas/PanelHp", typeof(PanelHp));
		Slider hp = Obj("Canvas/PanelHp/Slider", typeof(Slider)).GetComponent<Slider>();
		foreach (string c in new[] { "Background", "FillArea/Fill_Bg", "FillArea/Fill" }) Obj("Canvas/PanelHp/Slider/" + c, typeof(Image));
		// Image requires a RectTransform, so Fill has one, and the slider then sizes that image by
		// its value.
		hp.fillRect = Game.Find("Canvas/PanelHp/Slider/FillArea/Fill").transform as RectTransform;
		Obj("Canvas/TaskTipsMgr", typeof(TaskTipsMgr));
		Hidden(Anim(Obj("Canvas/TaskTipsMgr/Tips/Text", typeof(Text)).transform.parent.gameObject, ("Tips", 1f)).gameObject);

		// The tag lets Camera.main find this camera, and z -10 puts it in front of objects at z 0.
		// ScreenOverlay and MotionBlur are added but disabled, so they stay off until code enables
		// them.
		GameObject cam = Obj("Main Camera", typeof(Camera), typeof(CameraController), typeof(ScreenOverlay), typeof(MotionBlur));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		Camera camera = cam.GetComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = GlobalDefine.F_CAMERA_ORTSIZE;
		cam.GetComponent<ScreenOverlay>().enabled = false;
		cam.GetComponent<MotionBlur>().enabled = false;
	}

	/// <summary>
	/// Adds an Image and a Button; a null call leaves onClick empty for the caller to bind.
	/// </summary>
	static GameObject Button(string path, float x, float y, float w, float h, UnityAction call)
	{
		GameObject g = Ui(path, x, y, w, h, typeof(Image), typeof(Button));
		if (call != null) g.GetComponent<Button>().onClick.AddListener(call);
		return g;
	}

	// Digit images "1".."n" (units, tens, hundreds).
	static void Digits(string path, int n)
	{
		// For n 3 this makes path/1, path/2 and path/3.
		for (int i = 1; i <= n; i++) Obj(path + "/" + i, typeof(Image));
	}

	// A stage-number title: Grid and Grid_En, each with four slots (1 and 2 hold an image), and Img_En.
	static void StageTitle(string path)
	{
		// m_objGrid gets the Grid layout, while Grid_En and Img_En are built the same way but made
		// hidden. The "1/Image" and "2/Image" slots create plain objects 1 and 2 as parents of
		// those images.
		SetImageStageLan title = Obj(path, typeof(SetImageStageLan)).GetComponent<SetImageStageLan>();
		foreach (string g in new[] { "Grid", "Grid_En" })
			foreach (string c in new[] { "0", "1/Image", "2/Image", "3" }) Obj(path + "/" + g + "/" + c, typeof(Image));
		Hidden(Game.Find(path + "/Grid_En"));
		Hidden(Obj(path + "/Img_En", typeof(Image)));
		title.m_objGrid = Game.Find(path + "/Grid");
	}
}
