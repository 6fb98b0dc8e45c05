/*
 * Builds the cell grid and plays back the current stage's sequence. Setup clones a template cell
 * lines*columns times and routes each click to the callback as (line, column). StartShowSequence
 * arms playback. While InGameManager is in SHOW_SEQUENCE, Update highlights one step per
 * waitShowTime interval, and after the step past targetStepIndex it hands control back through
 * OnFinishShowSequence.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridManager : MonoBehaviour {

    public delegate void ElementClickCallback(int line, int column);

    public GridLayoutGroup grid;
    public GridElement elementModel;

    public GridElement[,] gridElements;

    int lines;
    int columns;

    StageSettings.SequenceData.SequenceStep currentStep;
    int currentStepIndex;
    int targetStepIndex;

    float currentShowStepTimer;

    public void Setup(int lines, int columns, ElementClickCallback callback)
    {
        // For random stages, a freshly generated sequence replaces the stored steps before any of
        // it is shown.
        if (InGameSettings.instance.currentStage.isRandom)
            InGameSettings.instance.currentStage.RandomSteps();

        this.lines = lines;
        this.columns = columns;

        // The layout's fixed count must match the grid shape so that cells placed in instantiation
        // order line up with the (line, column) they are registered under.
        if (grid.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
            grid.constraintCount = this.columns;

        if (grid.constraint == GridLayoutGroup.Constraint.FixedRowCount)
            grid.constraintCount = this.lines;

        gridElements = new GridElement[lines, columns];

        var max = lines * columns;

        for (int i = 0; i < max; i++)
        {
            var newElement = Instantiate(elementModel.gameObject);
            newElement.transform.SetParent(elementModel.transform.parent);
            newElement.transform.localScale = Vector3.one;
            newElement.transform.localPosition = Vector3.zero;
            newElement.SetActive(true);

            var lineCallback = i / columns;
            var columnCallback = i - columns * lineCallback;

            print("l: " + lineCallback + " --- c: " + columnCallback);

            gridElements[lineCallback, columnCallback] = newElement.GetComponent<GridElement>();
            gridElements[lineCallback, columnCallback].Setup(i);

            newElement.GetComponent<GridElement>().button.onClick.AddListener(() =>
            {
                callback(lineCallback, columnCallback);
            });
        }

        // The template stays hidden; only the clones take part in play.
        elementModel.gameObject.SetActive(false);
    }

    public void StartShowSequence(int targetStepIndex)
    {
        this.targetStepIndex = targetStepIndex;
        currentStepIndex = 0;
        currentShowStepTimer = 0;
        currentStep = InGameSettings.instance.currentStage.sequence.steps[0];
    }

    void ShowNextStep()
    {
        currentShowStepTimer = 0;
        currentStepIndex ++;

        if (currentStepIndex < InGameSettings.instance.currentStage.sequence.steps.Count)
            currentStep = InGameSettings.instance.currentStage.sequence.steps[currentStepIndex];

        // Once the index passes targetStepIndex, targetStepIndex+1 steps have been shown. With a
        // target of 2, steps 0, 1 and 2 play, and the handoff happens on the third call.
        if (currentStepIndex > targetStepIndex)
            InGameManager.instance.OnFinishShowSequence();

    }

    void Update()
    {
        if (InGameManager.instance.gameState == InGameManager.GameState.SHOW_SEQUENCE)
        {
            if ( (currentShowStepTimer += Time.deltaTime) >= InGameSettings.instance.currentStage.waitShowTime)
            {
                for (int i = 0; i < currentStep.simultaneousLocation.Count; i++)
                {
                    var location = currentStep.simultaneousLocation[i];
                    gridElements[location.line, location.column].HighLight(i);
                }

                currentShowStepTimer = 0;
                ShowNextStep();
            }
        }
        
    }

}
