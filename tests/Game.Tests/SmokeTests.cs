using UnityEngine;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void SceneStarts()
    {
        World.Server();
        World.Scene();
        World.Frames(30);
        Assert.Equal(GameControl.Screen.Menu, GameControl.Instance.CurrentScreen);
        Assert.True(PopUpWindow.instance != null && PopUpWindow.instance.gameObject.activeSelf);
        World.Click(PopUpWindow.instance.panel["Background"]["Cancel"]);
        Assert.False(PopUpWindow.instance.gameObject.activeSelf);
        World.Click(Scene.Control.PanelMenu["Play"]);
        Assert.Equal(GameControl.Screen.Game, GameControl.Instance.CurrentScreen);
    }
}
