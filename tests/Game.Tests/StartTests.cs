/*
 * Boots the game through Session on a temporary prefs file and drives the start with scripted
 * commands such as wait, frames, touch, release and tap. The tests check the scene requested,
 * which menus are booted and the labels shown. The first scene shows the image prologue and then
 * the title. From the title, Start loads Main, and the Facebook path needs a registered user code
 * and a GameServer. Dispose clears Engine.Settings and deletes the prefs file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start, as the host runs it: the first scene, the systems, the prologues and the title.</summary>
public class StartTests : IDisposable
{
    private readonly string mPrefs = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N") + ".prefs");

    public void Dispose()
    {
        Engine.Settings.Clear();
        File.Delete(mPrefs);
    }

    /// <summary>
    /// A menu that GUIManager cannot find counts as not booted rather than as an error.
    /// </summary>
    private static bool Booted(string menu)
    {
        GARRILIX_Menu m = GUIManager.GetMenu<GARRILIX_Menu>(menu);
        return m != null && m.IsBoot();
    }

    [Fact]
    public void BootWakesEverySystemAndLoadsTheSave()
    {
        // Each new Session starts the game on the prefs file; the second one here reloads what was
        // saved in between.
        new Session(mPrefs);
        Engine.Frame();
        Assert.Empty(Engine.Errors);
        // A fresh save has level 1, no money and the tutorial unfinished, and the first frame
        // already requests Title with the image prologue booted.
        Assert.Equal(1, Player.GetInstance().mLv);
        Assert.Equal(0, Player.GetInstance().GetMoney());
        Assert.False(SaveLoadManager.IsTutorialFinish);
        Assert.NotNull(CommunicationManager.GetInstance());
        Assert.Equal("Title", SceneManager.GetLoadSceneName());
        Assert.True(Booted("Menu_PrologueImage"));

        // Money, level and the tutorial flag written through PlayerPrefs and saved are read back
        // by the next Session.
        PlayerPrefs.SetInt("Money", 1234);
        PlayerPrefs.SetInt("Level", 3);
        PlayerPrefs.SetInt("IsTutorialFinish", 1);
        PlayerPrefs.Save();
        new Session(mPrefs);
        Engine.Frame();
        Assert.Equal(1234, Player.GetInstance().GetMoney());
        Assert.Equal(3, Player.GetInstance().mLv);
        Assert.True(SaveLoadManager.IsTutorialFinish);
    }

    [Fact]
    public void ImagePrologueEndsInTheTitle()
    {
        Session s = new Session(mPrefs);
        // The image prologue hands over to the title after more than ten and at most fourteen
        // seconds.
        s.Run("wait 10");
        Assert.False(Booted("Menu_Title"));
        s.Run("wait 4");
        Assert.True(Booted("Menu_Title"));
        Assert.False(Booted("Menu_PrologueImage"));
        Assert.Contains("Label: Tap to start", Session.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TextPrologueTurnsItsPagesThenShowsTheTitle()
    {
        Session s = new Session(mPrefs);
        // The text prologue is booted directly, since the first scene shows the image one.
        GUIManager.BootMenu(null, "Menu_Prologue");
        s.Run("wait 2");
        Assert.Contains("PrologueText: " + GameStrings.GetString("PrologueText_01"), Session.Show());
        // A touch and release turns to the next page.
        s.Run("touch 240 400");
        s.Run("release");
        s.Run("wait 2");
        Assert.Contains("PrologueText: " + GameStrings.GetString("PrologueText_02"), Session.Show());
        // A null answer means the tap was taken; Skip brings up the title within ten frames.
        Assert.Null(s.Run("tap Skip"));
        s.Run("frames 10");
        Assert.True(Booted("Menu_Title"));
        Assert.False(Booted("Menu_Prologue"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TitleTapAsksForTheCity()
    {
        Session s = new Session(mPrefs);
        s.Run("wait 14");
        // With no user code in the prefs, tapping Facebook gives a non-null answer, yet Start
        // still loads Main.
        Assert.NotNull(s.Run("tap Facebook"));
        s.Run("frames 20");
        Assert.Null(s.Run("tap Start"));
        Assert.Equal("Main", SceneManager.GetLoadSceneName());
        Assert.False(Booted("Menu_Title"));
    }

    [Fact]
    public void TitleTakesPressesAgainAfterTheFacebookLinkIsDeclined()
    {
        // The prefs are JSON; holding a user code lets the Facebook tap through, and declining
        // must leave Start usable.
        File.WriteAllText(mPrefs, "{\"Communication_UserCode\":\"U1\"}");
        Session s = new Session(mPrefs);
        s.Run("wait 15");
        Assert.Null(s.Run("tap Facebook"));
        s.Run("frames 10");
        Assert.Null(s.Run("tap No"));
        s.Run("frames 10");
        Assert.Null(s.Run("tap Start"));
        Assert.Equal("Main", SceneManager.GetLoadSceneName());
    }

    /// <summary>Registers this save with the server, then restarts at the title and answers Yes to the Facebook link.</summary>
    private void LinkFacebook(GameServer server, Dictionary<string, string> settings)
    {
        // The first session registers "Mayor" directly and gives the answer three frames.
        Session s = new Session(mPrefs);
        CommunicationManager.GetInstance().ServerURL = server.Address;
        Assert.True(CommunicationManager.Regist("Mayor"));
        s.Run("frames 3");
        Assert.True(CommunicationManager.IsRegister());
        // The second session starts on the same prefs with the given settings; a facebook-id entry
        // links, while null leads to the error.
        s = new Session(mPrefs, settings);
        CommunicationManager.GetInstance().ServerURL = server.Address;
        s.Run("wait 15");
        Assert.Null(s.Run("tap Facebook"));
        s.Run("frames 10");
        Assert.Contains(GameStrings.GetString("Facebook_TitleLinkCheckConfirm"), Session.Show());
        Assert.Null(s.Run("tap Yes"));
        s.Run("frames 10");
    }

    [Fact]
    public void TitleLinksFacebookThroughThePhoneAndTheServer()
    {
        using (GameServer server = new GameServer(GameServer.FreePort()))
        {
            server.Start();
            LinkFacebook(server, new Dictionary<string, string> { { "facebook-id", "100042" } });
            Assert.Contains(GameStrings.GetString("Facebook_TitleLinkSuccess"), Session.Show());
            Assert.True(SaveLoadManager.IsFacebookLinked);
            // Five more frames let any follow-up request finish before result and error log are
            // checked.
            Engine.Frames(5);
            Assert.Equal(0, CommunicationManager.GetResult());
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void TitleFacebookLinkWithoutASignInShowsTheError()
    {
        using (GameServer server = new GameServer(GameServer.FreePort()))
        {
            server.Start();
            LinkFacebook(server, null);
            Assert.Contains(GameStrings.GetString("Communication_FriendList_Facebook_FacebookError"), Session.Show());
            Assert.False(SaveLoadManager.IsFacebookLinked);
        }
    }
}
