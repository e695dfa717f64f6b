using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The host's part, on the stand-in engine: builds the scene in code, presses the editor's buttons,
/// then plays it, feeding the devices as a player would and printing what happens.
/// Run from the repository root: dotnet run --project example
/// </summary>
public static class Program
{
    const int CAR_LAYER = 3;
    const int GROUND_LAYER = 8;

    static readonly HashSet<object> seenCars = new HashSet<object>();
    static readonly HashSet<object> seenNpcs = new HashSet<object>();
    static GameObject player, cam, canvas, carGenerator, npcGenerator, textCar, pedestrian;

    public static void Main()
    {
        // Seeded before any object exists, so every use of UnityEngine.Random in the run draws the
        // same sequence each time.
        UnityEngine.Random.InitState(3);
        GameObject streets = Editor();
        Play(streets);
    }

    /// <summary>
    /// The parent is set before the position, so x, y and z are world coordinates, not offsets from
    /// the parent; a null parent leaves the object at the root.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent?.transform);
        gameObject.transform.position = new Vector3(x, y, z);
        return gameObject;
    }

    static void Section(GameObject direction, float startX, float startZ, float endX, float endZ)
    {
        // The number comes from childCount before the new section is added, so the first section
        // under a direction is Section1. For example, DirNorth gets Section1 from (0,0,0) to
        // (0,0,20) and Section2 from (0,0,20) to (0,0,40).
        GameObject section = Make("Section" + (direction.transform.childCount + 1), direction);
        Make("Waypoint", section, startX, 0, startZ);
        Make("Waypoint", section, endX, 0, endZ);
    }

    /// <summary>
    /// A car body on the car layer with a Rigidbody, its vision trigger on child 0.
    /// </summary>
    static GameObject Car(string name, GameObject parent, float x, float z)
    {
        GameObject car = Make(name, parent, x, 0, z);
        car.layer = CAR_LAYER;
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>();
        // The vision box sits at the car's own position, so its local offset is zero, and being 4
        // long on z it reaches 2 ahead of and 2 behind the car's centre. Physics.Body walks up to
        // the car's Rigidbody, so this trigger counts as part of the car and never fires on the
        // car's own BoxCollider.
        var vision = Make("Vision", car, x, 0, z).AddComponent<BoxCollider>();
        vision.isTrigger = true;
        vision.size = new Vector3(2, 1, 4);
        return car;
    }

    /// <summary>
    /// Bakes both databases, enters the connections by hand and records a path.
    /// </summary>
    static GameObject Editor()
    {
        // File.Delete does nothing when a file is missing, so the first run works too, and each
        // run starts without the previous run's databases.
        File.Delete("Streets.db");
        File.Delete("PointsOfInterrests.db");

        GameObject streets = Make("Streets");
        GameObject main = Make("MainStreet", streets);
        GameObject north = Make("DirNorth", main);
        Section(north, 0, 0, 0, 20);
        Section(north, 0, 20, 0, 40);
        Section(Make("DirSouth", main), 3, 40, 3, 0);
        GameObject east = Make("DirEast", Make("SideStreet", streets));
        Section(east, 0, 40, 30, 40);
        Section(east, 30, 40, 60, 40);

        var streetBaker = Make("StreetBaker").AddComponent<StreetDataBase>();
        streetBaker.parrent = streets;
        // CreateConectionsDB makes the Conections table that the inserts below fill by hand.
        streetBaker.CreateDBWaypoints();
        streetBaker.fillWaypointDB();
        streetBaker.CreateDBSections();
        streetBaker.fillSectionsDB();
        streetBaker.CreateConectionsDB();

        GameObject points = Make("PointsOfInterest", null, -30, 0, -30);
        Make("Bench", points, -30, 0, -20);
        Make("Kiosk", points, -20, 0, -30);
        Make("Fountain", points, -20, 0, -20);
        var pointBaker = Make("PointBaker").AddComponent<CharacterPointDataBase>();
        pointBaker.parrentOfPoints = points;
        pointBaker.CreateDBPoints();
        pointBaker.fillPointDB();

        // North 1 leads to 2, which forks to south 3 or east 4; 3 leads back to 1, 4 to 5, and 5 is a dead end.
        using (var connection = new SqliteConnection("URI=file:Streets.db"))
        {
            connection.Open();
            // Each row is a start section and up to two following sections; SectionFourID is
            // always NULL here.
            foreach (int?[] row in new[] { new int?[] { 1, 2, null }, new int?[] { 2, 3, 4 }, new int?[] { 3, 1, null }, new int?[] { 4, 5, null }, new int?[] { 5, null, null } })
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO Conections (StartSectionID, SectionTwoID, SectionThreeID, SectionFourID) VALUES (@start, @two, @three, NULL);";
                    command.Parameters.AddWithValue("@start", row[0]);
                    // A missing follower becomes DBNull.Value, the ADO.NET form of SQL NULL.
                    // row[0] is never null, so @start needs no such fallback.
                    command.Parameters.AddWithValue("@two", (object)row[1] ?? DBNull.Value);
                    command.Parameters.AddWithValue("@three", (object)row[2] ?? DBNull.Value);
                    command.ExecuteNonQuery();
                }
            }
        }

        // Each entry is a file name and a table name, split on the space. The table name is pasted
        // into the SQL because identifiers cannot be query parameters, and only these fixed names
        // reach it.
        foreach (string table in new[] { "Streets.db WayPoints", "Streets.db Sections", "Streets.db Conections", "PointsOfInterrests.db Points" })
        {
            string[] fileAndTable = table.Split(' ');
            using (var connection = new SqliteConnection("URI=file:" + fileAndTable[0]))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT COUNT(*) FROM " + fileAndTable[1];
                    Console.WriteLine($"{table}: {command.ExecuteScalar()} rows");
                }
            }
        }

        // The recorder and its markers sit at world positions (5,0,5), (5,0,10) and (10,0,10). The
        // file is read right after a single frame, so Vector3Writer has to write it within that
        // frame. The recorder is destroyed before play starts.
        GameObject recorder = Make("PathRecorder", null, 5, 0, 5);
        Make("Marker", recorder, 5, 0, 10);
        Make("Marker", recorder, 10, 0, 10);
        recorder.AddComponent<Vector3Writer>().target = "RecordedPath";
        PlayerLoop.Run(1);
        UnityEngine.Object.Destroy(recorder);
        Console.WriteLine($"Assets/PathDATA/RecordedPath: {File.ReadAllLines("Assets/PathDATA/RecordedPath").Length} rows");
        return streets;
    }

    /// <summary>
    /// Builds the play scene, then plays it as a player would.
    /// </summary>
    static void Play(GameObject streets)
    {
        streetLists lists = streets.AddComponent<streetLists>();
        foreach (Direction street in lists.streetList.Street)
        {
            Console.WriteLine($"street {street.name}: " + string.Join(", ", street.direction.Select(d => $"{d.name} {d.sections.Count} sections")));
        }

        carGenerator = Make("CarGenerator");
        // The generator stays inactive while its template and fields are set, so SetActive(true)
        // at the end wakes it with carCount and waypointHolders already in place.
        carGenerator.SetActive(false);
        GameObject carTemplate = Car("Car", Make("CarPrefabs", carGenerator), 0, 0);
        // The template is kept inactive, so it never runs as a car itself, and
        // GetComponentsInChildren in Seconds leaves it out of the car count.
        carTemplate.SetActive(false);
        var driver = carTemplate.AddComponent<DataBaseWaypointUser>();
        // WaypointSource lies outside the template, so Instantiate leaves this reference pointing
        // at the same object in every copy. References to objects inside the template would
        // instead be mapped to the copy's own objects.
        driver.waypointSource = Make("WaypointSource");
        var generateCar = carGenerator.AddComponent<GenerateCar>();
        generateCar.carCount = 3;
        generateCar.waypointHolders = Make("waypointHolders");
        carGenerator.SetActive(true);

        npcGenerator = Make("NPCGenerator");
        npcGenerator.SetActive(false);
        GameObject npcTemplate = Make("NPC", Make("NPCPrefabs", npcGenerator));
        // As with the car template, the NPC template stays inactive and is left out of the NPC
        // count; PointSource is likewise shared by every copy.
        npcTemplate.SetActive(false);
        npcTemplate.AddComponent<NavMeshAgent>();
        npcTemplate.AddComponent<NPCAI>().pointSource = Make("PointSource");
        var generateNpc = npcGenerator.AddComponent<NPCGenerator>();
        generateNpc.characterCount = 2;
        generateNpc.pointHolders = Make("pointHolders");
        npcGenerator.SetActive(true);

        var path = Make("TextPath").AddComponent<TextWaypoint>();
        // The text car and the pedestrian both follow this one TextWaypoint, read from a path
        // relative to the working directory. Both start at (100,0,0), away from the streets.
        path.textFile = new TextAsset(File.ReadAllText("Assets/PathDATA/TextPath.txt"));
        path.point = Make("PathPoint");
        path.parent = Make("PathPoints");
        textCar = Car("TextCar", null, 100, 0);
        textCar.AddComponent<TextWaypointUser>().textWaypoint = new[] { path };
        pedestrian = Make("Pedestrian", null, 100, 0, 0);
        pedestrian.AddComponent<Animator>();
        var walker = pedestrian.AddComponent<Character_TextWaypointUser>();
        walker.textWaypoint = new[] { path };
        walker.speedNum = 5;

        // Seconds takes the canvas's child 0 as the pages and Pages' child 0 as the main page, so
        // the order of these Make calls decides which page it reports as open.
        canvas = Make("Canvas");
        GameObject pages = Make("Pages", canvas);
        GameObject mainPage = Make("MainPage", pages);
        GameObject optionsPage = Make("OptionsPage", pages);
        var resume = Make("Resume", mainPage).AddComponent<Button>();
        var optionsButton = Make("Options", mainPage).AddComponent<Button>();
        var quit = Make("Quit", mainPage).AddComponent<Button>();
        quit.gameObject.AddComponent<Quit>();
        var back = Make("Back", optionsPage).AddComponent<Button>();
        Slider speed = SliderGroup("Speed", optionsPage, 6);
        Slider sensitivity = SliderGroup("Sensitivity", optionsPage, 2);

        // A box 1 thick, centred at y -0.5, has its top at y 0 and spans -200 to 200 on x and z.
        // The player starts 1 above it.
        var ground = Make("Ground", null, 0, -0.5f, 0).AddComponent<BoxCollider>();
        ground.gameObject.layer = GROUND_LAYER;
        ground.size = new Vector3(400, 1, 400);
        player = Make("Player", null, -20, 1, 0);
        GameObject orientation = Make("Orientation", player, -20, 1, 0);
        var movement = player.AddComponent<PlayerMovmentScript>();
        player.AddComponent<Rigidbody>();
        movement.slider = speed;
        movement.orientation = orientation.transform;
        movement.playerHeight = 2;
        movement.drag = 5;
        // Only the ground layer is in the mask, so car bodies on layer 3 are not taken as ground.
        movement.whatIsGround = 1 << GROUND_LAYER;
        GameObject holder = Make("CameraHolder");
        // CameraPos is a child of the player at world y 1.6, 0.6 above the player's origin, so it
        // follows the player. The holder and the camera stay at the root.
        holder.AddComponent<camerplacer>().cameraPosition = Make("CameraPos", player, -20, 1.6f, 0).transform;
        cam = Make("Camera", holder);
        var look = cam.AddComponent<CameraMovement>();
        look.slider = sensitivity;
        look.orientation = orientation.transform;

        GameObject menuManager = Make("MenuManager");
        var menu = menuManager.AddComponent<Menu>();
        menu.menuCanvas = canvas;
        menu.player = player;
        menu.cam = cam;
        menu.resumebtn = resume;
        var options = menuManager.AddComponent<Options>();
        options.menuCanvas = canvas;
        options.optionsbtn = optionsButton;
        options.backbtn = back;

        Console.WriteLine("-- mouse and W for 3 s");
        // Axes keep their value until set again, so Mouse X stays at 0.2 and Vertical at 1 for the
        // whole run.
        Input.SetAxis("Mouse X", 0.2f);
        Input.SetAxis("Mouse Y", 0.05f);
        Input.SetAxis("Vertical", 1);
        Seconds(3);
        Console.WriteLine("-- Escape");
        Input.PressKey(KeyCode.Escape);
        Seconds(1);
        Console.WriteLine("-- Options");
        optionsButton.onClick.Invoke();
        Seconds(1);
        Console.WriteLine("-- Back, Resume, then W and D for 12 s");
        back.onClick.Invoke();
        resume.onClick.Invoke();
        Input.SetAxis("Mouse Y", 0);
        // From here Vertical and Horizontal are both 1 and Mouse Y is 0, so W and D are held
        // together for 12 s.
        Input.SetAxis("Horizontal", 1);
        Seconds(12);
        Console.WriteLine("-- Escape, Quit");
        Input.PressKey(KeyCode.Escape);
        // One frame lets the Escape press reach the scripts before Quit is clicked. If the click
        // calls Application.Quit, the next Run stops early and Seconds prints that the loop has
        // stopped.
        PlayerLoop.Run(1);
        quit.onClick.Invoke();
        Seconds(1);
    }

    /// <summary>
    /// The group's children are the label, the Slider and the value text, in that order.
    /// optionSliders is added last, after all three exist.
    /// </summary>
    static Slider SliderGroup(string name, GameObject page, float value)
    {
        GameObject group = Make(name + "Group", page);
        Make(name, group);
        var slider = Make("Slider", group).AddComponent<Slider>();
        slider.value = value;
        Make("Value", group).AddComponent<TMP_Text>();
        group.AddComponent<optionSliders>();
        return slider;
    }

    /// <summary>
    /// Runs frames of 0.02 s, printing a line per second of game time.
    /// </summary>
    static void Seconds(int seconds)
    {
        // Each pass runs 50 frames at Time.deltaTime 0.02 s, which is one second of game time, and
        // then prints.
        for (int second = 0; second < seconds; second++)
        {
            // Fewer than 50 frames means the loop stopped, for example after Application.Quit, and
            // the objects are not reported again.
            if (PlayerLoop.Run(50) < 50)
            {
                Console.WriteLine("the player loop has stopped");
                return;
            }

            var cars = carGenerator.GetComponentsInChildren<DataBaseWaypointUser>();
            var npcs = npcGenerator.GetComponentsInChildren<NPCAI>();
            seenCars.UnionWith(cars);
            seenNpcs.UnionWith(npcs);
            Transform pages = canvas.transform.GetChild(0);
            // The menu reads closed when the canvas is inactive; otherwise it is the main page if
            // that is active, else the options page.
            string page = !canvas.activeSelf ? "closed" : pages.GetChild(0).gameObject.activeSelf ? "main page" : "options page";
            string labels = string.Join(" ", canvas.GetComponentsInChildren<TMP_Text>().Select(label => label.text));
            Console.WriteLine($"player {player.transform.position} camera {cam.transform.position} looking {cam.transform.forward} | menu {page}, cursor {Cursor.lockState} {labels}");
            Console.WriteLine($"  cars {cars.Length} ({seenCars.Count} spawned): " + string.Join(" ", cars.Select(car => $"#{car.currentSection} {car.transform.position}")));
            Console.WriteLine($"  NPCs {npcs.Length} ({seenNpcs.Count} spawned) | text car {textCar.transform.position} | pedestrian {pedestrian.transform.position} blend {pedestrian.GetComponent<Animator>().GetFloat("Blend"):F2}");
        }
    }
}
