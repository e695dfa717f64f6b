using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 1 to 3: the editor tools that bake the databases and record paths.
/// </summary>
public class EditorToolTests : SceneTest
{
    [Fact]
    public void StreetBakeStoresWaypointsSectionsAndAnEmptyConectionsTable()
    {
        BakeStreets(MakeStreets());

        var waypoints = Rows("Streets.db", "SELECT ID, PosX, PosY, PosZ, OfStreet FROM WayPoints ORDER BY ID");
        Assert.Equal(new[] { "MainStreet", "MainStreet", "MainStreet", "MainStreet", "SideStreet", "SideStreet" }, waypoints.Select(row => (string)row[4]));
        // Each section stores its own start and end waypoint, so the corner at z = 20 shared by
        // the two MainStreet sections appears twice, as IDs 2 and 3.
        Assert.Equal(new[] { 0.0, 20, 20, 40, 40, 40 }, waypoints.Select(row => Convert.ToDouble(row[3])));
        Assert.Equal(new[] { 0.0, 0, 0, 0, 0, 30 }, waypoints.Select(row => Convert.ToDouble(row[1])));

        var sections = Rows("Streets.db", "SELECT ID, StartWaypointID, EndWaypointID FROM Sections ORDER BY ID");
        // Sections pair consecutive waypoint IDs (1-2, 3-4, 5-6), matching the six rows above.
        Assert.Equal(new[] { "1:1-2", "2:3-4", "3:5-6" }, sections.Select(row => $"{row[0]}:{row[1]}-{row[2]}"));

        // The bake creates the table but writes no rows; the car tests add connections afterwards
        // with Connect.
        Assert.Empty(Rows("Streets.db", "SELECT * FROM Conections"));
    }

    [Fact]
    public void PointBakeStoresARowPerTransformWithItsParent()
    {
        BakePoints();

        var points = Rows("PointsOfInterrests.db", "SELECT PosX, PosY, PosZ FROM Points ORDER BY ID");
        Assert.Equal(new[] { "0,0,0", "5,0,0" }, points.Select(row => string.Join(",", row.Select(Convert.ToDouble))));
    }

    [Fact]
    public void Vector3WriterWritesARowPerTransformAndNothingWithoutTarget()
    {
        Directory.CreateDirectory("Assets/PathDATA");
        // The recorder's own transform gets a row as well as its child.
        GameObject recorder = Make("Recorder", null, 1.5f, 0, 2);
        Make("Marker", recorder, 3.25f, 1, -4);
        recorder.AddComponent<Vector3Writer>().target = "Recorded";
        Make("Empty").AddComponent<Vector3Writer>();
        TextWriter console = Console.Error;
        var errors = new StringWriter();
        Console.SetError(errors);
        PlayerLoop.Run(1);
        Console.SetError(console);

        // After the position come the speed pair 1, 0.5 and layer 0, the same six columns
        // TextWaypoint reads.
        Assert.Equal(new[] { "1.5, 0.0, 2.0, 1, 0.5, 0", "3.25, 1.0, -4.0, 1, 0.5, 0" }, File.ReadAllLines("Assets/PathDATA/Recorded"));
        // The writer without a target leaves no file behind.
        Assert.Single(Directory.GetFiles("Assets/PathDATA"));
        Assert.Contains("File path is empty", errors.ToString());
    }
}
