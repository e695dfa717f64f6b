/*
 * Bakes a street hierarchy from the scene into Streets.db for the car scripts. The create methods
 * use IF NOT EXISTS and must run before the matching fill methods. Fill methods walk parrent's
 * active transforms depth-first. Each object named exactly Waypoint becomes a WayPoints row. Each
 * object whose name starts with Section becomes a Sections row that points at two consecutive
 * waypoint IDs. That pairing only matches when waypoints were filled first, two per section in the
 * same order, into an empty table.
 */
using System;
using Mono.Data.Sqlite;
using UnityEngine;
using System.Globalization;

public class StreetDataBase : MonoBehaviour
{
    string dataBaseName = "URI=file:" + "Streets.db";

    public GameObject parrent; //das parrent objekt unser collections und sections, also das komplette strasenSstem
                              
    private void Start()
    {
    }

    public void fillWaypointDB()
    {
        // This includes parrent itself and only active objects; the traversal order fixes the
        // AUTOINCREMENT IDs.
        Transform[] waypointsArray = parrent.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < waypointsArray.Length; i++)
        {
            if (waypointsArray[i].name == "Waypoint")
            {
                using (var connecton = new SqliteConnection(dataBaseName))
                {
                    connecton.Open();

                    using (var command = connecton.CreateCommand())
                    {
                        float xpos = waypointsArray[i].position.x;
                        float ypos = waypointsArray[i].position.y;
                        float zpos = waypointsArray[i].position.z;

                        // Invariant culture keeps '.' as the decimal separator for the SQL
                        // literal; "0.0##" turns 12.34567 into 12.346.
                        string xposString = xpos.ToString("0.0##", CultureInfo.InvariantCulture);
                        string yposString = ypos.ToString("0.0##", CultureInfo.InvariantCulture);
                        string zposString = zpos.ToString("0.0##", CultureInfo.InvariantCulture);

                        // Each Waypoint must sit at least three levels below its street object, or
                        // a null parent makes this throw.
                        string parentsName = waypointsArray[i].parent.parent.parent.name;

                        command.CommandText = "INSERT INTO WayPoints (PosX, PosY, PosZ, OfStreet) VALUES (" + xposString + ", " + yposString + ", " + zposString + ", @ofStreet);";
                        // The street name is passed as a parameter, so quotes in it need no
                        // escaping.
                        command.Parameters.Add(new SqliteParameter("@ofStreet", parentsName));

                        command.ExecuteNonQuery();
                    }

                    connecton.Close();
                }
            }
            
        }
    }

    public void CreateDBWaypoints()
    {
        using (var connecton = new SqliteConnection(dataBaseName))
        {
            connecton.Open();

            using (var command = connecton.CreateCommand())
            {
                command.CommandText = "CREATE TABLE IF NOT EXISTS WayPoints(ID INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT,PosX FLOAT NOT NULL,PosY FLOAT  NOT NULL,PosZ FLOAT NOT NULL,OfStreet VARCHAR(90));";
                command.ExecuteNonQuery();
            }

            connecton.Close();
        }
    }
    public void CreateDBSections()
    {
        using (var connecton = new SqliteConnection(dataBaseName))
        {
            connecton.Open();

            using (var command = connecton.CreateCommand())
            {
                // SQLite checks these foreign keys only when foreign key enforcement is on for the
                // connection.
                command.CommandText = "CREATE TABLE IF NOT EXISTS Sections (ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,StartWaypointID INTEGER NOT NULL,EndWaypointID INTEGER NOT NULL,FOREIGN KEY(`StartWaypointID`) REFERENCES `WayPoints`(`ID`)FOREIGN KEY(`EndWaypointID`) REFERENCES `WayPoints`(`ID`)); ";
                command.ExecuteNonQuery();
            }

            connecton.Close();
        }
    }

    public void fillSectionsDB()
    {
        // Section k points at waypoints 2k-1 and 2k, so the third section gets 5 and 6.
        int sectionNumber = 1;
        Transform[] sectionsArray = parrent.transform.GetComponentsInChildren<Transform>();
        foreach (Transform section in sectionsArray)
        {
            if (section.name.StartsWith("Section"))
            {

                using (var connecton = new SqliteConnection(dataBaseName))
                {
                    connecton.Open();

                    using (var command = connecton.CreateCommand())
                    {
                        command.CommandText = "INSERT INTO Sections (StartWaypointID, EndWaypointID) VALUES (" + sectionNumber.ToString() + ", " + (sectionNumber + 1).ToString() + ");";

                        command.ExecuteNonQuery();
                    }

                    connecton.Close();
                }

                sectionNumber += 2;
            }
        }
    }


    public void CreateConectionsDB()
    {
        {
            int sectionNumber = 1;
            Transform[] sectionsArray = parrent.transform.GetComponentsInChildren<Transform>();
            foreach (Transform section in sectionsArray)
            {
                if (section.name.StartsWith("Section"))
                {

                    using (var connecton = new SqliteConnection(dataBaseName))
                    {
                        connecton.Open();

                        using (var command = connecton.CreateCommand())
                        {
                            // The first Section match creates the table and later matches have no
                            // effect; with no Section objects, no table is made.
                            command.CommandText = "CREATE TABLE IF NOT EXISTS Conections (ID    INTEGER NOT NULL,StartSectionID    INTEGER NOT NULL,SectionTwoID  INTEGER,SectionThreeID    INTEGER,SectionFourID INTEGER,PRIMARY KEY('ID' AUTOINCREMENT),FOREIGN KEY('SectionTwoID') REFERENCES 'Sections'('ID'),FOREIGN KEY('StartSectionID') REFERENCES 'Sections'('ID'),FOREIGN KEY('SectionFourID') REFERENCES 'Sections'('ID'),FOREIGN KEY('SectionThreeID') REFERENCES 'Sections'('ID')); ";
                            command.ExecuteNonQuery();
                        }

                        connecton.Close();
                    }

                    sectionNumber += 2;
                }
            }
        }
    }
}
