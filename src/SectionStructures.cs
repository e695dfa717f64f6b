/*
 * Serializable nested lists for the Inspector: streets hold directions, directions hold named
 * section groups of GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Sections
{
    public string name;
    public List<GameObject> sections;
}

[System.Serializable]
public class Direction
{
    public string name;
    public List<Sections> direction;
}

[System.Serializable]
public class Streets
{
    public List<Direction> Street = new List<Direction>();
}
