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
        // Streets may repeat a direction name; each keeps its own sections.
        root.transform.GetChild(1).GetChild(0).name = "DirNorth";
        // The component is added while the root is inactive and starts when the root is activated.
        root.SetActive(false);
        var lists = root.AddComponent<streetLists>();
        root.SetActive(true);

        Assert.Equal(new[] { "MainStreet", "SideStreet" }, lists.streetList.Street.Select(street => street.name));
        Assert.Equal("DirNorth", lists.streetList.Street[0].direction.Single().name);
        // MainStreet owns sections 1 and 2 and SideStreet owns section 3, as baked.
        Assert.Equal(2, lists.streetList.Street[0].direction[0].sections.Count);
        Assert.Equal("DirNorth", lists.streetList.Street[1].direction.Single().name);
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
        // Child 0 is CarPrefabs, which holds the template; child 1 is the first spawned car.
        Transform first = generator.transform.GetChild(1);
        // Sections start at waypoints 1, 3 and 5; section 3 runs from (0,0,40) to (30,0,40), so a
        // car there faces +x and the others face +z.
        var starts = new Dictionary<int, Vector3> { [1] = new Vector3(0, 0, 0), [2] = new Vector3(0, 0, 20), [3] = new Vector3(0, 0, 40) };
        int firstSection = first.GetComponent<DataBaseWaypointUser>().currentSection;
        Assert.Equal(0, Vector3.Distance(starts[firstSection], first.position), 3);
        Assert.True(Vector3.Dot(first.forward, firstSection == 3 ? new Vector3(1, 0, 0) : new Vector3(0, 0, 1)) > 0.99f);

        // 35 frames in all are enough to reach carCount.
        PlayerLoop.Run(34);
        var cars = generator.GetComponentsInChildren<DataBaseWaypointUser>();
        Assert.Equal(30, cars.Length);
        Assert.Contains(cars, car => car.currentSection == 3);
        Assert.All(cars, car => Assert.Same(generateCar.waypointHolders.transform, car.waypointHolder.transform.parent));

        Object.Destroy(cars[0].gameObject);
        // A destroyed car is replaced within two frames.
        PlayerLoop.Run(2);
        Assert.Equal(30, generator.GetComponentsInChildren<DataBaseWaypointUser>().Length);
    }

    [Fact]
    public void DatabaseCarsTakeARandomNextSectionAndAreRemovedAtADeadEnd()
    {
        BakeStreets(MakeStreets());
        // Going by the sets asserted below, section 1 leads to 2 or 3, section 2 to 3, and section
        // 3 to nothing.
        Connect(1, 2, null, 3);
        Connect(2, null, 3);
        Connect(3);
        var drivers = Enumerable.Range(0, 16).Select(i =>
        {
            GameObject car = MakeCar("Car", null, 0, 0);
            car.layer = 0;
            return AddDriver(car, 1);
        }).ToArray();
        // The holders are taken now because the drivers are gone by the end.
        var holders = drivers.Select(driver => driver.waypointHolder).ToArray();

        var sections = drivers.Select(driver => new HashSet<int>()).ToArray();
        // The loop stops early once every car has been removed; 600 frames is the cap.
        for (int frame = 0; frame < 600 && drivers.Any(driver => driver); frame++)
        {
            PlayerLoop.Run(1);
            for (int i = 0; i < drivers.Length; i++)
            {
                if (drivers[i])
                {
                    sections[i].Add(drivers[i].currentSection);
                }
            }
        }

        Assert.All(sections, seen => Assert.True(seen.SetEquals(new[] { 1, 2, 3 }) || seen.SetEquals(new[] { 1, 3 })));
        Assert.Contains(sections, seen => seen.Contains(2));
        Assert.Contains(sections, seen => seen.Contains(3));
        Assert.All(drivers, driver => Assert.False(driver));
        Assert.All(holders, holder => Assert.False(holder));
    }

    [Fact]
    public void DatabaseCarReversesFromACarAheadAndDrivesOnFromOneBehind()
    {
        BakeStreets(MakeStreets());
        Connect(1, 2);
        GameObject car = MakeCar("Car", null, 0, 0);
        AddDriver(car, 1);
        // The other car sits 2 units ahead on section 1, in the +z driving direction.
        GameObject other = MakeCar("Other", null, 0, 2);
        PlayerLoop.Run(15);
        Assert.True(car.transform.position.z < -0.5f);

        other.SetActive(false);
        float before = car.transform.position.z;
        PlayerLoop.Run(15);
        Assert.True(car.transform.position.z > before + 1);

        // Placed 1.2 behind, it must not hold the car back.
        other.transform.position = car.transform.position - new Vector3(0, 0, 1.2f);
        other.SetActive(true);
        before = car.transform.position.z;
        PlayerLoop.Run(15);
        Assert.True(car.transform.position.z > before + 1);
    }
}
