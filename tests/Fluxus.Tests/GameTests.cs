/*
 * Plays the game through the example program as a player would. Each test starts from a freshly
 * loaded main menu, clicks buttons by name through Program.Run, moves time on with wait commands
 * and reads the game's static instances and grid to check the outcome. Helpers find the cell a
 * sequence step lights for a player, shifted one column to make a wrong click, and play whole
 * rounds once the show phase is over.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static InGameManager.GameState;
using static InGameSettings.GameMode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the game as the start joins it: the example's scenes, buttons clicked by name.
public class GameTests
{
    public GameTests() => Program.Load();

    static InGameSettings Settings => InGameSettings.instance;
    static InGameManager Manager => InGameManager.instance;
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// A shift of 1 gives the next cell to the right, wrapping at column 4, so a step at column 3
    /// gives column 0. That cell is never the right one.
    /// </summary>
    static GridElement Cell(int step, int player, int shift = 0)
    {
        var location = Settings.currentStage.sequence.steps[step].simultaneousLocation[player];
        return Manager.gridManager.gridElements[location.line, (location.column + shift) % 4];
    }

    static bool Dog(int index, string parameter) => Manager.dogsRoot.transform.GetChild(index).GetComponent<Animator>().GetBool(parameter);

    static void Wait(float seconds) => Program.Run(System.FormattableString.Invariant($"wait {seconds}"));

    /// <summary>
    /// Waits in 0.1 s frames while the sequence shows, then clicks the right cells of steps 0 to
    /// round with no frame between clicks. Round -1 only waits, leaving the game ready for a first
    /// click.
    /// </summary>
    static void PlayRound(int round)
    {
        while (Manager.gameState == SHOW_SEQUENCE)
            Wait(0.1f);
        for (int step = 0; step <= round; step++)
            Cell(step, Settings.playerIndex).button.onClick.Invoke();
    }

    // Wrong first clicks of the round: the cell beside the right one. Three lose a game.
    static void ClickWrong(int times = 3)
    {
        for (int i = 0; i < times; i++)
        {
            // Waiting out the show first makes the wrong click land during input rather than be
            // ignored.
            PlayRound(-1);
            Cell(0, Settings.playerIndex, 1).button.onClick.Invoke();
        }
    }

    [Theory]
    [InlineData("SoloEasy", "Easy")]
    [InlineData("SoloMedium", "Medium")]
    [InlineData("SoloHard", "Hard")]
    public void SoloGamePlaysTheStageOfItsDifficulty(string button, string stage)
    {
        Program.Run(button);
        Assert.Equal("Ingame", Scene);
        Assert.Equal(stage, Settings.currentStage.gameObject.name);
        Assert.All(Settings.currentStage.sequence.steps, step => Assert.Single(step.simultaneousLocation));
    }

    [Fact]
    public void MultiplayerStepLightsOneCellPerPlayerTheTargetColourPassesAndASoloGameAfterStartsAtPlayerZero()
    {
        Program.Run("MultiplayerEasy");
        Program.Run("Start");
        PlayRound(-1);
        // Each player has a cell in the step, lit in that player's colour: red for player 0, blue
        // for player 1.
        Assert.Equal(Cell(0, 0).simultaneosHighLightColors[0], Cell(0, 0).button.image.color);
        Assert.Equal(Cell(0, 1).simultaneosHighLightColors[1], Cell(0, 1).button.image.color);
        PlayRound(0);
        // One frame after a completed round the turn has passed, so the target shows player 1's
        // colour.
        Wait(0.1f);
        Assert.Equal(Manager.targetColors[1], Manager.targetColorImage.color);
        ClickWrong();
        // The multiplayer game ended with player 1 to play, so the solo game after it must start
        // again at player 0.
        Program.Run("MainMenu");
        Program.Run("SoloEasy");
        Program.Run("Start");
        PlayRound(0);
        Assert.Equal(0, Settings.playerIndex);
    }

    [Fact]
    public void CreditsAndBackToTheMainMenu()
    {
        Program.Run("Credits");
        Assert.Equal("Credits", Scene);
        Program.Run("MainMenu");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        var quit = false;
        Application.quitting += () => quit = true;
        Program.Run("Quit");
        Assert.True(quit);
    }

    [Fact]
    public void EachElementHasItsSpriteAndReportsOnlyItsOwnCell()
    {
        Program.Run("SoloEasy");
        var clicks = new List<(int, int)>();
        // Setup runs again with a 3 by 4 grid and a callback that records each click's line and
        // column.
        Manager.gridManager.Setup(3, 4, (line, column) => clicks.Add((line, column)));
        for (int line = 0; line < 3; line++)
            for (int column = 0; column < 4; column++)
            {
                var element = Manager.gridManager.gridElements[line, column];
                Assert.Same(element.itemSprites[line * 4 + column], element.itemImage.sprite);
                clicks.Clear();
                element.button.onClick.Invoke();
                Assert.Equal(new[] { (line, column) }, clicks);
            }
    }

    [Fact]
    public void RandomStepsDrawDistinctCellsOnePerPlayer()
    {
        Program.Run("SoloEasy");
        var stage = Settings.currentStage;
        // Twelve cells on a 3 by 4 grid means a multiplayer step must use each cell once, so a
        // repeated or out-of-range cell shows as fewer than 12 distinct cells.
        stage.simultaneous_onRandom = 12;
        foreach (var mode in new[] { SINGLE, MULTIPLAYER })
        {
            Settings.gameMode = mode;
            stage.RandomSteps();
            Assert.Equal(stage.totalSteps_onRandom, stage.sequence.steps.Count);
            foreach (var step in stage.sequence.steps)
            {
                var cells = step.simultaneousLocation.Where(l => l.line is >= 0 and < 3 && l.column is >= 0 and < 4).Select(l => l.line * 4 + l.column);
                Assert.Equal(mode == SINGLE ? 1 : 12, cells.Distinct().Count());
            }
        }
    }

    [Fact]
    public void StartShowsTheSequenceIgnoringClicksThenTakesInput()
    {
        Program.Run("SoloEasy");
        Program.Run("Start");
        // A click during the show must change nothing, so no dog dies from it.
        Cell(0, 0, 1).button.onClick.Invoke();
        // With Easy's 1 s wait, 9 frames leave the first cell unlit and the tenth lights it.
        Wait(Settings.currentStage.waitShowTime - 0.1f);
        Assert.Equal(Color.white, Cell(0, 0).button.image.color);
        Assert.False(Dog(0, "dead"));
        Wait(0.1f);
        Assert.Equal(Cell(0, 0).simultaneosHighLightColors[0], Cell(0, 0).button.image.color);
        Assert.Equal(PLAYER_INPUT, Manager.gameState);
    }

    [Fact]
    public void RightClicksLightTheElementHowlAndTheLastRoundWins()
    {
        Program.Run("SoloEasy");
        Program.Run("Start");
        PlayRound(-1);
        Wait(0.6f);
        PlayRound(0);
        Assert.Equal(Cell(0, 0).simultaneosHighLightColors[0], Cell(0, 0).button.image.color);
        Assert.True(Dog(0, "howl"));
        // After 1.9 s more with Easy's 1 s wait, the second round's sequence is still being shown.
        Wait(2 * Settings.currentStage.waitShowTime - 0.1f);
        Assert.Equal(SHOW_SEQUENCE, Manager.gameState);
        PlayRound(1);
        // Easy has 3 steps, so round 2 is the last, and completing it wins.
        PlayRound(2);
        Assert.True(Manager.winScreen.activeSelf);
    }

    [Fact]
    public void WrongClickShakesCostsALifeAndNoLivesLeftLoses()
    {
        Program.Run("SoloEasy");
        Program.Run("Start");
        ClickWrong(1);
        // The shake leaves the wrong cell turned, and wrong clicks kill the dogs in order, first
        // dog first.
        Assert.NotEqual(Vector3.zero, Cell(0, 0, 1).transform.eulerAngles);
        Assert.True(Dog(0, "dead"));
        Assert.False(Dog(1, "dead"));
        Assert.Equal(SHOW_SEQUENCE, Manager.gameState);
        // Two more wrong clicks use up Easy's 3 lives.
        ClickWrong(2);
        Assert.True(Manager.loseScreen.activeSelf);
    }

    [Fact]
    public void RestartPlaysTheSameStageAgainAndMainMenuGoesBack()
    {
        Program.Run("SoloMedium");
        Program.Run("Start");
        ClickWrong();
        Program.Run("Restart");
        Assert.Equal(START, Manager.gameState);
        Assert.Equal("Medium", Settings.currentStage.gameObject.name);
        Program.Run("Start");
        ClickWrong();
        Program.Run("MainMenu");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void MainMenuKeepsTheFirstSettingsAndDropsTheNewOne()
    {
        // This is the settings object the first Load made. Going back to the main menu builds
        // another, which must be dropped so that this one stays the only one and takes the new
        // mode.
        var first = Object.FindObjectOfType<InGameSettings>();
        Program.Run("Credits");
        Program.Run("MainMenu");
        Program.Run("MultiplayerHard");
        Assert.Same(first, Object.FindObjectsOfType<InGameSettings>().Single());
        Assert.Equal(MULTIPLAYER, first.gameMode);
    }

}
