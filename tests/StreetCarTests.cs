using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 4 to 7: street lists and the cars that drive the baked street network.
/// </summary>
public class StreetCarTests : SceneTest
{
    [Fact]
    public void StreetListsGroupSectionsByStreetAndDirection()
    {
        GameObject root = MakeStreets();
        root.SetActive(false);
        var lists = root.AddComponent<streetLists>();
        root.SetActive(true);

        Assert.Equal(new[] { "MainStreet", "SideStreet" }, lists.streetList.Street.Select(street => street.name));
        Assert.Equal("DirNorth", lists.streetList.Street[0].direction.Single().name);
        Assert.Equal(2, lists.streetList.Street[0].direction[0].sections.Count);
        Assert.Equal("DirEast", lists.streetList.Street[1].direction.Single().name);
        Assert.Single(lists.streetList.Street[1].direction[0].sections);
    }

    [Fact]
    public void GenerateCarKeepsCarCountCarsOnEverySection()
    {
        BakeStreets(MakeStreets());
        GameObject generator = Make("Generator");
        generator.SetActive(false);
        GameObject template = MakeCar("Car", Make("CarPrefabs", generator), 0, 0);
        template.SetActive(false);
        AddDriver(template, 0);
        var generateCar = generator.AddComponent<GenerateCar>();
        generateCar.carCount = 30;
        generateCar.waypointHolders = Make("waypointHolders");
        generator.SetActive(true);

        PlayerLoop.Run(1);
        Transform first = generator.transform.GetChild(1);
        var starts = new Dictionary<int, Vector3> { [1] = new Vector3(0, 0, 0), [2] = new Vector3(0, 0, 20), [3] = new Vector3(0, 0, 40) };
        int firstSection = first.GetComponent<DataBaseWaypointUser>().currentSection;
        Assert.Equal(0, Vector3.Distance(starts[firstSection], first.position), 3);
        Assert.True(Vector3.Dot(first.forward, firstSection == 3 ? new Vector3(1, 0, 0) : new Vector3(0, 0, 1)) > 0.99f);

        PlayerLoop.Run(34);
        var cars = generator.GetComponentsInChildren<DataBaseWaypointUser>();
        Assert.Equal(30, cars.Length);
        Assert.Contains(cars, car => car.currentSection == 3);
        Assert.All(cars, car => Assert.Same(generateCar.waypointHolders.transform, car.waypointHolder.transform.parent));

        Object.Destroy(cars[0].gameObject);
        PlayerLoop.Run(2);
        Assert.Equal(30, generator.GetComponentsInChildren<DataBaseWaypointUser>().Length);
    }

    [Fact]
    public void DatabaseCarTakesItsNextSectionAndIsRemovedAtADeadEnd()
    {
        BakeStreets(MakeStreets());
        Connect(1, 2);
        Connect(2);
        DataBaseWaypointUser driver = AddDriver(MakeCar("Car", null, 0, 0), 1);
        GameObject holder = driver.waypointHolder;

        var sections = new List<int>();
        for (int frame = 0; frame < 500 && driver; frame++)
        {
            sections.Add(driver.currentSection);
            PlayerLoop.Run(1);
        }

        Assert.Equal(new[] { 1, 2 }, sections.Distinct());
        Assert.False(driver);
        Assert.False(holder);
    }

    [Fact]
    public void DatabaseCarReversesFromACarAheadAndDrivesOnFromOneBehind()
    {
        BakeStreets(MakeStreets());
        Connect(1, 2);
        GameObject car = MakeCar("Car", null, 0, 0);
        AddDriver(car, 1);
        GameObject other = MakeCar("Other", null, 0, 2);
        PlayerLoop.Run(15);
        Assert.True(car.transform.position.z < -0.5f);

        other.transform.position = car.transform.position - new Vector3(0, 0, 1.2f);
        PlayerLoop.Run(15);
        Assert.True(car.transform.position.z > 0.5f);
    }
}
