/*
 * Runs one game round. Start builds a 3x4 grid wired to GridClick, and OnStartGameClick loads the
 * lives and shows the first step. Play alternates between SHOW_SEQUENCE, driven by GridManager,
 * and PLAYER_INPUT, where GridClick checks each click against the current player's location in the
 * expected step. A full correct replay extends the sequence by one step and passes the turn. A
 * miss costs a life and replays from the start. Running out of steps or lives ends in GAME_OVER
 * with the win or lose screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InGameManager : MonoBehaviour {

    [SerializeField]
    int lifes;

    public GameObject dogsRoot;

    public GameObject winScreen;
    public GameObject loseScreen;

    public GridManager gridManager;

    public Image targetColorImage;

    public Color[] targetColors;

    int targetStepIndex;
    int currentStepIndexToClick;

    StageSettings.SequenceData.SequenceStep currentStepToClick;

    static InGameManager _instance;
    public static InGameManager instance {
        get {
            return _instance;
        }
    }

    public enum GameState {
        START,
        PAUSE,
        SHOW_SEQUENCE,
        PLAYER_INPUT,
        GAME_OVER
    }
    public GameState gameState {get;private set;}

    void Awake()
    {
        // The singleton is set in Awake so GridManager's Update and the click callbacks can reach
        // it once scenes start.
        _instance = this;
        gameState = GameState.START;
    }

    protected virtual void Start()
    {
        gridManager.Setup(3, 4, GridClick);
    }

    void LateUpdate()
    {
        // Each frame the indicator takes the colour at the current player's index; if no colour
        // exists at that index, it keeps its last colour.
        for (int i = 0; i < targetColors.Length; i++)
        {
            if (i == InGameSettings.instance.playerIndex)
                targetColorImage.color = targetColors[i];
        }
    }

    public void OnStartGameClick()
    {
        lifes = InGameSettings.instance.currentStage.lifes;
        targetStepIndex = 0;
        ResetAndShowCurrentSteps();
    }

    public void OnRestartClick()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void OnGameOverClick()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void OnFinishShowSequence()
    {
        gameState = GameState.PLAYER_INPUT;
    }

    public virtual void GridClick(int line, int column)
    {
        if (gameState != GameState.PLAYER_INPUT)
            return;

        // Each step holds one location per player, so the player's index picks which cell is
        // expected of them.
        var destinationLocation = currentStepToClick.simultaneousLocation[InGameSettings.instance.playerIndex];

        if (destinationLocation.line == line && destinationLocation.column == column)
        {
            print("Acertou step");
            gridManager.gridElements[destinationLocation.line, destinationLocation.column].Right(InGameSettings.instance.playerIndex);

            currentStepIndexToClick++;

            // Passing targetStepIndex means the whole shown prefix was replayed: with a target of
            // 1, steps 0 and 1 must both be clicked before the sequence grows.
            if (currentStepIndexToClick > targetStepIndex)
            {
                targetStepIndex++;

                if (targetStepIndex >= InGameSettings.instance.currentStage.sequence.steps.Count)
                {
                    print("ganhou!!!");
                    gameState = GameState.GAME_OVER;
                    winScreen.SetActive(true);
                }
                else
                {
                    AllDogHowl();
                    ResetAndShowCurrentSteps();

                    // The player count comes from the first step's location count. The turn wraps,
                    // so with 2 players, index 1 goes back to 0.
                    var playersCount = InGameSettings.instance.currentStage.sequence.steps[0].simultaneousLocation.Count;
                    if (InGameSettings.instance.playerIndex + 1 >= playersCount)
                    {
                        InGameSettings.instance.playerIndex = 0;
                    }
                    else
                    {
                        InGameSettings.instance.playerIndex++;
                    }

                }

            }
            else
            {
                currentStepToClick = InGameSettings.instance.currentStage.sequence.steps[currentStepIndexToClick];
            }

            

        }
        else
        {
            print("Errou step");
            gridManager.gridElements[line, column].Wrong();
            // A wrong click restarts the replay of the same prefix rather than continuing from the
            // failed step.
            lifes--;
            DeadOneDog();

            if (lifes > 0)
            {
                ResetAndShowCurrentSteps();
            }
            else
            {
                gameState = GameState.GAME_OVER;
                loseScreen.SetActive(true);
            }
        }
    }

    void ResetAndShowCurrentSteps()
    {
        currentStepIndexToClick = 0;
        currentStepToClick = InGameSettings.instance.currentStage.sequence.steps[currentStepIndexToClick];
        gameState = GameState.SHOW_SEQUENCE;

        gridManager.StartShowSequence(targetStepIndex);
    }

    void DeadOneDog()
    {
        // Marks only the first living dog animator among the children as dead, one dog per lost
        // life.
        for (int i = 0; i < dogsRoot.transform.childCount; i++)
        {
            var doggy = dogsRoot.transform.GetChild(i).GetComponent<Animator>();
            if (doggy != null && !doggy.GetBool("dead"))
            {
                doggy.SetBool("dead", true);
                break;
            }
        }
    }

    void AllDogHowl()
    {
        for (int i = 0; i < dogsRoot.transform.childCount; i++)
        {
            var doggy = dogsRoot.transform.GetChild(i).GetComponent<Animator>();
            if (doggy != null && !doggy.GetBool("dead"))
            {
                doggy.SetTrigger("howl");
            }
        }
    }

}
