/*
 * Sends an NPC to a random point of interest stored in a SQLite table named Points. Start first
 * counts the table's rows and then draws a random row to find a position. It places a marker
 * prefab there and makes that marker the NavMeshAgent's destination. Each frame the destination is
 * refreshed. Once the NPC is within one unit of the marker, both the marker and the NPC are
 * destroyed.
 */
using UnityEngine;
using UnityEngine.AI;
using Mono.Data.Sqlite;
using System;

public class NPCAI : MonoBehaviour
{
    [SerializeField]
    private NavMeshAgent agent;
    [SerializeField]
    public Transform target;
    [SerializeField]
    public GameObject pointHolder;


    /// <summary>
    /// Prefab cloned as the destination marker; each clone is parented under pointHolder.
    /// </summary>
    public GameObject pointSource;

    /// <summary>
    /// Same connection string as NPCGenerator, so both scripts read the same Points table.
    /// </summary>
    string dataBaseName = "URI=file:PointsOfInterrests.db";
    int pointCount;

    void Start()
    {
        agent = transform.GetComponent<NavMeshAgent>();
        
        // Must run before GetRandomPointPos, which draws IDs in 1..pointCount. If pointCount were
        // still 0, Random.Range(1, 1) would always return 1.
        PointCountFromDB();
        PlacePoint(GetRandomPointPos());
    }

    void Update()
    {
        if(target != null)
        {
            agent.SetDestination(target.position);
        }
        
        // Because NPCGenerator spawns each NPC as its own child, destroying this NPC lowers the
        // generator's child count, and the generator then spawns a replacement.
        if(Vector3.Distance(transform.position, target.position) < 1)
        {
            Destroy(target.gameObject);
            Destroy(transform.gameObject);
        }
        
    }

    void PlacePoint(Vector3 Pos)
    {
        // pointHolder is assigned by NPCGenerator.SpawnNPC right after instantiation, which is
        // before this object's Start runs.
        GameObject point = Instantiate(pointSource, Pos, Quaternion.identity, pointHolder.transform);
        target = point.transform;
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so pointCount + 1 picks every ID from 1 to
    /// pointCount. If no row matches, the zero vector is returned.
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
                // Columns are read by position, so the table must keep x, y and z in columns 1 to
                // 3.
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
                        // COUNT returns a single row, so this assignment runs once.
                        pointCount = reader.GetInt32(0);
                    }
                }
            }

            connection.Close();
        }
    }
}
