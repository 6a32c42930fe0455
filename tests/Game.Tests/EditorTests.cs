/*
 * Drives the level editor scene through Harness commands and checks the board, the card stacking
 * rules, the editor modes and the level files it writes. Each test deletes the saved level files,
 * boots EditorScene on a fresh save and creates the board. Dispose leaves the scene, deletes the
 * level files again and writes back the Pack.txt it read, because MakePackage overwrites that
 * file. Tiles are named "x/y", and a suffix "#n" on a scene path addresses the sibling at index n
 * of that name, the first having none.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The level editor scene, driven through the player; it writes its files under Application.dataPath.</summary>
public class EditorTests : IDisposable
{
    /// <summary>
    /// The editor reads and writes Pack.txt and levels/n.txt here, so the tests change the copy
    /// next to the built program.
    /// </summary>
    static readonly string Text = Application.dataPath + "/Data/text/";
    readonly string pack = File.ReadAllText(Text + "Pack.txt");
    readonly EditorSceneHandler editor;

    public EditorTests()
    {
        Harness.FreshSave();
        DeleteLevels();
        Program.Boot("EditorScene");
        editor = UnityEngine.Object.FindObjectOfType<EditorSceneHandler>();
        Harness.Play("click OnClickCreateBoard");
    }

    public void Dispose()
    {
        editor.OnLeaveScene();
        DeleteLevels();
        File.WriteAllText(Text + "Pack.txt", pack);
    }

    static void DeleteLevels()
    {
        foreach (var file in Directory.GetFiles(Text + "levels", "*.txt")) File.Delete(file);
    }

    /// <summary>
    /// Passing true includes inactive cards, so cards hidden by ShowCardInLayer still count; the
    /// tests index the result in placement order.
    /// </summary>
    static EPrefab.Card[] Cards() => UnityEngine.Object.FindObjectOfType<EditorSceneHandler>().GetComponentsInChildren<EPrefab.Card>(true);
    /// <summary>
    /// Rounding to 3 places keeps small float drift from failing the array comparisons.
    /// </summary>
    static float[] Xs() => Cards().Select(c => MathF.Round(c.transform.position.x, 3)).ToArray();
    static string Level(int n) => File.ReadAllText(Text + "levels/" + n + ".txt");
    const string Tiles = "tap EditorScene/tileParent/";

    /// <summary>Two cards on layer 0 and one over both on layer 1.</summary>
    static string Stack() => Harness.Play(Tiles + "2/0", Tiles + "4/0", Tiles + "3/1", "show");

    [Fact]
    public void CreateBoardLaysTwoTilesACellEachWay()
    {
        var tiles = UnityEngine.Object.FindObjectsOfType<EPrefab.Tile>();
        // A 20 by 6 grid, so the last tile is 19/5.
        Assert.Equal(20 * 6, tiles.Length);
        Assert.Contains(tiles, t => t.name == "19/5" && t.GetPosition().x == 19 && t.GetPosition().y == 5);
        Assert.Contains("EditorScene/textCardCount: card count : 0", Harness.Play("show"));
    }

    [Fact]
    public void ACardCoversTwoByTwoTilesOneLayerAboveWhatIsUnder()
    {
        // Hovering tile 3/0 highlights the 2x2 area a card would cover, which reaches tile 4/1.
        Assert.Contains("EditorScene/tileParent/4/1/highlight", Harness.Play("hover EditorScene/tileParent/3/0", "show"));
        var shown = Stack();
        Assert.Contains("card count : 3", shown);
        Assert.Contains("Higher Layer : 1", shown);
        var top = Cards()[2];
        // The card tapped at 3/1 sits at x 3, y 1 on layer 1, rests on both layer-0 cards and is
        // the highest card on all four tiles it covers.
        Assert.Equal(new Vector3(3, 1, 1), top.GetIndex());
        Assert.Equal(2, top.GetBottomCardCount());
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<EPrefab.Tile>().Count(t => t.GetHeightestLayerCard() == top));
        // A card at the edge tile 19/0 is not placed, so the count stays 3.
        Assert.Contains("card count : 3", Harness.Play(Tiles + "19/0", "show"));
        // A second card at 2/0 overlaps the first card and the layer-1 card, so it goes to layer 2
        // and counts two cards under it.
        Harness.Play(Tiles + "2/0");
        Assert.Equal(2, Cards()[3].GetIndex().z);
        Assert.Equal(2, Cards()[3].GetBottomCardCount());
    }

    [Fact]
    public void OnlyACardNothingCoversIsRemoved()
    {
        Stack();
        // Right-tapping the first card does nothing while the layer-1 card covers it; removing
        // that card (#2) first lets the first one go, leaving one card on layer 0.
        Assert.Contains("card count : 3", Harness.Play("rtap EditorScene/cardParent/EPrefab.Card", "show"));
        var shown = Harness.Play("rtap EditorScene/cardParent/EPrefab.Card#2", "rtap EditorScene/cardParent/EPrefab.Card", "show");
        Assert.Contains("card count : 1", shown);
        Assert.Contains("Higher Layer : 0", shown);
    }

    [Fact]
    public void NewCardsTakeTheChosenAbility()
    {
        var shown = Harness.Play("click OnClickCardAbility MOVE", Tiles + "0/0", "show");
        Assert.Contains("EditorScene/cardParent/EPrefab.Card/textAbility: MOVE", shown);
        Assert.Equal((int)EditorSceneHandler.CARD_ABILITY.MOVE, Cards()[0].cardAbility);
    }

    [Fact]
    public void CardModeDragsACardAndWithAItsBottomCardsUnlessWHoldsThem()
    {
        Stack();
        Assert.Contains("mode: Transforms cards", Harness.Play("key S", "show"));
        Harness.Play("hover EditorScene/cardParent/EPrefab.Card#2", "mouse 274.2 351", "hold Mouse0", "release Mouse0");
        Assert.Equal(new[] { -14.2f, -12.2f, -12.7f }, Xs());
        // A stays held from here on; W keeps the bottom cards in place, so only the top card
        // moves, from -12.7 to -13.7.
        Harness.Play("mouse 220.2 351", "hold A", "hold W", "hold Mouse0", "release Mouse0", "release W");
        Assert.Equal(new[] { -14.2f, -12.2f, -13.7f }, Xs());
        // With A still held and W released, the same drag moves the top card and both bottom cards
        // together, each by 1.
        Harness.Play("mouse 274.2 351", "hold Mouse0", "release Mouse0");
        Assert.Equal(new[] { -13.2f, -11.2f, -12.7f }, Xs());
    }

    [Fact]
    public void TheWheelChangesTheDrawPileCount()
    {
        // A net two notches up leaves the saved first level with a draw pile of 7.
        Harness.Play("scroll 1", "scroll 1", "scroll 1", "scroll -1", "click OnClickSaveLevel");
        Assert.Contains("\"carddeckcount\":7", Level(1));
    }

    [Fact]
    public void ShowCardInLayerShowsOnlyThatLayer()
    {
        Stack();
        Harness.Play("click ShowCardInLayer");
        // Only the two layer-0 cards stay active; the layer-1 card is hidden.
        Assert.Equal(new[] { true, true, false }, Cards().Select(c => c.gameObject.activeSelf));
    }

    [Fact]
    public void SavedLevelsLoadBackAndStepPrevAndNext()
    {
        Stack();
        Harness.Play("click OnClickSaveLevel", "click OnClickCreateBoard", Tiles + "0/0", "click OnClickSaveLevel");
        // Bottom cards are saved as x,y,layer triples joined by '/'.
        Assert.Contains("\"bottomCards\":\"2,0,0/4,0,0\"", Level(1));

        // Prev from the second level loads the first one back with its three cards; the right-tap
        // there does nothing because that card is covered, and Next loads the one-card second
        // level.
        Assert.Contains("card count : 3", Harness.Play("click OnClickPrevLevel", "show"));
        Assert.Equal(3, Cards().Length);
        Assert.Contains("card count : 3", Harness.Play("rtap EditorScene/cardParent/EPrefab.Card", "show"));
        Assert.Contains("card count : 1", Harness.Play("click OnClickNextLevel", "show"));
        Assert.Single(Cards());
    }

    [Fact]
    public void MakePackageGathersTheLevelFilesIntoPacksFromPackInfo()
    {
        Harness.Play(Tiles + "0/0", "click OnClickSaveLevel", "click OnClickCreateBoard", "click OnClickSaveLevel", "click MakePackage");
        // The two saved levels go into pack 0 with indices 0 and 1, the cost of 50 coming from the
        // pack info; pack 1 gets no levels.
        var packs = JsonFx.Json.JsonReader.Deserialize<Data.Pack[]>(File.ReadAllText(Text + "Pack.txt"));
        Assert.Equal(16, packs.Length);
        Assert.Equal(new[] { 0, 1 }, packs[0].levels.Select(l => l.levelIndex));
        Assert.Equal(50, packs[0].levels[1].levelCost);
        Assert.Single(packs[0].levels[0].cards);
        Assert.Empty(packs[1].levels);
    }

    [Fact]
    public void ChangeLevelInfoRewritesTheLevelsFromInfoTxt()
    {
        Harness.Play("click OnClickSaveLevel", "click OnClickCreateBoard", "click OnClickSaveLevel", "click ChangeLevelInfo");
        foreach (var n in new[] { 1, 2 })
        {
            // Both level files take the time and draw pile count given by the info file.
            Assert.Contains("\"levelTime\":120", Level(n));
            Assert.Contains("\"carddeckcount\":10", Level(n));
        }
    }

    [Fact]
    public void PlayGameOpensThePlaySceneWithTheLevel()
    {
        Stack();
        // After 3 seconds the play scene has dealt the three saved cards as Card, Card#1 and
        // Card#2, and no fourth exists.
        var shown = Harness.Play("click OnClickSaveLevel", "click OnClickPlayGame", "wait 3", "show");
        Assert.Contains("== PlayScene", shown);
        Assert.Contains("CardHandler/Card#2/img_card", shown);
        Assert.DoesNotContain("CardHandler/Card#3", shown);
    }
}
