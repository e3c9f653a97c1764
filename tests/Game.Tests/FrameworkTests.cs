/*
 * Checks each framework piece by driving it as the game does, through its public calls and the
 * engine's simulated frame loop, so every assertion reads state only after the frames that should
 * have produced it. Most tests begin from Play.Fresh and create GameObjects carrying the
 * components under test. Input goes in through Engine.Touch, Move and Release, and only a frame or
 * Engine.Flush makes it visible.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The framework's jobs (001_part), each through its own code and the frame loop.</summary>
public class FrameworkTests
{
    /// <summary>
    /// Both states below write here. The test expects GetThis in each state to return the object
    /// given to Initialize, so Lines records the exact order of the Enter, Exit and Update calls.
    /// </summary>
    private class Log { public List<string> Lines = new List<string>(); }

    private class Idle : EL_FSMState<int, Log>
    {
        public override void Enter() { GetThis().Lines.Add("enter idle"); }
        public override void Exit() { GetThis().Lines.Add("exit idle"); }
    }

    private class Run : EL_FSMState<int, Log>
    {
        public override void Enter() { GetThis().Lines.Add("enter run"); }
        public override void Update() { GetThis().Lines.Add("update run"); }
    }

    [Fact]
    public void StateMachineSwitchesAtTheNextUpdate()
    {
        Log log = new Log();
        EL_FSM<int, Log> fsm = new EL_FSM<int, Log>().Initialize(log);
        fsm.AddState<Idle>(1);
        fsm.AddState<Run>(2);
        fsm.ChangeState(1);
        fsm.Update();
        // The switch is only queued: GetCurrentState stays 1 until the next Update, which then
        // runs Idle's Exit, Run's Enter and Run's Update in that one call and in that order.
        fsm.ChangeState(2);
        Assert.Equal(1, fsm.GetCurrentState());
        fsm.Update();
        Assert.Equal(new[] { "enter idle", "exit idle", "enter run", "update run" }, log.Lines);
        Assert.Equal(2, fsm.GetCurrentState());
        Assert.Equal(1, fsm.GetPreviousState());
    }

    [Fact]
    public void StreamingAssetsAreReadFromThePackage()
    {
        // The test views' folder stands for the app's package (Application.dataPath).
        Play.Fresh(Path.Combine("tests", "Game.Tests", "Data"));
        WWW found = EL_StreamingAssets.Load("Note.txt");
        WWW missing = EL_StreamingAssets.Load("Missing.txt");
        // No frame is advanced, so both loads must be finished when Load returns; the missing file
        // shows up through error, not as an exception.
        Assert.True(found.isDone && missing.isDone);
        Assert.Null(found.error);
        Assert.Equal("packaged\n", found.text);
        Assert.NotNull(missing.error);
    }

    [Fact]
    public void UICameraShowsTheProjectsUILayerAloneAndTheMainCameraLeavesItOut()
    {
        Play.Fresh();
        GameObject main = new GameObject("Main Camera");
        // The tag is set before the UI manager is added, so the main camera already exists when
        // the UI camera is created, and the last check finds its mask already changed.
        main.tag = "MainCamera";
        Camera mainCamera = main.AddComponent<Camera>();
        EL_UIManager ui = new GameObject("UICamera").AddComponent<EL_UIManager>();
        Assert.Equal(Game.LAYER_UI, ui.gameObject.layer);
        // The two masks are complements: the UI camera's has only the LAYER_UI bit set and the
        // main camera's has every bit but that one, so each layer is drawn by exactly one of them.
        Assert.Equal(1 << Game.LAYER_UI, ui.camera.cullingMask);
        Assert.Equal(~(1 << Game.LAYER_UI), mainCamera.cullingMask);
    }

    [Fact]
    public void FixedStepClockCountsFramesNotRealTime()
    {
        EL.Time.Initialize(30);
        // Sixty steps at 30 per second come to 60 / 30 = 2.0 seconds, however long the loop really
        // takes; the check allows three decimal places for the summed steps.
        for (int i = 0; i < 60; i++) EL.Time.Update();
        Assert.Equal(2.0f, EL.Time.GetTime(), 3);
        Assert.Equal(60, EL.Time.GetFrame());
    }

    [Fact]
    public void ScreenFadeCallsBackWhenCovered()
    {
        Play.Fresh();
        GameObject fade = new GameObject("Fade");
        fade.AddComponent<EL_ScreenFade>().FadeSeconds = 0.5f;
        EL_ScreenFade.SetSeconds(0.5f);
        Recorder target = new GameObject("Target").AddComponent<Recorder>();
        EL_ScreenFade.Fade(false, target.gameObject, "Done");
        // Ten frames in, the half-second fade is still running. By frame 20 it is over, and the
        // target has received Done once, recorded at frame 15.
        Engine.Frames(10);
        Assert.True(EL_ScreenFade.IsFading());
        Engine.Frames(10);
        Assert.False(EL_ScreenFade.IsFading());
        Assert.Equal(new[] { "Done@15" }, target.Got);
    }

    [Fact]
    public void SingleTouchGoesThroughItsPhases()
    {
        Play.Fresh();
        new GameObject("Input").AddComponent<EL_InputManager>();
        List<string> seen = new List<string>();
        void Step()
        {
            Engine.Frame();
            EL_InputManager.Touch t;
            seen.Add(EL_InputManager.GetTouch(out t) ? t.phase + " " + t.position.x : "none");
        }
        Engine.Touch(new Vector2(10, 20)); Step();
        Step();
        Engine.Move(new Vector2(30, 20)); Step();
        // On the release frame the touch still reads Stationary at its last position. Ended comes
        // one frame later, and the frame after that has no touch.
        Engine.Release(); Step();
        Step();
        Step();
        // Two fingers at once give no single touch, and lifting them produces no Ended either.
        Engine.Touch(new Vector2(1, 1), new Vector2(2, 2)); Step();
        // A finger that comes down on the frame after the release frame begins a new touch.
        Engine.Release(); Step(); Step();
        Engine.Touch(new Vector2(50, 20)); Step();
        Engine.Release(); Step(); Step();
        Engine.Touch(new Vector2(60, 20)); Step();
        Assert.Equal(new[] { "Began 10", "Stationary 10", "Moved 30", "Stationary 30", "Ended 30", "none", "none",
            "none", "none", "Began 50", "Stationary 50", "Ended 50", "Began 60" }, seen);
    }

    [Fact]
    public void FlickScrollKeepsScrollingAfterTheFingerLeaves()
    {
        Play.Fresh();
        new GameObject("Input").AddComponent<EL_InputManager>();
        GameObject list = new GameObject("List");
        EL_FlickScroll scroll = list.AddComponent<EL_FlickScroll>();
        Recorder got = list.AddComponent<Recorder>();
        Engine.Touch(new Vector2(100, 100)); Engine.Flush();
        Engine.Move(new Vector2(100, 80)); Engine.Flush();
        Engine.Move(new Vector2(100, 60)); Engine.Flush();
        // Five frames after the release the velocity is still negative, following the drag that
        // lowered y from 100 to 60. The Recorder on the same object holds an entry equal to
        // "OnScroll -".
        Engine.Release(); Engine.Frames(5);
        Assert.True(scroll.GetVelocity() < 0f);
        Assert.Contains("OnScroll -", got.Got);
        scroll.Stop();
        Assert.Equal(0f, scroll.GetVelocity());
    }

    [Fact]
    public void PinchScalesWithTheDistanceOfTwoFingers()
    {
        Play.Fresh();
        GameObject map = new GameObject("Map");
        EL_PinchScale pinch = map.AddComponent<EL_PinchScale>();
        Engine.Touch(new Vector2(100, 100), new Vector2(120, 100)); Engine.Flush();
        Engine.Move(new Vector2(80, 100), new Vector2(140, 100)); Engine.Flush();
        Engine.Frames(30);
        Assert.Equal(5f, map.transform.localScale.x, 2);
        // At 400 pixels apart the fingers ask for more than the limit, so after 60 frames the
        // scale rests at ScaleMax.
        Engine.Move(new Vector2(0, 100), new Vector2(400, 100)); Engine.Flush();
        Engine.Frames(60);
        Assert.Equal(pinch.ScaleMax, map.transform.localScale.x, 2);
    }

    [Fact]
    public void WindowReportsOpenAndCloseToItsListener()
    {
        Play.Fresh();
        GameObject go = new GameObject("Window");
        Animation anim = go.AddComponent<Animation>();
        foreach (string n in new[] { "WinOpen", "WinIdle", "WinClose", "WinNone" })
        {
            anim.AddClip(new AnimationClip { name = n, length = 0.5f }, n);
        }
        EL_Window window = go.AddComponent<EL_Window>();
        Recorder listener = new GameObject("Listener").AddComponent<Recorder>();
        window.Open(listener.gameObject, true);
        Assert.True(window.IsOpening());
        Engine.Frames(20);
        Assert.True(window.IsControl());
        // Two frames after Close(false) the window already reports not open, and the listener has
        // received all four messages, the opening pair before the closing pair.
        window.Close(false);
        Engine.Frames(2);
        Assert.False(window.IsOpen());
        Assert.Equal(new[] { "OnOpen", "OnOpened", "OnClose", "OnClosed" }, listener.Got);
    }

    [Fact]
    public void ObjectPoolGeneratesUnderItselfAndClears()
    {
        Play.Fresh();
        // Log serves only as the pool's type argument; the static calls below all belong to
        // EL_ObjectPool<Log>.
        new GameObject("Pool").AddComponent<EL_ObjectPool<Log>>();
        GameObject template = new GameObject("Item");
        GameObject a = EL_ObjectPool<Log>.Generate(template, new Vector3(1, 2, 3), Quaternion.identity);
        EL_ObjectPool<Log>.Generate(template, Vector3.zero, Quaternion.identity);
        Assert.Equal(2, EL_ObjectPool<Log>.GetCount());
        Assert.Equal(new Vector3(1, 2, 3), a.transform.position);
        EL_ObjectPool<Log>.Clear();
        // The count and the reference are checked one frame after Clear. a == null uses
        // UnityEngine.Object's equality, which reports a destroyed object as null.
        Engine.Frame();
        Assert.Equal(0, EL_ObjectPool<Log>.GetCount());
        Assert.True(a == null);
    }
}
