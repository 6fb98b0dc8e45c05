// The game's start, doing the engine's part: it builds the scenes in code as a scene file would hold
// them, runs frames, prints the screen as text and takes the player's commands on standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Main, Load and Run drive the engine's static Engine class. Every change the player can see is
/// printed through Print, which compares against lastScreen.
/// </summary>
public static class Program
{
    /// <summary>
    /// The screen text Print wrote last. A frame whose text matches it prints nothing, so a long
    /// wait prints only the frames where something changed.
    /// </summary>
    static string lastScreen;

    public static void Main()
    {
        var quit = false;
        // The menu's Quit button raises this event. The loop checks the flag before reading the
        // next line, so the command that quit is the last one run.
        Application.quitting += () => quit = true;
        Load();
        string command;
        while (!quit && (command = Console.ReadLine()) != null)
            Run(command);
    }

    public static void Load()
    {
        // The scenes are in build order, so index 0 is MainMenu. Reset first destroys every object
        // left from an earlier Load, which lets each test call Load again.
        Engine.Reset(("MainMenu", MainMenuScene), ("Ingame", IngameScene), ("Credits", CreditsScene));
        // LoadScene only records the index. The scene's builder runs inside the next Frame, which
        // also calls Start on the new behaviours, so this zero-second frame must come before the
        // first Print.
        SceneManager.LoadScene(0);
        Engine.Frame(0);
        Print();
    }

    // "wait S" runs frames of 0.1 s for S seconds, "cell L C" clicks a grid element, anything else a button.
    public static void Run(string command)
    {
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float seconds;
        if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            // The frame count rounds seconds × 10. For example, wait 1 gives 10 frames, wait 0.25
            // gives 2 (Math.Round takes 2.5 to the even 2), and wait 0.04 gives none. Each frame
            // prints.
            for (int i = 0; i < Math.Round(seconds * 10); i++)
            {
                Engine.Frame(0.1f);
                Print();
            }
            return;
        }
        // Three words starting with "cell" click that grid cell, and a bad index gives null and
        // the message below. Anything else matches the whole trimmed line against button names,
        // first found first. Only buttons under active objects are found, so a hidden end screen's
        // buttons can't be clicked.
        var button = words.Length == 3 && words[0] == "cell" ? Element(words[1], words[2])?.button : Buttons().FirstOrDefault(b => b.gameObject.name == command.Trim());
        if (button == null)
        {
            Console.WriteLine("no button or cell: " + command);
            return;
        }
        // The zero-length frame lets a scene change asked for by the click take place, and runs
        // Start and Update before the screen is printed.
        button.onClick.Invoke();
        Engine.Frame(0);
        Print();
    }

    /// <summary>
    /// The result is null when there is no grid, when a word is not an integer, or when either
    /// index falls outside the array's bounds.
    /// </summary>
    static GridElement Element(string line, string column)
    {
        var elements = Object.FindObjectOfType<GridManager>()?.gridElements;
        int l, c;
        return elements != null && int.TryParse(line, out l) && int.TryParse(column, out c) && l >= 0 && c >= 0 && l < elements.GetLength(0) && c < elements.GetLength(1) ? elements[l, c] : null;
    }

    /// <summary>
    /// Grid cells carry a Button too. They are left out so they neither show in the button list nor
    /// match a typed name.
    /// </summary>
    static Button[] Buttons() => Object.FindObjectsOfType<Button>().Where(b => b.GetComponent<GridElement>() == null).ToArray();

    /// <summary>
    /// The scene name and button names come first. In game, the state, the turn, one row per grid
    /// line, the living dogs and any end banner follow. The turn is the index of the target image's
    /// colour in targetColors, or -1 when none matches.
    /// </summary>
    static void Print()
    {
        var screen = new StringBuilder("[" + SceneManager.GetActiveScene().name + "] " + string.Join(" ", Buttons().Select(b => b.gameObject.name)) + "\n");
        var manager = Object.FindObjectOfType<InGameManager>();
        if (manager != null)
        {
            screen.Append("state " + manager.gameState + ", turn " + Array.IndexOf(manager.targetColors, manager.targetColorImage.color) + "\n");
            var elements = manager.gridManager.gridElements;
            for (int line = 0; line < elements.GetLength(0); line++)
            {
                for (int column = 0; column < elements.GetLength(1); column++)
                    screen.Append(" " + Cell(elements[line, column]));
                screen.Append("\n");
            }
            var dogs = manager.dogsRoot.transform;
            // A dog counts as alive until its Animator's dead flag is set. A flag never set reads
            // false.
            screen.Append("dogs alive: " + Enumerable.Range(0, dogs.childCount).Count(i => !dogs.GetChild(i).GetComponent<Animator>().GetBool("dead")) + "\n");
            if (manager.winScreen.activeSelf)
                screen.Append("*** YOU WIN ***\n");
            if (manager.loseScreen.activeSelf)
                screen.Append("*** YOU LOSE ***\n");
        }
        if (screen.ToString() != lastScreen)
            Console.Write(lastScreen = screen.ToString());
    }

    // The index of the highlight colour while lit, x while shaken, . otherwise.
    static string Cell(GridElement element)
    {
        // A shake leaves the element turned, so any rotation other than zero shows as x before the
        // colour is checked.
        if (element.transform.eulerAngles != Vector3.zero)
            return "x";
        if (element.button.image.color == Color.white)
            return ".";
        // With the two colours built in IngameScene, a red cell prints 0 and a blue one 1. A
        // colour not in the list prints -1.
        return Array.IndexOf(element.simultaneosHighLightColors, element.button.image.color).ToString();
    }

    static void MainMenuScene()
    {
        var settings = new GameObject("InGameSettings");
        var stages = new InGameSettings.DifficultyStages
        {
            easy = Stage(settings, "Easy", 3, 1f),
            medium = Stage(settings, "Medium", 5, 0.8f),
            hard = Stage(settings, "Hard", 8, 0.6f)
        };
        // The stages field is non-public, so reflection writes it. AddComponent has already run
        // any Awake of InGameSettings by then, so that Awake sees no stages.
        typeof(InGameSettings).GetField("stages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings.AddComponent<InGameSettings>(), stages);
        Menu("SoloEasy", "SoloMedium", "SoloHard", "MultiplayerEasy", "MultiplayerMedium", "MultiplayerHard", "Credits", "Quit");
    }

    /// <summary>
    /// Each stage gives 3 lives, the show wait in seconds, the number of random steps and 2
    /// simultaneous cells per random step, with an empty SequenceData.
    /// </summary>
    static StageSettings Stage(GameObject settings, string name, int steps, float waitShowTime)
    {
        var stage = new GameObject(name).AddComponent<StageSettings>();
        stage.transform.SetParent(settings.transform);
        stage.lifes = 3;
        stage.waitShowTime = waitShowTime;
        stage.totalSteps_onRandom = steps;
        stage.simultaneous_onRandom = 2;
        stage.sequence = new StageSettings.SequenceData();
        return stage;
    }

    static void CreditsScene()
    {
        Menu("MainMenu");
    }

    // A FluxManager, and a button for each entry that calls the FluxManager method of the same name.
    static void Menu(params string[] entries)
    {
        // Each entry must name an instance method of FluxManager taking no arguments and returning
        // void, or CreateDelegate throws while the scene is built.
        var flux = new GameObject("FluxManager").AddComponent<FluxManager>();
        foreach (var entry in entries)
            AddButton(entry, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), flux, entry));
    }

    /// <summary>
    /// The grid gets a single model Element with a button, its image and a child Item image. Red
    /// and blue serve both as highlight colours and as target colours, and three dogs and the Start
    /// button follow.
    /// </summary>
    static void IngameScene()
    {
        var colors = new[] { new Color(1, 0, 0), new Color(0, 0, 1) };
        var manager = new GameObject("InGameManager").AddComponent<InGameManager>();
        var grid = manager.gridManager = new GameObject("Grid").AddComponent<GridManager>();
        grid.grid = grid.gameObject.AddComponent<GridLayoutGroup>();
        grid.grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        var element = grid.elementModel = new GameObject("Element").AddComponent<GridElement>();
        element.transform.SetParent(grid.transform);
        element.button = element.gameObject.AddComponent<Button>();
        element.button.image = element.gameObject.AddComponent<Image>();
        element.itemImage = new GameObject("Item").AddComponent<Image>();
        element.itemImage.transform.SetParent(element.transform);
        element.simultaneosHighLightColors = colors;
        // Twelve distinct sprites. The tests expect cell (line, column) of a 3 by 4 grid to show
        // sprite line × 4 + column, so cell (2, 3) shows sprite 11.
        element.itemSprites = Enumerable.Range(0, 12).Select(i => new Sprite()).ToArray();
        manager.targetColorImage = new GameObject("TargetColor").AddComponent<Image>();
        manager.targetColors = colors;
        manager.dogsRoot = new GameObject("Dogs");
        for (int i = 1; i <= 3; i++)
            new GameObject("Dog " + i).AddComponent<Animator>().transform.SetParent(manager.dogsRoot.transform);
        AddButton("Start", manager.OnStartGameClick);
        manager.winScreen = EndScreen("WinScreen", manager);
        manager.loseScreen = EndScreen("LoseScreen", manager);
    }

    /// <summary>
    /// The screen starts inactive, so its Restart and MainMenu buttons stay out of
    /// FindObjectsOfType, and out of Run and Print, until the game activates it.
    /// </summary>
    static GameObject EndScreen(string name, InGameManager manager)
    {
        var screen = new GameObject(name);
        AddButton("Restart", manager.OnRestartClick).transform.SetParent(screen.transform);
        AddButton("MainMenu", manager.OnGameOverClick).transform.SetParent(screen.transform);
        screen.SetActive(false);
        return screen;
    }

    /// <summary>
    /// A bare button at the scene root with no image. Its GameObject name is what the player types.
    /// </summary>
    static Button AddButton(string name, UnityAction action)
    {
        var button = new GameObject(name).AddComponent<Button>();
        button.onClick.AddListener(action);
        return button;
    }
}
