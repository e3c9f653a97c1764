/*
 * Checks GARRILIX_Gauge, iTweenCameraVibrate, iTween_3DMapSlideButton and EL_JSONParameters, one
 * component per test. Each scene test starts with Play.Fresh, sets up a single component, steps
 * frames, and asserts on positions, sizes or UVs, with a tolerance where motion or rounding is
 * involved.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Framework jobs that rest on the plugin stand-ins (EZ GUI, MiniJSON).</summary>
public class PluginJobTests
{
    [Fact]
    public void GaugeShrinksTowardItsFixedEdge()
    {
        Play.Fresh();
        GameObject bar = new GameObject("Bar");
        bar.transform.localPosition = new Vector3(10, 0, 0);
        // Adding the gauge also gives the object a UIButton, which the next line fetches.
        GARRILIX_Gauge gauge = bar.AddComponent<GARRILIX_Gauge>();
        gauge.IsControlUV = true;
        UIButton sprite = bar.GetComponent<UIButton>();
        sprite.SetSize(200, 20);
        Engine.Frame();
        // Value 0.25 of a bar 200 wide gives width 50 and leaves the height at 20. The centre
        // moves 75 to the right, from 10 to 85, so the right edge stays at 110. With IsControlUV
        // the UV width is 0.25 and starts at 0.75, showing the right-hand quarter of the texture.
        gauge.SetValue(0.25f);
        Assert.Equal(50f, sprite.width);
        Assert.Equal(20f, sprite.height);
        Assert.Equal(10f + 75f, bar.transform.localPosition.x);
        Assert.Equal(0.25f, sprite.GetUVs().width, 3);
        Assert.Equal(0.75f, sprite.GetUVs().x, 3);
    }

    [Fact]
    public void TheCameraShakesAroundWhereItStands()
    {
        Play.Fresh();
        Vector3 rest = new Vector3(100, 50, -1000);
        GameObject camera = new GameObject("Camera");
        camera.transform.position = rest;
        iTweenCameraVibrate vibrate = camera.AddComponent<iTweenCameraVibrate>();
        // Three shakes of 0.05 seconds each, at most 6 units; the frame before RootAction lets the
        // component start.
        vibrate.VibrateCount = 3;
        vibrate.VibrateTime = 0.05f;
        vibrate.Px = 6;
        Engine.Frame();
        vibrate.RootAction();
        for (int i = 0; i < 8; i++)
        {
            Engine.Frame();
            // On every frame the camera stays within 6 units of its rest point (6.01 allows for
            // float error), and after eight frames it is back on it.
            Assert.InRange(Vector3.Distance(camera.transform.position, rest), 0f, 6.01f);
        }
        Assert.Equal(0f, Vector3.Distance(camera.transform.position, rest), 3);
    }

    [Fact]
    public void ASlideTurnedBackMidwayStopsOnlyItsOwnTween()
    {
        Play.Fresh();
        GameObject other = new GameObject("Other");
        // A one-second linear move on another object runs alongside the button's tween.
        iTween.MoveTo(other, iTween.Hash("x", 100f, "time", 1f, "easetype", iTween.EaseType.linear));
        iTween_3DMapSlideButton button = new GameObject("Button").AddComponent<iTween_3DMapSlideButton>();
        button.ButtonInOutSpeed = 300;
        button.Action(true);
        Engine.Frames(3);
        // Reversing after three frames stops only the button's own tween: after 60 frames the
        // button rests at y -145, and the other object's move has still reached x 100.
        button.Action(false);
        Engine.Frames(60);
        Assert.Equal(-145f, button.transform.localPosition.y, 3);
        Assert.Equal(100f, other.transform.position.x, 3);
    }

    [Fact]
    public void JsonParametersGiveTypedValues()
    {
        EL_JSONParameters p = new EL_JSONParameters();
        // The sample mixes a string, a small and a large number, a bool and an array, so each
        // typed getter is tested on its own value.
        p.SetParameters("{\"id\":\"100004\",\"count\":12,\"big\":12345678901,\"ok\":true,\"friends\":[\"a\",\"b\"]}");
        Assert.Equal("100004", p.GetString("id"));
        Assert.Equal(12, p.GetInt("count"));
        Assert.Equal(12345678901L, p.GetLong("big"));
        Assert.True(p.GetBool("ok"));
        Assert.Equal(new List<object> { "a", "b" }, (List<object>)p.Get("friends"));
        // Is reports false for a key not in the parsed text.
        Assert.False(p.Is("missing"));
    }
}
