/*
 * Saves the world positions of parrentOfPoints and its active descendants as rows of a Points
 * table in the SQLite file PointsOfInterrests.db. CreateDBPoints must run first to make the table.
 * fillPointDB then opens one connection per transform and inserts its X, Y and Z, and
 * AUTOINCREMENT assigns the IDs. Start is empty, so nothing is written until these public methods
 * are called.
 */
using Mono.Data.Sqlite;
using UnityEngine;
using System.Globalization;

public class CharacterPointDataBase : MonoBehaviour
{ 
    string dataBaseName = "URI=file:" + "PointsOfInterrests.db";

    public GameObject parrentOfPoints; //das parrent objekt unser collections und points
                                  
    private void Start()
    {
    }

    public void fillPointDB()
    {
        // GetComponentsInChildren includes the parent's own transform, so its position becomes the
        // first row.
        Transform[] pointsArray = parrentOfPoints.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < pointsArray.Length; i++)
        {
            using (var connecton = new SqliteConnection(dataBaseName))
            {
                connecton.Open();

                using (var command = connecton.CreateCommand())
                {
                    float xpos = pointsArray[i].position.x;
                    float ypos = pointsArray[i].position.y;
                    float zpos = pointsArray[i].position.z;
                    // Invariant culture writes '.' as the decimal point, so the value reads as an
                    // SQL number; 1.23456 becomes 1.235 and 3 becomes 3.0.
                    string xposString = xpos.ToString("0.0##", CultureInfo.InvariantCulture);
                    string yposString = ypos.ToString("0.0##", CultureInfo.InvariantCulture);
                    string zposString = zpos.ToString("0.0##", CultureInfo.InvariantCulture);

                    command.CommandText = "INSERT INTO Points (PosX, PosY, PosZ) VALUES (" + xposString + ", " + yposString + ", " + zposString + ");";

                    command.ExecuteNonQuery();
                }

                connecton.Close();
            }

        }
    }

    public void CreateDBPoints()
    {
        using (var connecton = new SqliteConnection(dataBaseName))
        {
            connecton.Open();

            using (var command = connecton.CreateCommand())
            {
                // IF NOT EXISTS makes a repeat call do nothing once the table exists.
                command.CommandText = "CREATE TABLE IF NOT EXISTS Points(ID INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,PosX FLOAT NOT NULL,PosY FLOAT  NOT NULL,PosZ FLOAT NOT NULL);";
                command.ExecuteNonQuery();
            }

            connecton.Close();
        }
    }
}
