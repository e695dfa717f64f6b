using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 10 to 12: paths read from text files, and the car and pedestrian that follow them.
/// </summary>
public class TextPathTests : SceneTest
{
    static TextWaypoint MakePath(string text)
    {
        var path = Make("Path").AddComponent<TextWaypoint>();
        path.textFile = new TextAsset(text);
        path.point = Make("PointTemplate");
        path.parent = Make("Points");
        return path;
    }

    [Fact]
    public void TextCarSteersAwayFromACarAheadAndCreepsBackFromOneClose()
    {
        TextWaypoint path = MakePath("0, 0, 100, 1, 0.5, 0");
        GameObject car = MakeCar("Car", null, 0, 0);
        car.AddComponent<TextWaypointUser>().textWaypoint = new[] { path };
        GameObject other = MakeCar("Other", null, -1, 5);

        PlayerLoop.Run(50);
        Assert.True(car.transform.position.x > 0.8f);

        other.transform.position = car.transform.position + car.transform.forward * 2;
        PlayerLoop.Run(60);
        Vector3 stopped = car.transform.position;
        PlayerLoop.Run(50);
        Assert.True(Vector3.Dot(car.transform.position - stopped, car.transform.forward) < -0.2f);
    }
}
