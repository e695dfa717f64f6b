/*
 * On Start, writes the world position of this object and of every descendant to a file under
 * Assets/PathDATA. Each one becomes a line in the x,y,z,speedA,speedB,layer format that
 * TextWaypoint reads, with the fixed values 1, 0.5 and 0.
 */
using System.IO;
using System.Globalization;
using UnityEngine;

public class Vector3Writer : MonoBehaviour
{

    public string target;

    private void Start()
    {
        if (!string.IsNullOrEmpty(target))
        {
            string directory = "Assets/PathDATA/" + target;

            // The result includes this object's own transform, so its position is the first line.
            var points = gameObject.GetComponentsInChildren<Transform>();

            // Any existing file at this path is overwritten.
            var writer = new StreamWriter(directory);

            foreach (Transform child in points)
            {
                float xPos = child.transform.position.x;
                float yPos = child.transform.position.y;
                float zPos = child.transform.position.z;
                // The format keeps one to three decimals: 2.34567 becomes "2.346" and 2 becomes
                // "2.0". InvariantCulture matches the parsing in TextWaypoint, and the space after
                // each comma is accepted by those parses.
                string xString = xPos.ToString("0.0##", CultureInfo.InvariantCulture);
                string yString = yPos.ToString("0.0##", CultureInfo.InvariantCulture);
                string zString = zPos.ToString("0.0##", CultureInfo.InvariantCulture);

                writer.WriteLine(xString + ", " + yString + ", " + zString + ", 1, 0.5, 0");
            }

            writer.Close();
        }
        else
        {
            Debug.LogError("File path is empty. Please specify a valid file path.");
        }
    }
}
