/*
 * Xunit tests that drive the scene through Play's text commands, as a player would, then check
 * positions, enabled renderers and lights, panel presence and UI text. Each test calls Play.Start
 * first. The two line-of-sight tests share a helper that builds the same wall and token layout.
 * Queries use object names, so renamed scene objects break these tests.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

// The players' side, typed as a user would.
public class PlayerTests
{
    [Fact]
    public void RightDragPansThePlayerTheCameraFollowsAndTheWheelZoomsWithinLimits()
    {
        Play.Start();
        // The drag moves right by 100 yet the player ends left of -1111.1, so a right drag pans
        // the player opposite to the pointer.
        Play.Do("join", "rdrag -1111 -1111 -1011 -1111", "wait 1");
        Assert.True(Play.At("Player_1").x < -1111.1f);
        // Precision 1 compares the camera and player x values rounded to one decimal, which allows
        // a small follow lag.
        Assert.Equal(Play.At("Player_1").x, Play.At("PlayerCam").x, 1);
        var camera = Play.Get<Camera>("PlayerCam");
        Play.Do("scroll -2");
        Assert.Equal(90, camera.fieldOfView);
        Play.Do("scroll -10");
        // Scrolling -10 from 90 stops at 130, so 130 is the upper limit rather than 90 plus a
        // fixed step per notch.
        Assert.Equal(130, camera.fieldOfView);
        Play.Do("scroll 10");
        Assert.Equal(60, camera.fieldOfView);
    }

    // The GM's token at (4, 0), a wall from (6, -2) to (6, 4) and the player's token beyond it at (8, 0).
    static void TokensOnBothSidesOfAWall()
    {
        Play.Start();
        Play.Do("press BtnGrid", "press Generate", "join", "as 0", "press BtnTokens", "press Create#1", "press Create#2");
        // The two "key L" presses bracket the clicks that set the wall ends, and "as 1" switches
        // to the player's side before the second drag.
        Play.Do(Play.Drag("GMToken(Clone)", 4, 0), "key L", "click 6 -2", "click 6 4", "key L", "as 1");
        Play.Do(Play.Drag("PlayerToken(Clone)", 8, 0));
    }

    [Fact]
    public void LineOfSightHidesWhatIsFarOrBehindAWallAndADropRechecks()
    {
        TokensOnBothSidesOfAWall();
        Play.Do("key P", "wait 2");
        Assert.False(Play.Get<SpriteRenderer>("GMToken(Clone)").enabled);
        Assert.True(Play.Get<SpriteRenderer>("PlayerToken(Clone)").enabled);
        // After "key P", Light1 is expected to be disabled.
        Assert.False(Play.Get<Light2D>("Light1").enabled);
        Play.Do(Play.Drag("PlayerToken(Clone)", 4, 2));
        // At (4, 2) the player's token is 2 units from the GM's token at (4, 0), so the drop
        // rechecks sight and shows it.
        Assert.True(Play.Get<SpriteRenderer>("GMToken(Clone)").enabled);
    }

    [Fact]
    public void LineOfSightShowsWhatIsNearAndClearAndHidesWhatIsBeyondTwentyUnits()
    {
        TokensOnBothSidesOfAWall();
        // At (8, 6) the GM's token sits 6 units straight above the player's token at (8, 0), and
        // the wall at x = 6 lies outside that path.
        Play.Do(Play.Drag("GMToken(Clone)", 8, 6), "key P", "wait 2");
        Assert.True(Play.Get<SpriteRenderer>("GMToken(Clone)").enabled);
        // Moving to (30, 0) puts the GM's token 22 units from the player's token at (8, 0), beyond
        // twenty.
        Play.Do(Play.Drag("GMToken(Clone)", 30, 0), "wait 1");
        Assert.False(Play.Get<SpriteRenderer>("GMToken(Clone)").enabled);
    }

    [Fact]
    public void AHintItemOpensItsPictureAndTheCloseButtonHidesIt()
    {
        Play.Start();
        Play.Do("join", "click -1115 -1105");
        Assert.Equal("hint3", Play.Get<RawImage>("Hint").texture.name);
        Play.Do("press CloseHint");
        Assert.False(Play.Has("ImagePanel"));
    }

    [Fact]
    public void AHintNumberOutOfRangeOpensNothing()
    {
        Play.Start();
        // This calls PlayerUI directly without joining, so index 10 reaches the range check with
        // no player present.
        Object.FindAnyObjectByType<PlayerUI>().ActivateImagePanel(10);
        Assert.False(Play.Has("ImagePanel"));
    }

    [Fact]
    public void AQuizCountsRightAnswersAndShowsTheScoreToThePlayerAndTheGameMaster()
    {
        Play.Start();
        Play.Do("join", "click -1117 -1117");
        Assert.False(Play.Has("Quiz1"));
        Assert.Equal("Сколько будет 2 + 2?", Play.Get<TMP_Text>("Question").text);
        Play.Do("press Answer2");
        Assert.Equal("Как зовут ведущего игры?", Play.Get<TMP_Text>("Question").text);
        Play.Do("type Answer Вася", "press Submit");
        Assert.False(Play.Has("Answer") || Play.Has("Submit"));
        Play.Do("press Answer1");
        // Of the three questions answered, only one is counted as right.
        Assert.Equal("Тест завершен! Правильных ответов: 1 из 3", Play.Get<TMP_Text>("Result").text);
        Assert.Equal("1 из 3", Play.Get<TMP_Text>("QuizResult").text);
        Play.Do("press QuizClose");
        Assert.False(Play.Has("QuizPanel1"));
    }

    [Fact]
    public void TheFinalMiniGameTeleportsEveryPlayerToTheOrigin()
    {
        Play.Start();
        Play.Do("join", "join", "click -1111 -1121");
        Assert.Equal("(0.00, 0.00, 0.00)", Play.At("Player_1").ToString());
        Assert.Equal("(0.00, 0.00, 0.00)", Play.At("Player_2").ToString());
    }

    [Fact]
    public void TheDropdownSampleShowsBothValuesOrAnErrorWithoutASelection()
    {
        Play.Start();
        Play.Do("press SampleButton");
        Assert.Equal("Error: Please make a selection", Play.Get<TMP_Text>("SampleText").text);
        Play.Do("select DropdownA 1", "select DropdownB 2", "press SampleButton");
        Assert.Equal("Selected values:\n1 - 2", Play.Get<TMP_Text>("SampleText").text);
    }
}
