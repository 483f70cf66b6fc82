// What the tests that drive the host share: a fresh save folder, the game, typed commands and frames until a condition.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

public abstract class GameTest : IDisposable
{
	protected readonly string m_save = Path.Combine(Path.GetTempPath(), "GameTest-" + Guid.NewGuid());
	protected Game m_game;

	public void Dispose()
	{
		ChannelSdk.Pays = false;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		EasyJoystick.Hold(Vector2.zero);
		Engine.Log = Console.WriteLine;
		if (m_game != null) m_game.Dispose();
		if (Directory.Exists(m_save)) Directory.Delete(m_save, true);
	}

	protected static PlayerController Hero { get { return PlayerDataMgr.GetInstance().m_ObjPlayer.GetComponent<PlayerController>(); } }
	protected static Vector3 Pos { get { return Hero.transform.position; } }

	// A fresh run without the host: the engine and the game's singletons and static events empty, the data files, this test's
	// save folder, Chinese, and where the log goes.
	protected void Fresh(Action<string> log)
	{
		Engine.Reset();
		Game.ResetStatics();
		Application.dataPath = Path.Combine(Game.RepoRoot(), "Assets");
		Application.persistentDataPath = m_save;
		Application.systemLanguage = SystemLanguage.ChineseSimplified;
		Engine.Log = log;
	}

	// A save as a former run leaves it: stages up to `unlocked` open, `last` the last played, and other keys set.
	protected void Saved(int unlocked, int last, params (string key, int value)[] keys)
	{
		Engine.Reset();
		Application.persistentDataPath = m_save;
		PlayerPrefs.SetInt(GlobalDefine.MAX_UNLOCKLEVEL, unlocked);
		PlayerPrefs.SetInt(GlobalDefine.LAST_LEVEL, last);
		foreach (var k in keys) PlayerPrefs.SetInt(k.key, k.value);
		PlayerPrefs.Save();
	}

	// From that save: the game started, and the last stage picked in Main and loaded; returns what that printed.
	protected string Load(string lang = "zh")
	{
		m_game = Game.Start(lang, m_save);
		return Run("wait 8", "click Canvas/PanelMain/BtnStart", "wait 10");
	}

	// Runs typed commands; returns what they printed.
	protected string Run(params string[] commands) { return string.Concat(commands.Select(c => m_game.Run(c))); }

	// HttpMgr posts from a thread: waits until the data server has n posts; returns the nth.
	protected static string Posted(DataServer server, int n)
	{
		for (int i = 0; i < 500 && server.Posts.Count < n; i++) Thread.Sleep(10);
		lock (server.Posts) return server.Posts.Count < n ? null : server.Posts[n - 1];
	}

	// Raises one of the hero's static events, as PlayerController does.
	protected static void Raise(string handler, params object[] args)
	{
		((Delegate)typeof(PlayerController).GetField(handler, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).DynamicInvoke(args);
	}

	// Runs frames until the condition holds, for at most that many seconds.
	protected bool Until(Func<bool> done, float seconds)
	{
		for (int i = 0; i < seconds * 30 && !done(); i++) m_game.Frames(1);
		return done();
	}
}
