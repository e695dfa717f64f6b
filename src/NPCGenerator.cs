/*
 * Keeps a fixed number of NPCs alive under this object. Awake collects the template NPCs found
 * under a child named NPCPrefabs and counts the rows of the Points table. Each Update checks the
 * child count and adds at most one NPC, cloned from a random template and placed at a random point
 * from the database. Each clone also gets its own empty holder object under pointHolders, and
 * NPCAI parents its destination markers there.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPCGenerator : MonoBehaviour
{
    string dataBaseName = "URI=file:PointsOfInterrests.db";
    public GameObject pointHolders;
    GameObject pointHolder;
    Transform npcPrefabHolder;
    /// <summary>
    /// Number of NPCs to keep alive at once, not counting the NPCPrefabs holder.
    /// </summary>
    public int characterCount = 1;
    int pointCount;

    //the list needed for all NPC to fill to spawn
    public List<Transform> NPCList = new List<Transform>();

    /// <summary>
    /// Only ever refers to the most recently spawned NPC's script.
    /// </summary>
    NPCAI aiScript;

    private void Awake()
    {
        // The templates are the direct children of this child, and FillCharacterList reads them in
        // sibling order.
        npcPrefabHolder = transform.Find("NPCPrefabs");

        FillCharacterList();
        PointCountFromDB();
    }

    void Update()
    {
        // The NPCPrefabs holder is itself a child of this object, hence the + 1. For example, with
        // characterCount 3, spawning goes on until there are 4 children: the holder plus three
        // NPCs.
        if (transform.childCount < (characterCount + 1))
        {
            
            SpawnNPC(GetRandomPointPos());
        }
        
    }

    void PointCountFromDB()
    {
        using (var connection = new SqliteConnection(dataBaseName))
        {
            connection.Open();

            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(ID) FROM Points";

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        pointCount = reader.GetInt32(0);
                    }
                }
            }

            connection.Close();
        }
    }

    void FillCharacterList()
    {
        int count = npcPrefabHolder.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform prefab = npcPrefabHolder.transform.GetChild(i);

            NPCList.Add(prefab);
        }
    }

    void SpawnNPC(Vector3 startPos)
    {
        //random spawn from name list
        int randName = UnityEngine.Random.Range(0, NPCList.Count);

        GameObject npcChild = Instantiate(NPCList[randName].gameObject, startPos, Quaternion.identity, transform);
        // The clone is activated explicitly so its NPCAI runs even when its template is inactive.
        npcChild.SetActive(true);

        aiScript = npcChild.GetComponent<NPCAI>();

        // The holder is named after the clone, for example "pointHolder " followed by the clone's
        // name. It is handed to NPCAI before that script's Start places its first marker.
        pointHolder = new GameObject("pointHolder " + npcChild.name);
        pointHolder.transform.SetParent(pointHolders.transform);

        aiScript.pointHolder = pointHolder;

    }

    /// <summary>
    /// Works the same way as NPCAI.GetRandomPointPos: it picks an ID in 1..pointCount, reads
    /// columns 1 to 3 as the position, and returns the zero vector when no row matches.
    /// </summary>
    public Vector3 GetRandomPointPos()
    {
        Vector3 pointPos = new Vector3(0, 0, 0);

        //Select a random point from database
        int randPoint = UnityEngine.Random.Range(1, pointCount + 1);

        using (var connection = new SqliteConnection(dataBaseName))
        {
            connection.Open();

            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT * FROM Points WHERE ID = @id;";
                command.Parameters.AddWithValue("@id", randPoint);

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        float locationx = reader.GetFloat(1);
                        float locationy = reader.GetFloat(2);
                        float locationz = reader.GetFloat(3);

                        pointPos = new Vector3(locationx, locationy, locationz);
                    }
                }
            }

            connection.Close();
            return pointPos;
        }
    }
}
