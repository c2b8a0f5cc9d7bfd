/*
 * Plays from the splash through the title into the tutorial. It then checks that one Right press
 * moves the selected bird one cell in x and records step 1.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashToTitleToTutorialAndAMove()
    {
        var game = new Game();
        Assert.Equal("Splash", Application.loadedLevelName);
        game.Press(KeyCode.Return, 2);
        Assert.Equal("T1_TitleScreen", Application.loadedLevelName);
        game.Send("GUI", "Play");
        Engine.Run(2);
        Assert.Equal("Tutorial", Application.loadedLevelName);
        var grid = Game.Find<GridLogic>();
        // The bird is the snake that the camera currently follows.
        var bird = Game.Find<GameCameraMovement>().m_CurSnake.gameObject;
        Point2DI before = grid.GetPosition(bird);
        game.Press(KeyCode.RightArrow);
        Assert.Equal(before.X + 1, grid.GetPosition(bird).X);
        Assert.Equal(1, grid.CurrentStep);
        Assert.Empty(game.Errors);
    }
}
