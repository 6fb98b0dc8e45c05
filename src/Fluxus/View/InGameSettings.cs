/*
 * Holds the chosen mode, difficulty, current stage and player turn across scene loads. instance
 * returns an existing component or creates a temporary object, and Awake destroys any later
 * duplicate so one copy survives. Assigning difficulty is what picks currentStage from the
 * serialized stages.
 */
using UnityEngine;

public class InGameSettings : MonoBehaviour {
    
    public enum GameDifficulty {
        EASY,
        MEDIUM,
        HARD
    }

    public enum GameMode {
        SINGLE,
        MULTIPLAYER
    }

    [System.Serializable]
    public class DifficultyStages
    {
        public StageSettings easy;
        public StageSettings medium;
        public StageSettings hard;
    }

    static InGameSettings _instance;
    public static InGameSettings instance {
        get {
            // The lookup order is the cached reference, then any InGameSettings in the loaded
            // scenes, then a new object, so the getter never returns null.
            if (_instance == null)
                _instance = FindObjectOfType<InGameSettings>();

            if (_instance == null)
            {
                GameObject go = new GameObject ("[TEMP]In Game Settings");
                _instance = go.AddComponent<InGameSettings>();
            }
                

            return _instance;
        }
    }

    public GameMode gameMode;

    GameDifficulty _difficulty;
    public GameDifficulty difficulty {
        get {
            return _difficulty;
        }
        set {
            _difficulty = value;
            switch (_difficulty)
            {
                case GameDifficulty.EASY:
                currentStage = stages.easy;
                break;

                case GameDifficulty.MEDIUM:
                currentStage = stages.medium;
                break;

                case GameDifficulty.HARD:
                currentStage = stages.hard;
                break;
            }
        }
    }

    [SerializeField]
    DifficultyStages stages;

    public StageSettings currentStage;

    public int playerIndex;

    void Awake()
    {
        // Any copy that wakes while an instance is already registered removes its whole game
        // object, so the settings carried over from earlier scenes survive.
        if (_instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        _instance = this;
    }

}
