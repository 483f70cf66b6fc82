// Tests of the game's data files, read through the game's own loaders.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so the constructor runs before every one, and all
/// tests share the static singletons and PlayerPrefs it touches.
/// </summary>
public class DataTests
{
    public DataTests()
    {
        // The loaders read the real tables under the repository's Assets folder, and PlayerPrefs
        // read any saved file from a DataTests folder under the temp directory.
        Application.dataPath = Path.Combine(Game.RepoRoot(), "Assets");
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DataTests")).FullName;
        Application.platform = RuntimePlatform.Android;
        // Dispose sets the singleton's goal counts back to zero, as the last test checks, so kills
        // counted in one test don't carry into the next.
        StageCompleteDataMgr.GetInstance().Dispose();
    }

    static void SetLanguage(SystemLanguage lang, bool bEnKey)
    {
        Application.systemLanguage = lang;
        // Deleting the key when it isn't wanted keeps one left by an earlier case, in memory or in
        // the saved file, from carrying over.
        if (bEnKey) PlayerPrefs.SetInt(GlobalDefine.DATA_KEY_LAN_EN, 1);
        else PlayerPrefs.DeleteKey(GlobalDefine.DATA_KEY_LAN_EN);
        // LocalMgr keeps the language it first saw and has no reset of its own.
        typeof(LocalMgr).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// The three cases: a Chinese system gives Chinese text, an English system gives English, and
    /// the saved English key gives English even on a Chinese system.
    /// </summary>
    [Theory]
    [InlineData(SystemLanguage.ChineseSimplified, false, true)]
    [InlineData(SystemLanguage.English, false, false)]
    [InlineData(SystemLanguage.ChineseSimplified, true, false)]
    public void TablesFollowTheLanguage(SystemLanguage lang, bool bEnKey, bool bChinese)
    {
        SetLanguage(lang, bEnKey);
        Assert.Equal(bChinese ? "玉佩" : "Jade", new ItemDataMgr().GetItemData(10).name);
        Assert.Equal(bChinese ? "魂师" : "Soul Master", new MonsterDataMgr().GetMonsterData(41).strName);
        PlotTextMgr plot = new PlotTextMgr();
        Assert.Equal(bChinese ? "第一关" : "Stage 1", plot.GetText(1));
        // English rows keep full-width commas in the file; the reader turns them into ", ".
        Assert.Equal(!bChinese, plot.GetText(3).Contains(", "));
        // The reverse also holds: Chinese text keeps only full-width commas, and English text has
        // none of them left.
        Assert.DoesNotContain(bChinese ? "," : "，", plot.GetText(3));
    }

    [Fact]
    public void EveryLookedUpIdIsThere()
    {
        SetLanguage(SystemLanguage.English, false);
        for (int i = 1; i <= 70; i++) Assert.NotNull(SoundDataMgr.GetInstance().GetSoundData(i));
        MonsterDataMgr monsters = new MonsterDataMgr();
        ItemDataMgr items = new ItemDataMgr();
        PlotTextMgr plot = new PlotTextMgr();
        foreach (int id in new[] { 7, 14, 15, 41, 23, 40 }) Assert.NotNull(monsters.GetMonsterData(id));
        for (int s = 1; s <= GlobalDefine.N_STAGE_NUM; s++)
        {
            // Plot texts come four ids to a stage and the first three of each must exist: stage 2
            // checks ids 5, 6 and 7, leaving 8 unchecked.
            for (int i = 1; i <= 3; i++) Assert.NotNull(plot.GetText((s - 1) * 4 + i));
            ConfigDataMgr.GetInstance().ReadConfigsStage(s);
            // Every stage's config must give the same player state count, compared as the string
            // 5.
            Assert.Equal("5", ConfigDataMgr.GetInstance().GetConfigData(ConfigDataMgr.eConfigType.E_N_PLAYER_STATE_NUM));
            StageCompleteDataMgr.StageCompleteData goal = StageCompleteDataMgr.GetInstance().GetStageCompletInfo(s);
            string[] ids = goal.strIdArr.Split('|');
            // A goal names one to three ids split on '|', with one count per id: stage 4's goal,
            // as the last test uses it, lists monsters 4 and 2 with counts of 4 and 3.
            Assert.InRange(ids.Length, 1, 3);
            Assert.Equal(ids.Length, goal.strNumArr.Split('|').Length);
            // Goal type 3 must name items whose own type is 3, types 1 and 2 must name monsters,
            // and ids under any other goal type go unchecked.
            foreach (string id in ids)
                if (goal.nType == 3) Assert.Equal(3, items.GetItemData(int.Parse(id)).type);
                else if (goal.nType == 1 || goal.nType == 2) Assert.NotNull(monsters.GetMonsterData(int.Parse(id)));
            foreach (StageItemDataMgr.ItemPosInfo info in StageItemDataMgr.GetInstance().GetItemPosList(s))
                Assert.NotNull(items.GetItemData(info.itemId));
            foreach (string id in StageMonsterDataMgr.GetInstance().GetRefreshMonsterId(s).Split('|'))
            {
                MonsterDataMgr.MonsterData m = monsters.GetMonsterData(int.Parse(id));
                // Each monster a stage spawns needs two integers for its birth height range and
                // two numbers for its refresh time, and every item it drops must exist.
                Assert.Equal(2, Array.ConvertAll(m.strBirthRangeY.Split('|'), int.Parse).Length);
                Assert.Equal(2, Array.ConvertAll(m.strRefreshTime.Split('|'), float.Parse).Length);
                foreach (string drop in m.strDropItem.Split('|')) Assert.NotNull(items.GetItemData(int.Parse(drop)));
            }
        }
    }

    [Fact]
    public void BossGoalCountsOnlyItsBoss()
    {
        // Stage 5's goal is the boss, monster 7: a kill of 7 reported as a plain monster counts
        // nothing, a boss kill of another id such as 14 does not complete it, but one boss kill of
        // 7 does.
        PlayerDataMgr.GetInstance().CurStageId = 5;
        Vector3 v3 = Vector3.zero;
        Assert.False(StageCompleteDataMgr.GetInstance().checkComplete(StageCompleteDataMgr.eStageCompleteType.E_KILL_MONSTER, 7, v3));
        Assert.False(StageCompleteDataMgr.GetInstance().checkComplete(StageCompleteDataMgr.eStageCompleteType.E_KILL_BOSS, 14, v3));
        Assert.Equal(0, StageCompleteDataMgr.GetInstance().GetCompleteNum(StageCompleteDataMgr.eStageCompleteType.E_KILL_MONSTER, 7));
        Assert.True(StageCompleteDataMgr.GetInstance().checkComplete(StageCompleteDataMgr.eStageCompleteType.E_KILL_BOSS, 7, v3));
    }

    [Fact]
    public void KillGoalNeedsEveryListedAmount()
    {
        // checkComplete shows a floating count through the scene's TaskTipsMgr and Camera.main.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject tips = new GameObject("TaskTips");
        GameObject tip = new GameObject("Tip");
        tip.transform.SetParent(tips.transform);
        GameObject text = new GameObject("Text");
        text.transform.SetParent(tip.transform);
        text.AddComponent<Text>();
        tips.AddComponent<TaskTipsMgr>();

        // Stage 4 wants 4 of monster 4 and 3 of monster 2.
        PlayerDataMgr.GetInstance().CurStageId = 4;
        StageCompleteDataMgr mgr = StageCompleteDataMgr.GetInstance();
        Vector3 v3 = Vector3.zero;
        // Five kills of monster 2 go past its count of 3, yet the goal stays open while monster 4
        // has only three of its four.
        for (int i = 0; i < 5; i++) Assert.False(mgr.checkComplete(StageCompleteDataMgr.eStageCompleteType.E_KILL_MONSTER, 2, v3));
        for (int i = 0; i < 3; i++) Assert.False(mgr.checkComplete(StageCompleteDataMgr.eStageCompleteType.E_KILL_MONSTER, 4, v3));
        // Reports of id 4 under the other goal types leave its kill count at three.
        Assert.False(mgr.checkComplete(StageCompleteDataMgr.eStageCompleteType.E_COLLECT_PROP, 4, v3));
        Assert.False(mgr.checkComplete(StageCompleteDataMgr.eStageCompleteType.E_KILL_BOSS, 4, v3));
        Assert.Equal(3, mgr.GetCompleteNum(StageCompleteDataMgr.eStageCompleteType.E_KILL_MONSTER, 4));
        Assert.Equal(0, mgr.GetCompleteNum(StageCompleteDataMgr.eStageCompleteType.E_COLLECT_PROP, 4));
        Assert.True(mgr.checkComplete(StageCompleteDataMgr.eStageCompleteType.E_KILL_MONSTER, 4, v3));
        // Dispose clears the counts on the shared instance itself, the same call the constructor
        // makes before each test.
        mgr.Dispose();
        Assert.Equal(0, mgr.GetCompleteNum(StageCompleteDataMgr.eStageCompleteType.E_KILL_MONSTER, 4));
    }
}
