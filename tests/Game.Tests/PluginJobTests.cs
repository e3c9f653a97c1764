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
        GARRILIX_Gauge gauge = bar.AddComponent<GARRILIX_Gauge>();
        gauge.IsControlUV = true;
        UIButton sprite = bar.GetComponent<UIButton>();
        sprite.SetSize(200, 20);
        Engine.Frame();
        gauge.SetValue(0.25f);
        Assert.Equal(50f, sprite.width);
        Assert.Equal(20f, sprite.height);
        Assert.Equal(10f + 75f, bar.transform.localPosition.x);
        Assert.Equal(0.25f, sprite.GetUVs().width, 3);
        Assert.Equal(0.75f, sprite.GetUVs().x, 3);
    }

    [Fact]
    public void JsonParametersGiveTypedValues()
    {
        EL_JSONParameters p = new EL_JSONParameters();
        p.SetParameters("{\"id\":\"100004\",\"count\":12,\"big\":12345678901,\"ok\":true,\"friends\":[\"a\",\"b\"]}");
        Assert.Equal("100004", p.GetString("id"));
        Assert.Equal(12, p.GetInt("count"));
        Assert.Equal(12345678901L, p.GetLong("big"));
        Assert.True(p.GetBool("ok"));
        Assert.Equal(new List<object> { "a", "b" }, (List<object>)p.Get("friends"));
        Assert.False(p.Is("missing"));
    }
}
