/*
 * Per-difficulty tuning: lives, a show interval, and a step sequence that can be authored or
 * generated. RandomSteps replaces the sequence with totalSteps_onRandom steps, each picking
 * distinct cells from a fixed 3x4 board. Single-player mode always picks one cell per step, while
 * multiplayer picks simultaneous_onRandom.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageSettings : MonoBehaviour {

    public int lifes;
    public int time;

    /// <summary>
    /// Seconds between highlighted steps during playback, compared against accumulated
    /// Time.deltaTime.
    /// </summary>
    public float waitShowTime;

    public bool isRandom = true;

    public int totalSteps_onRandom = 1;
    public int simultaneous_onRandom = 1;

    [System.Serializable]
    public class SequenceData
    {
        [System.Serializable]
        public class SequenceStep
        {
            [System.Serializable]  
            public class Location {
                public int line;
                public int column;
            }

            /// <summary>
            /// One entry per player; InGameManager indexes this list by playerIndex.
            /// </summary>
            public List<Location> simultaneousLocation;
        }

        public List<SequenceStep> steps = new List<SequenceStep>();
    }

    public SequenceData sequence;

    public void RandomSteps()
    {
        List<SequenceData.SequenceStep> newSteps = new List<SequenceData.SequenceStep>();

        for (int i = 0; i < totalSteps_onRandom; i++)
        {
            Dictionary<int, SequenceData.SequenceStep.Location> dic_NumberLocation = new Dictionary<int, SequenceData.SequenceStep.Location>();
            
            List<int> availablePositions = new List<int>();

            int j = 0;
            // These 3x4 bounds must match the grid size InGameManager passes to GridManager.Setup;
            // cells are numbered row-major from 0 to 11.
            for (int l = 0; l < 3; l++)
            {
                for (int c = 0; c < 4; c++)
                {
                    var location = new SequenceData.SequenceStep.Location();
                    location.line = l;
                    location.column = c;

                    dic_NumberLocation.Add(j, location);
                    availablePositions.Add(j);

                    j++;
                }
            }

            var newSimultaneos = new List<SequenceData.SequenceStep.Location>();
            var simultaneous = InGameSettings.instance.gameMode == InGameSettings.GameMode.SINGLE ? 1 : simultaneous_onRandom;

            for (int s = 0; s < simultaneous; s++)
            {
                // Removing the drawn number keeps locations within one step from repeating, though
                // consecutive steps may reuse a cell.
                var randomNumber = Random.Range(0, availablePositions.Count);
                var location = dic_NumberLocation[availablePositions[randomNumber]];
                newSimultaneos.Add(location);

                availablePositions.RemoveAt(randomNumber);
            }

            var newStep = new SequenceData.SequenceStep();
            newStep.simultaneousLocation = newSimultaneos;
            newSteps.Add(newStep);
        }

        sequence.steps = newSteps;
    }

}
