using Mono.Data.Sqlite;
using System.Data;
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps carCount cars alive by spawning a random prefab on a random section whenever one is
/// missing.
/// </summary>
public class GenerateCar : MonoBehaviour
{
    [SerializeField] Transform carPrefabHolder;
    public List<Transform> carList = new List<Transform>();
    public int carCount = 1;
    int sectionCount;
    int randomSectionID;
    int startpointID;
    int endpointID;
   
    string dataBaseName = "URI=file:" + "Streets.db";
    DataBaseWaypointUser CarScript ;
    public GameObject waypointHolders;
    GameObject waypointHolder;

    void Awake()
    {
        // Prefab templates are children of this object, which is why Update compares childCount
        // against carCount + 1.
        carPrefabHolder = transform.Find("CarPrefabs");

        FillCarList(); //fills the list with the different car gameobjects that are the children of the parent carprefapcontainer
        SectionCountFromDB();
    }

    void Update()
    {
        
        // Spawns at most one car per frame; destroyed cars are replaced once their removal
        // completes.
        if (transform.childCount < (carCount + 1) )
        {
            SelectRandomSection();

            SpawnCar(GetwaypointPos(startpointID), GetwaypointPos(endpointID));
           
        }
        
    }

    /// <summary>
    /// Read once in Awake, so rebaking sections needs a restart to affect spawning.
    /// </summary>
    void SectionCountFromDB()                         //hole anzahl an sections in der tabelle damit wir die random section logic dementsprechen an bereite 
    {                                                 //falls das strasenssystem mehr wird kann einfach neu gebaked werden und funktioniert dann immernoch technisch
        using (var connecton = new SqliteConnection(dataBaseName))
        {
            connecton.Open();

            using (var command = connecton.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM Sections";

                using (IDataReader reader = command.ExecuteReader())
                {

                    while (reader.Read())
                    {
                        sectionCount = reader.GetInt32(0);
                    }
                }

            }
            connecton.Close();
        }
    }

    void SpawnCar(Vector3 startPos, Vector3 LookPoint) //instadiates the car 
    {
        // Throws if carList is empty.
        int carchoosen = UnityEngine.Random.Range(0, (carList.Count));
        GameObject carPrefab = carList[carchoosen].gameObject;
        Quaternion lookRot = Quaternion.LookRotation(LookPoint - startPos);
        GameObject newcar = Instantiate(carPrefab, startPos, lookRot, gameObject.transform);
        // Templates may be inactive in the holder, so the copy is activated explicitly.
        newcar.SetActive(true);
       
        CarScript = newcar.GetComponent<DataBaseWaypointUser>(); //access script that manages the logic of the car to be generated to be able to set the correct waypoints section
        // Set right after Instantiate, before the car's Start, so the car loads this section.
        CarScript.currentSection = randomSectionID;

        // Each car gets its own holder that it destroys together with itself.
        waypointHolder = new GameObject("waypointHolder " + newcar.name); //generates a waypoint parrent  object that can be deleted when its car is deleted
        waypointHolder.transform.SetParent(waypointHolders.transform);
        CarScript.waypointHolder = waypointHolder;
    }

    void FillCarList()  
    {
        int carPrefabs = carPrefabHolder.childCount;

        for (int i = 0; i < carPrefabs; i++)
        {
            Transform prefab = carPrefabHolder.transform.GetChild(i);

            carList.Add(prefab);
        }
    }

    void SelectRandomSection() //get info about The section the car will be
    {
        // The upper bound is exclusive, so sectionCount + 1 draws every section ID from 1 to
        // sectionCount.
        randomSectionID = UnityEngine.Random.Range(1, (sectionCount + 1));

        using (var connecton = new SqliteConnection(dataBaseName))
        {
            connecton.Open();

            using (var command = connecton.CreateCommand())
            {
                command.CommandText = "SELECT * FROM Sections WHERE ID = " + randomSectionID.ToString() + ";";

                using (IDataReader reader = command.ExecuteReader())
                {

                    while (reader.Read())
                    {
                        startpointID = reader.GetInt32(1);
                        endpointID = reader.GetInt32(2);
                    }
                }
            }

            connecton.Close();
        }
    }


    public Vector3 GetwaypointPos(int pointID) //get waypoint position
    {

        Vector3 pos = new Vector3(0, 0, 0);
        using (var connecton = new SqliteConnection(dataBaseName))
        {
            connecton.Open();

            using (var command = connecton.CreateCommand())
            {
                command.CommandText = "SELECT * FROM WayPoints WHERE ID = " + pointID.ToString() + ";";

                using (IDataReader reader = command.ExecuteReader())
                {

                    while (reader.Read())
                    {
                        float xpos = reader.GetFloat(1);
                        float ypos = reader.GetFloat(2);
                        float zpos = reader.GetFloat(3);
                        pos = new Vector3(xpos, ypos, zpos);
                    }
                }
            }

            connecton.Close();
            return pos;
        }
    }

}
