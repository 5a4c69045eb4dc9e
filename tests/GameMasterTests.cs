/*
 * Drives the game master's session through Play the way a user types it. Each test starts a host
 * with Play.Start and sends commands such as press, type, select, key, click, drag, join, as,
 * leave and wait. It then checks the names, components, positions and log of the resulting scene.
 * Repeated objects are addressed with a #n suffix. Only a start with keepData: true reuses the
 * data folder of the previous start, so only the two save tests see a map written before.
 */
using System.IO;
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game master's side, typed as a user would.
public class GameMasterTests
{
    /// <summary>
    /// The map file the save button writes and a keepData start reads back, under the data folder
    /// that Play.Start replaces with a new temporary one unless keepData is set.
    /// </summary>
    static string SavedMap => Application.persistentDataPath + "/sceneState.json";

    [Fact]
    public void HostingSpawnsTheGameMasterAndTheGridAndHisRow()
    {
        string log = Play.Start();
        // A fresh data folder has no saved map, so the first start logs the not-found message.
        Assert.Contains("Файл не найден", log);
        GameObject gm = Play.Find("GameMaster");
        Assert.True(gm.GetComponent<PlayerData>().isGameMaster);
        Assert.Equal("GM", gm.tag);
        // The host's connection owns the grid, because isOwned compares connectionToClient with
        // NetworkClient.connection, which is the host's connection after StartHost.
        Assert.True(Play.Get<GridTest>("GridManager(Clone)").GetComponent<NetworkIdentity>().isOwned);
        Play.Do("press BtnTokens");
        // The first row shows the game master's netId, and it only exists once the token panel has
        // been opened.
        Assert.Equal(gm.GetComponent<NetworkIdentity>().netId.ToString(), Play.Get<Text>("Name").text);
        Assert.Equal(7, Play.Get<TMP_Dropdown>("Color").options.Count);
        Assert.True(Play.Has("Create"));
    }

    [Fact]
    public void AJoiningPlayerGetsHisObjectAndARowEvenWithTheTokenPanelClosed()
    {
        Play.Start();
        Play.Do("join", "press BtnTokens");
        // A joined player's object is parked far off the grid, at -1111, -1111.
        Assert.Equal("(-1111.00, -1111.00, 0.00)", Play.At("Player_1").ToString());
        Assert.False(Play.Get<PlayerData>("Player_1").isGameMaster);
        // The joiner's row is the second one, and it is there even though he joined before the
        // panel was opened.
        Assert.Equal(Play.Get<NetworkIdentity>("Player_1").netId.ToString(), Play.Get<Text>("Name#2").text);
    }

    [Fact]
    public void ALeavingPlayerTakesHisObjectTokensAndRowAway()
    {
        Play.Start();
        // "as 0" hands typed input back to the host's connection (id 0) so that the host can press
        // Create#2 for player 1. "leave 1" then disconnects connection 1, which destroys its
        // player and everything it owns.
        Play.Do("join", "as 0", "press BtnTokens", "press Create#2", "leave 1");
        Assert.False(Play.Has("Player_1"));
        Assert.False(Play.Has("PlayerToken(Clone)"));
        Assert.False(Play.Has("Name#2"));
        // The host's own row survives the other player's departure.
        Assert.True(Play.Has("Name"));
    }

    [Fact]
    public void PanelButtonsShowAndHideThePanelsAndSwitchTheirCaptions()
    {
        Play.Start();
        // Panels are not in the scene until their button first opens them.
        Assert.False(Play.Has("GridPanel"));
        Play.Do("press BtnGrid", "press BtnTokens");
        Assert.True(Play.Has("GridPanel") && Play.Has("TokenPanel"));
        Assert.Equal("Закрыть", Play.Find("BtnGrid").GetComponentInChildren<TMP_Text>().text);
        Play.Do("press BtnGrid", "press BtnTokens");
        Assert.False(Play.Has("GridPanel") || Play.Has("TokenPanel"));
        Assert.Equal("Создать сетку", Play.Find("BtnGrid").GetComponentInChildren<TMP_Text>().text);
        Assert.Equal("Создать Токены", Play.Find("BtnTokens").GetComponentInChildren<TMP_Text>().text);
    }

    [Fact]
    public void GeneratingTheGridMakesScaledCellsAndReplacesTheOldOnes()
    {
        Play.Start();
        Play.Do("press BtnGrid");
        // The grid panel opens with the defaults 28 by 17 cells of size 2.
        Assert.Equal(new[] { "28", "17", "2" }, new[] { "Width", "Height", "CellSize" }.Select(f => Play.Get<TMP_InputField>(f).text));
        Play.Do("type Width 3", "type Height 2", "press Generate");
        Assert.Equal(6, Play.Find("GridManager(Clone)").transform.childCount);
        // A 3 by 2 grid of size-2 cells puts its sixth cell at column 2, row 1, so at 2*2 = 4 and
        // 1*2 = 2.
        Assert.Equal("(4.00, 2.00, 0.00)", Play.At("Cell(Clone)#6").ToString());
        // A cell is scaled to the cell size on x and y, with z left at 1.
        Assert.Equal("(2.00, 2.00, 1.00)", Play.Find("Cell(Clone)").transform.localScale.ToString());
        Play.Do("type Width 2", "type Height 1", "press Generate");
        // Regenerating removes the old six cells, so only the 2 new ones remain.
        Assert.Equal(2, Object.FindObjectsOfType<NetworkIdentity>().Count(i => i.name == "Cell(Clone)"));
    }

    [Fact]
    public void TheGridSnapsToTheNearestCellAndClampsToItsEdges()
    {
        Play.Start();
        var grid = Object.FindAnyObjectByType<GridTest>();
        grid.GenerateGridFromContextMenu(4, 3, 2);
        // On a 4 by 3 grid of size 2, 5.2/2 = 2.6 rounds to column 3 (x 6) and 2.9/2 = 1.45 rounds
        // to row 1 (y 2). Snapped pieces sit at z -0.1.
        Assert.Equal("(6.00, 2.00, -0.10)", grid.GetNearestCellCenter(new Vector3(5.2f, 2.9f)).ToString());
        // -7 clamps to the first column (x 0), and 40 clamps to the last of 3 rows (y 4).
        Assert.Equal("(0.00, 4.00, -0.10)", grid.GetNearestCellCenter(new Vector3(-7, 40)).ToString());
        Assert.Equal("(6.00, 0.00, -0.10)", grid.GetNearestCellCenter(new Vector3(70, -3)).ToString());
    }

    [Fact]
    public void ARowsButtonCreatesATokenOfTheChosenColourForThatPlayer()
    {
        Play.Start();
        // Option 2 on the host's row and option 1 on the player's row pick the blue and red
        // asserted below.
        Play.Do("join", "as 0", "press BtnTokens", "select Color#1 2", "press Create#1", "select Color#2 1", "press Create#2");
        Assert.Equal("GM", Play.Find("GMToken(Clone)").tag);
        Assert.Equal(Color.blue.ToString(), Play.Get<SpriteRenderer>("GMToken(Clone)").color.ToString());
        var token = Play.Get<TokenController>("PlayerToken(Clone)");
        Assert.Equal("Player", token.tag);
        Assert.Equal(Color.red.ToString(), token.GetComponent<SpriteRenderer>().color.ToString());
        Assert.Equal(Play.Get<NetworkIdentity>("Player_1"), token.owner);
        Assert.Equal(token.owner.netId.ToString(), token.playerId);
        // A new player token appears at an x from 0 up to, but not including, 5.
        Assert.True(Play.At("PlayerToken(Clone)").x is >= 0 and < 5);
    }

    [Fact]
    public void ADroppedTokenSnapsToTheNearestCell()
    {
        Play.Start();
        Play.Do("press BtnGrid", "press Generate", "press BtnTokens", "press Create#1");
        // On the default grid, 9.1/2 = 4.55 rounds to 5 and 5.2/2 = 2.6 rounds to 3, so the token
        // lands at (10, 6).
        Play.Do(Play.Drag("GMToken(Clone)", 9.1f, 5.2f));
        Assert.Equal("(10.00, 6.00, -0.10)", Play.At("GMToken(Clone)").ToString());
    }

    [Fact]
    public void EditModesChooseWhichKindOfPieceIsDragged()
    {
        Play.Start();
        // The first "key L" starts wall drawing, the two clicks lay one wall from (11, 11) to (11,
        // 15), and the second "key L" ends it.
        Play.Do("press BtnGrid", "press Generate", "press BtnTokens", "press Create#1", "key L", "click 11 11", "click 11 15", "key L");
        Play.Do("key W", "drag 11 12 12.3 12");
        // In wall mode a wall moves by the drag's offset (+1.3, 0) from its start at (11, 11),
        // without snapping.
        Assert.Equal("(12.30, 11.00, -0.10)", Play.At("Wall(Clone)").ToString());
        Vector3 token = Play.At("GMToken(Clone)");
        // Outside token mode a token drag is refused and only logged, so the token stays where it
        // was.
        string log = Play.Do(Play.Drag("GMToken(Clone)", 20, 20));
        Assert.Contains("Owner is not owned by current client or not ready to drag", log);
        Assert.Equal(token, Play.At("GMToken(Clone)"));
        // A drag starting on the room light reports the click even in wall mode.
        Assert.Contains("LightClicked", Play.Do("drag -1114 -1108 -1000 -1000"));
        Play.Do("key X", "drag -1114 -1108 9.2 0");
        // In light mode the light snaps like a token: 9.2/2 = 4.6 rounds to 5, giving x 10.
        Assert.Equal("(10.00, 0.00, -0.10)", Play.At("Light1").ToString());
        Play.Do("key E");
        Play.Do(Play.Drag("GMToken(Clone)", 20, 20));
        // Back in token mode the same drag moves the token to (20, 20), which is a cell centre of
        // the default grid.
        Assert.Equal("(20.00, 20.00, -0.10)", Play.At("GMToken(Clone)").ToString());
    }

    [Fact]
    public void WallsChainFromClickToClickAndDoorsTooInTheirMode()
    {
        Play.Start();
        // Walls chain: three clicks make two walls sharing (4, 0). Doors do not chain: each pair
        // of clicks makes one door, so four clicks give two doors.
        Play.Do("key L", "click 0 0", "click 4 0", "click 4 3", "key L", "key K", "click 8 0", "click 8 2", "click 12 0", "click 12 2");
        Transform first = Play.Find("Wall(Clone)").transform, second = Play.Find("Wall(Clone)#2").transform;
        // A wall's local y axis points along the wall, so a wall running towards +x is turned 270
        // degrees about z, and one running towards +y is turned 0.
        Assert.Equal(270, first.rotation.eulerAngles.z, 2);
        // A wall's y scale is its length divided by 1.9, here 4 / 1.9.
        Assert.Equal(4 / 1.9f, first.localScale.y, 3);
        Assert.Equal("(4.00, 0.00, -0.10)", second.position.ToString());
        Assert.Equal(0, second.rotation.eulerAngles.z, 2);
        Assert.Equal(3 / 1.9f, second.localScale.y, 3);
        Assert.Equal("(8.00, 0.00, -0.10)", Play.At("Door(Clone)").ToString());
        Assert.Equal("(12.00, 0.00, -0.10)", Play.At("Door(Clone)#2").ToString());
        Assert.False(Play.Has("Door(Clone)#3"));
        Assert.Equal("Door", Play.Get<SaveableObject>("Door(Clone)").prefabName);
    }

    [Fact]
    public void ADoorTurnsNinetyDegreesOverItsTimeAndBack()
    {
        Play.Start();
        // Clicking the room door starts its swing, and after the click's frame it is part-way
        // round.
        Play.Do("click -1104 -1111");
        Assert.InRange(Play.Find("RoomDoor").transform.rotation.eulerAngles.z, 1, 89);
        Play.Do("wait 1");
        Assert.Equal(90, Play.Find("RoomDoor").transform.rotation.eulerAngles.z, 2);
        Play.Do("click -1104 -1111", "wait 1");
        Assert.Equal(0, Play.Find("RoomDoor").transform.rotation.eulerAngles.z, 2);
    }

    [Fact]
    public void TheSavedMapIsRestoredWhenTheGameMasterHostsAgain()
    {
        Play.Start();
        Play.Do("press BtnGrid", "type Width 3", "type Height 2", "press Generate", "key L", "click 0 0", "click 0 2", "key L",
            "key K", "click 2 0", "click 4 0", "key K", "press BtnSaveMap");
        GridTest.SceneState saved = JsonUtility.FromJson<GridTest.SceneState>(File.ReadAllText(SavedMap));
        Assert.Equal(3, saved.gridState.width);
        Assert.Equal(new[] { "Wall", "Door" }, saved.objectsStates.Select(o => o.prefabName));
        // The door drawn from (2, 0) to (4, 0) runs along +x, so it is saved at 270 degrees.
        Assert.Equal(270, saved.objectsStates[1].angle, 2);

        // Keeping the data folder makes this host load the map saved just above.
        Play.Start(keepData: true);
        Assert.Equal(6, Play.Find("GridManager(Clone)").transform.childCount);
        Assert.Equal("(0.00, 0.00, -0.10)", Play.At("Wall(Clone)").ToString());
        // The restored wall keeps its length of 2, so its y scale is 2 / 1.9.
        Assert.Equal(2 / 1.9f, Play.Find("Wall(Clone)").transform.localScale.y, 3);
        Assert.Equal(270, Play.Find("Door(Clone)").transform.rotation.eulerAngles.z, 2);
    }

    [Fact]
    public void AnUnknownPrefabInTheSavedMapIsLoggedAndSkipped()
    {
        Play.Start();
        // The map holds an unknown prefab, Tree, ahead of a Wall.
        File.WriteAllText(SavedMap, "{\"gridState\":{\"width\":1,\"height\":1,\"cellSize\":2},\"objectsStates\":[" +
            "{\"position\":{\"x\":1,\"y\":1,\"z\":0},\"angle\":0,\"scale\":1,\"prefabName\":\"Tree\"}," +
            "{\"position\":{\"x\":3,\"y\":1,\"z\":0},\"angle\":90,\"scale\":2,\"prefabName\":\"Wall\"}]}");
        string log = Play.Start(keepData: true);
        Assert.Contains("Префаб не найден: Tree", log);
        // Loading goes on after the unknown entry and places the wall at its saved position with z
        // 0, unsnapped.
        Assert.Equal("(3.00, 1.00, 0.00)", Play.At("Wall(Clone)").ToString());
    }

    [Fact]
    public void AMapPieceIsAddedForAPlayer()
    {
        Play.Start();
        Play.Do("join", "press BtnAddMap");
        GameObject map = Play.Find("Map(Clone)");
        Assert.Equal("GMMap", map.tag);
        // The map piece is given to the joiner's connection, id 1, and its owner is that player's
        // object.
        Assert.Equal(1, map.GetComponent<NetworkIdentity>().connectionToClient.connectionId);
        Assert.Equal(Play.Get<NetworkIdentity>("Player_1"), map.GetComponent<TokenController>().owner);
    }
}
