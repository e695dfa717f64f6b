using System;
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
        Assert.Equal(new[] { 0.0, 20, 20, 40, 40, 40 }, waypoints.Select(row => Convert.ToDouble(row[3])));
        Assert.Equal(new[] { 0.0, 0, 0, 0, 0, 30 }, waypoints.Select(row => Convert.ToDouble(row[1])));

        var sections = Rows("Streets.db", "SELECT ID, StartWaypointID, EndWaypointID FROM Sections ORDER BY ID");
        Assert.Equal(new[] { "1:1-2", "2:3-4", "3:5-6" }, sections.Select(row => $"{row[0]}:{row[1]}-{row[2]}"));

        Assert.Empty(Rows("Streets.db", "SELECT * FROM Conections"));
    }
}
