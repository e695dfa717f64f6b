/*
 * Checks that rows of text become path points with per-row speed and layer, and that a car and a
 * pedestrian following such a path wait, back up and react to another car. MakePath builds a path
 * from text, Trace steps the player loop one frame at a time and records pose, and WaitAtTen and
 * BacksUp read that record. Each test builds its objects, runs frames, then asserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 10 to 12: paths read from text files, and the car and pedestrian that follow them.
/// </summary>
public class TextPathTests : SceneTest
{
    /// <summary>
    /// Nothing is read from the text here; callers run at least one frame before checking the
    /// path's arrays.
    /// </summary>
    static TextWaypoint MakePath(string text)
    {
        var path = Make("Path").AddComponent<TextWaypoint>();
        path.textFile = new TextAsset(text);
        path.point = Make("PointTemplate");
        path.parent = Make("Points");
        return path;
    }

    /// <summary>
    /// Wait at z = 10 (layer 6), back up to z = 5 (layer 7), then on to z = 15.
    /// </summary>
    const string WAIT_AND_REVERSE = "0, 0, 10, 1, 0.5, 6\n0, 0, 5, -0.5, 0.5, 7\n0, 0, 15, 1, 0.5, 0\n";

    /// <summary>
    /// Position and forward axis after each of frames frames.
    /// </summary>
    static List<(Vector3 position, Vector3 forward)> Trace(Transform walker, int frames)
    {
        var trace = new List<(Vector3, Vector3)>();
        for (int frame = 0; frame < frames; frame++)
        {
            PlayerLoop.Run(1);
            // Pose is recorded after each frame, so entry 0 is already one frame in.
            trace.Add((walker.position, walker.forward));
        }

        return trace;
    }

    /// <summary>
    /// The longest stand, in seconds, within 1.2 of z = 10.
    /// </summary>
    static float WaitAtTen(List<(Vector3 position, Vector3 forward)> trace)
    {
        int longest = 0;
        int still = 0;
        for (int i = 1; i < trace.Count; i++)
        {
            // A frame counts only if it is within 1.2 of z = 10 and moved under 1e-4 since the
            // previous entry, which is why i starts at 1.
            bool waiting = Vector3.Distance(trace[i].position, new Vector3(0, 0, 10)) < 1.2f && Vector3.Distance(trace[i].position, trace[i - 1].position) < 1e-4f;
            still = waiting ? still + 1 : 0;
            longest = Math.Max(longest, still);
        }

        // Still frames times frame time: with a frame time of 1/60 s, 180 still frames give 3 s.
        return longest * Time.deltaTime;
    }

    /// <summary>
    /// Whether it ever moves toward lower z while facing higher z.
    /// </summary>
    static bool BacksUp(List<(Vector3 position, Vector3 forward)> trace)
    {
        // Forward z above 0.9 means facing roughly +z, and the 0.01 margin keeps small jitter from
        // counting as a backward move.
        return Enumerable.Range(1, trace.Count - 1).Any(i => trace[i].forward.z > 0.9f && trace[i].position.z < trace[i - 1].position.z - 0.01f);
    }

    [Fact]
    public void TextWaypointPlacesAPointPerRowAndRejectsAShortRow()
    {
        // A CRLF ending and an empty line are mixed in, yet three points are expected, so the
        // empty line adds no point.
        TextWaypoint path = MakePath("1, 0, 2, 1, 0.5, 0\r\n3, 0, 4, 2, 1, 6\n\n5.5, 0, 6, -0.5, 0.25, 7\n");
        PlayerLoop.Run(1);

        Assert.Equal(new[] { 1f, 3f, 5.5f }, path.path.Select(point => point.position.x));
        Assert.Equal(new[] { 0, 6, 7 }, path.path.Select(point => point.gameObject.layer));
        Assert.Equal(new[] { 0, 6, 7 }, path.layerArray);
        // The fourth and fifth columns land in speedArray x and y, and the sixth is the layer.
        Assert.Equal(new[] { 1f, 2f, -0.5f }, path.speedArray.Select(speed => speed.x));
        Assert.Equal(0.25f, path.speedArray[2].y);

        // A five-column row must make the next frame throw.
        MakePath("1, 0, 2, 1, 0.5");
        Assert.Throws<IndexOutOfRangeException>(() => PlayerLoop.Run(1));
    }

    [Fact]
    public void TextCarWaitsBacksUpToAReversePointAndStartsThePathAgain()
    {
        GameObject car = MakeCar("Car", null, 0, 0);
        car.AddComponent<TextWaypointUser>().textWaypoint = new[] { MakePath(WAIT_AND_REVERSE) };

        var trace = Trace(car.transform, 700);

        // The car's allowed wait is wider than the pedestrian's 2.9 to 3.1.
        Assert.InRange(WaitAtTen(trace), 2.9f, 6.1f);
        Assert.True(BacksUp(trace));
        int atEnd = trace.FindIndex(step => step.position.z > 14);
        Assert.True(atEnd > 0);
        // Having passed z = 14, it must later come back below z = 11, so the path is followed
        // again.
        Assert.Contains(trace.Skip(atEnd), step => step.position.z < 11);
    }

    [Fact]
    public void PedestrianStopsThreeSecondsFacesAwayFromAReversePointAndFeedsBlend()
    {
        GameObject pedestrian = Make("Pedestrian");
        var animator = pedestrian.AddComponent<Animator>();
        pedestrian.AddComponent<Character_TextWaypointUser>().textWaypoint = new[] { MakePath(WAIT_AND_REVERSE) };

        // Twenty frames let Blend rise above 0.9 before tracing.
        PlayerLoop.Run(20);
        Assert.True(animator.GetFloat("Blend") > 0.9f);
        var trace = Trace(pedestrian.transform, 500);

        Assert.InRange(WaitAtTen(trace), 2.9f, 3.1f);
        Assert.True(BacksUp(trace));
    }

    [Fact]
    public void TextCarSteersAwayFromACarAheadAndCreepsBackFromOneClose()
    {
        TextWaypoint path = MakePath("0, 0, 100, 1, 0.5, 0");
        GameObject car = MakeCar("Car", null, 0, 0);
        car.AddComponent<TextWaypointUser>().textWaypoint = new[] { path };
        // The other car sits at x = -1, z = 5, and the car is expected to drift to x above 0.8.
        GameObject other = MakeCar("Other", null, -1, 5);

        PlayerLoop.Run(50);
        Assert.True(car.transform.position.x > 0.8f);

        // Two units straight ahead; after 60 frames to settle, the next 50 must move the car more
        // than 0.2 backward along its forward axis.
        other.transform.position = car.transform.position + car.transform.forward * 2;
        PlayerLoop.Run(60);
        Vector3 stopped = car.transform.position;
        PlayerLoop.Run(50);
        Assert.True(Vector3.Dot(car.transform.position - stopped, car.transform.forward) < -0.2f);
    }
}
