using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets an empty scene and its own temporary working folder, where the scripts keep
/// their database files.
/// </summary>
public abstract class SceneTest : IDisposable
{
    readonly string previousFolder = Directory.GetCurrentDirectory();

    protected SceneTest()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        PlayerLoop.Clear();
    }

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        Directory.SetCurrentDirectory(previousFolder);
    }

    protected static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent?.transform);
        gameObject.transform.position = new Vector3(x, y, z);
        return gameObject;
    }

    /// <summary>
    /// A street root with "MainStreet" (two sections along z) and "SideStreet" (one section along
    /// x), each section holding its start and end "Waypoint".
    /// </summary>
    protected static GameObject MakeStreets()
    {
        GameObject root = Make("Streets");
        GameObject main = Make("DirNorth", Make("MainStreet", root));
        AddSection(main, "Section1", 0, 0, 0, 20);
        AddSection(main, "Section2", 0, 20, 0, 40);
        AddSection(Make("DirEast", Make("SideStreet", root)), "Section1", 0, 40, 30, 40);
        return root;
    }

    static void AddSection(GameObject direction, string name, float startX, float startZ, float endX, float endZ)
    {
        GameObject section = Make(name, direction);
        Make("Waypoint", section, startX, 0, startZ);
        Make("Waypoint", section, endX, 0, endZ);
    }

    /// <summary>
    /// Bakes Streets.db from the street root as the editor's buttons do.
    /// </summary>
    protected static void BakeStreets(GameObject root)
    {
        var baker = Make("Baker").AddComponent<StreetDataBase>();
        baker.parrent = root;
        baker.CreateDBWaypoints();
        baker.fillWaypointDB();
        baker.CreateDBSections();
        baker.fillSectionsDB();
        baker.CreateConectionsDB();
    }

    /// <summary>
    /// Enters a Conections row as a user does by hand; missing next sections are NULL.
    /// </summary>
    protected static void Connect(int start, params int?[] next)
    {
        using (var connection = new SqliteConnection("URI=file:Streets.db"))
        {
            connection.Open();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO Conections (StartSectionID, SectionTwoID, SectionThreeID, SectionFourID) VALUES (@start, @two, @three, @four);";
                command.Parameters.AddWithValue("@start", start);
                command.Parameters.AddWithValue("@two", (object)next.ElementAtOrDefault(0) ?? DBNull.Value);
                command.Parameters.AddWithValue("@three", (object)next.ElementAtOrDefault(1) ?? DBNull.Value);
                command.Parameters.AddWithValue("@four", (object)next.ElementAtOrDefault(2) ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// A car body on the car layer with a Rigidbody, its vision trigger on child 0.
    /// </summary>
    protected static GameObject MakeCar(string name, GameObject parent, float x, float z)
    {
        GameObject car = Make(name, parent, x, 0, z);
        car.layer = 3;
        car.AddComponent<Rigidbody>();
        car.AddComponent<BoxCollider>();
        var vision = Make("Vision", car, x, 0, z).AddComponent<BoxCollider>();
        vision.isTrigger = true;
        vision.size = new Vector3(2, 1, 4);
        vision.center = new Vector3(0, 0, 1);
        return car;
    }

    /// <summary>
    /// A database car as GenerateCar's template holds it, with its waypoint template and holder.
    /// </summary>
    protected static DataBaseWaypointUser AddDriver(GameObject car, int section)
    {
        var driver = car.AddComponent<DataBaseWaypointUser>();
        driver.currentSection = section;
        driver.waypointSource = Make("WaypointSource");
        driver.waypointHolder = Make("waypointHolder");
        return driver;
    }

    /// <summary>
    /// Bakes PointsOfInterrests.db from a parent at x = 0 and a child at x = 5.
    /// </summary>
    protected static void BakePoints()
    {
        GameObject points = Make("Points");
        Make("Point", points, 5, 0, 0);
        var baker = Make("PointBaker").AddComponent<CharacterPointDataBase>();
        baker.parrentOfPoints = points;
        baker.CreateDBPoints();
        baker.fillPointDB();
    }

    protected static List<object[]> Rows(string file, string query)
    {
        var rows = new List<object[]>();
        using (var connection = new SqliteConnection("URI=file:" + file))
        {
            connection.Open();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = query;
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
        }

        return rows;
    }
}
