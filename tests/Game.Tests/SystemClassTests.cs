/*
 * Tests the game's system classes: skill lookup by name and id, deferred scene switching,
 * preloading of a menu that has no prefab, and the music volume. Each test starts from
 * `Play.Fresh`, and most of them end by requiring `Engine.Errors` to be empty. `SceneStartProbe`
 * and `Switcher` are components whose results the scene test reads after each frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Notes, at its Start, whether the scene's root menu is already in.</summary>
public class SceneStartProbe : MonoBehaviour
{
    /// <summary>
    /// This flag is static, so it outlives any one probe; the scene test clears it before the frame
    /// that switches scenes.
    /// </summary>
    public static bool MenuInAtStart;
    private void Start() { MenuInAtStart = GUIManager.GetMenu<GARRILIX_Menu>("Menu_Second") != null; }
}

/// <summary>The rules the game's system classes carry: skill lookup, scene switching.</summary>
public class SystemClassTests
{
    /// <summary>Switches scene from its Update, then checks that the old scene still stands in that frame.</summary>
    private class Switcher : MonoBehaviour
    {
        public readonly List<string> Got = new List<string>();
        private void Update()
        {
            // This guard makes the switch run only once: after the first Update, `Got` holds four
            // entries and later frames return early.
            if (Got.Count > 0) return;
            SceneManager.LoadScene("Second");
            // These entries are read just after `LoadScene`. The test expects "Second", "First",
            // "board", "menu": the load name changes at once, but the loaded level, the board and
            // the menu of the old scene stay for the rest of the frame.
            Got.Add(SceneManager.GetLoadSceneName());
            Got.Add(Application.loadedLevelName);
            Got.Add(GameObject.Find("FirstBoard") != null ? "board" : "no board");
            Got.Add(GUIManager.GetMenu<GARRILIX_Menu>("Menu_First").IsBoot() ? "menu" : "no menu");
        }
    }

    [Fact]
    public void SkillsAreFoundByNameAndByIdInThePlayersOrder()
    {
        Play.Fresh();
        UnityEngine.Object.Instantiate(Resources.Load("Systems/Skills", typeof(Transform)));
        Player player = new GameObject("Player").AddComponent<Player>();
        // Skill id i gets level 10 + i here, which the loop checks through the skill's name.
        player.mSkillLv = new[] { 10, 11, 12, 13, 14, 15 };
        for (int id = 0; id < Player.USER_SKILL_COUNT; id++)
        {
            string name = Skills.GetPlayerSkillNameBySkillID(id);
            Assert.Equal(id, Skills.GetPlayerSkillIDBySkillName(name));
            Assert.Equal(10 + id, player.GetSkillLvBySkillName(name));
            Assert.Equal(Player.USER_SKILL_LVMAX, Skills.GetSkill(name).GetSkillLvMax());
        }
        // The id one past the last player skill has no name.
        Assert.Null(Skills.GetPlayerSkillNameBySkillID(Player.USER_SKILL_COUNT));
        Assert.Equal(-1, Skills.GetPlayerSkillIDBySkillName("Heal"));

        // The array's order is the enemy skill id order, so index i must map to id i.
        string[] enemy = { "Enemy_Counter", "Enemy_PanelChange", "Enemy_PanelDisable", "Enemy_PanelLock", "Enemy_PanelPetrify", "Enemy_PowerUp", "Enemy_TimeBomb" };
        for (int id = 0; id < enemy.Length; id++)
        {
            Assert.Equal(id, Skills.GetEnemySkillIDBySkillName(enemy[id]));
            Assert.NotNull(Skills.GetSkillEffect(enemy[id], 1));
        }

        Assert.Equal(22, Skills.GetSkillEffect("Disablement", 2).CostSp);
        // Skill levels start at 1, so level 0 and a level past the maximum both give null.
        Assert.Null(Skills.GetSkillEffect("Attack", 0));
        Assert.Null(Skills.GetSkillEffect("Attack", Player.USER_SKILL_LVMAX + 1));
        Assert.Null(Skills.GetSkillEffect("Heal", 1));
        Assert.Null(Skills.GetSkill("Heal"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SceneSwitchesAtTheEndOfTheFrameAndBootsItsRootMenuBeforeItsObjectsStart()
    {
        Play.Fresh(Path.Combine("tests", "Game.Tests", "Data"));
        Engine.LoadScene("First");
        Assert.Equal("First", SceneManager.GetLoadSceneName());
        Switcher switcher = GameObject.Find("FirstBoard").AddComponent<Switcher>();
        SceneStartProbe.MenuInAtStart = false;
        // In this frame, the Switcher's Update asks for "Second", and the switch takes place when
        // the frame ends.
        Engine.Frame();

        Assert.Equal(new[] { "Second", "First", "board", "menu" }, switcher.Got);
        Assert.Equal("Second", Application.loadedLevelName);
        Assert.Null(GameObject.Find("FirstBoard"));
        Assert.NotNull(GameObject.Find("SecondBoard"));
        Assert.Null(GUIManager.GetMenu<GARRILIX_Menu>("Menu_First"));
        Assert.True(GUIManager.GetMenu<GARRILIX_Menu>("Menu_Second").IsBoot());
        // The frame after the switch lets the new scene's objects run Start, and the probe must
        // already see Menu_Second there.
        Engine.Frame();
        Assert.True(SceneStartProbe.MenuInAtStart);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AMenuWithoutAPrefabStaysMissingWhenPreloadedAgain()
    {
        Play.Fresh(Path.Combine("tests", "Game.Tests", "Data"));
        Engine.LoadScene("First");
        Assert.Null(GUIManager.PreLoadMenu<GARRILIX_Menu>("Menu_Missing"));
        // Preloading the same missing menu a second time must also return null.
        Assert.Null(GUIManager.PreLoadMenu<GARRILIX_Menu>("Menu_Missing"));
        Assert.False(GUIManager.BootMenu(null, "Menu_Missing"));
    }

    [Fact]
    public void TheMusicVolumeSetBeforeAnyTrackIsLeftAlone()
    {
        Play.Fresh();
        UnityEngine.Object.Instantiate(Resources.Load("Systems/BGM", typeof(Transform)));
        Engine.Frame();
        BGM.SetVolumeBGM(0.2f);
        BGM.PlayBGM("Puzzle");
        // This volume is set after the track has started, and the playing source must end up with
        // 0.5, not the earlier 0.2.
        BGM.SetVolumeBGM(0.5f);
        AudioSource music = BGM.sCurrentBGMClip.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal(0.5f, music.volume);
    }
}
