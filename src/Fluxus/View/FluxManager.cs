/*
 * Menu button handlers. The six mode-and-difficulty entries all go through GameSetup, which writes
 * the choice into the persistent InGameSettings singleton before the in-game scene loads, so the
 * next scene reads it from there.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FluxManager : MonoBehaviour {

    public void SoloEasy() {
        GameSetup(InGameSettings.GameMode.SINGLE, InGameSettings.GameDifficulty.EASY);
    }

    public void SoloMedium()
    {
        GameSetup(InGameSettings.GameMode.SINGLE, InGameSettings.GameDifficulty.MEDIUM);
    }

    public void SoloHard()
    {
        GameSetup(InGameSettings.GameMode.SINGLE, InGameSettings.GameDifficulty.HARD);
    }

    public void MultiplayerEasy()
    {
        GameSetup(InGameSettings.GameMode.MULTIPLAYER, InGameSettings.GameDifficulty.EASY);
    }

    public void MultiplayerMedium()
    {
        GameSetup(InGameSettings.GameMode.MULTIPLAYER, InGameSettings.GameDifficulty.MEDIUM);
    }

    public void MultiplayerHard()
    {
        GameSetup(InGameSettings.GameMode.MULTIPLAYER, InGameSettings.GameDifficulty.HARD);
    }

    /// <summary>
    /// Setting difficulty before the load matters because its setter picks currentStage.
    /// playerIndex is reset to 0 so every game starts on the first player's turn.
    /// </summary>
    public void GameSetup(InGameSettings.GameMode mode, InGameSettings.GameDifficulty difficulty)
    {
        InGameSettings.instance.gameMode = mode;
        InGameSettings.instance.difficulty = difficulty;
        InGameSettings.instance.playerIndex = 0;
        SceneManager.LoadScene("Ingame");
    }

    public void Credits()
    {
        SceneManager.LoadScene("Credits");
    }

    public void MainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void Quit()
    {
        Application.Quit();
    }

}
