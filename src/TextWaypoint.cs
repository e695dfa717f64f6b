/*
 * Builds a waypoint path from a text asset in which each line reads x,y,z,speedA,speedB,layer.
 * ReadFile instantiates one point per line under parent and stores the speed pair and the layer at
 * that line's index. BuildArray then gathers parent's children into path and gives each child its
 * layer. The order matters, because BuildArray indexes layerArray, which ReadFile fills.
 * TextWaypointUser reads path and speedArray.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;

public class TextWaypoint : MonoBehaviour
{
    public TextAsset textFile;
    public GameObject point;
    public GameObject parent;
    [Header("No Touch!!")]
    public Transform[] path; //input the path movment
    public Vector2[] speedArray;
    public int[] layerArray;
    


    // Start is called before the first frame update
    void Start()
    {
        ReadFile();
        BuildArray();
    }

    void ReadFile()
    {
        string[] newLine = { "\r\n", "\r", "\n" };
        char[] seperator = { ',' };
        // Blank lines are dropped, so index i in the speed, layer and point sequences refers to
        // the i-th non-empty line.
        string[] lines = textFile.text.Split(newLine, System.StringSplitOptions.RemoveEmptyEntries);
        List<Vector2> speedList = new List<Vector2>();
        List<int> layerList = new List<int>();

        for (int i = 0; i < lines.Length; i++)
        {
            // Only the first six fields are used. A line with fewer fields throws an
            // IndexOutOfRangeException.
            string[] rowSplitted = lines[i].Split(seperator, System.StringSplitOptions.None);
            // InvariantCulture makes '.' the decimal separator whatever the system locale is.
            float px = float.Parse(rowSplitted[0], CultureInfo.InvariantCulture);
            float py = float.Parse(rowSplitted[1], CultureInfo.InvariantCulture);
            float pz = float.Parse(rowSplitted[2], CultureInfo.InvariantCulture);
            float speedA = float.Parse(rowSplitted[3], CultureInfo.InvariantCulture);
            float speedB = float.Parse(rowSplitted[4], CultureInfo.InvariantCulture);
            int layer = int.Parse(rowSplitted[5]);
            Vector3 pointVector = new Vector3(px, py, pz);
            Vector2 speedVector = new Vector2(speedA, speedB);
            speedList.Add(speedVector);
            layerList.Add(layer);
            PlacePoints(pointVector);
        }

        speedArray = speedList.ToArray();
        layerArray = layerList.ToArray();
    }

    void PlacePoints(Vector3 Pos)
    {
        Instantiate(point, Pos, Quaternion.identity, parent.transform);
    }

    void BuildArray()
    {

        int count = parent.transform.childCount;

        List<Transform> pointsList = new List<Transform>();
        for (int i = 0; i < count; i++)
        {
            Transform pathPoint = parent.transform.GetChild(i);

            // This assumes parent has no children other than the points placed here, so that child
            // i matches line i.
            pathPoint.gameObject.layer = layerArray[i];

            pointsList.Add(pathPoint);
        }

        path = pointsList.ToArray();
    }
}
