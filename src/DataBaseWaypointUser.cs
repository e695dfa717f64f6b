/*
 * Drives one car through a street graph stored in Streets.db, one section at a time. A Sections
 * row names a start and an end waypoint. The car places two marker objects there under
 * waypointHolder and steers at them in turn. Once both are passed, it switches to the section
 * drawn at random from the Conections row of the old section, re-reads that section's points and
 * replaces the markers. When a dead-end section is finished, it destroys itself instead. Start
 * needs currentSection and waypointHolder set beforehand, which the spawner does right after
 * Instantiate. Trigger callbacks for the car layer set flags that change the target speed.
 */
using Mono.Data.Sqlite;
using System.Data;
using System;
using UnityEngine;
using System.Collections.Generic;

public class DataBaseWaypointUser : MonoBehaviour
{
    /// <summary>
    /// Also copied into rotationSpeed at Start, so faster cars also turn faster.
    /// </summary>
    public float speed = 10;
    private float rotationSpeed;
    /// <summary>
    /// Per frame the Lerp factor is this times deltaTime, e.g. 10 × 0.016 ≈ 0.16 at 60 fps, closing
    /// about a sixth of the gap.
    /// </summary>
    private float speedTranisionTime = 10;
    private float currentspeed;
    /// <summary>
    /// Only while this is set do speedup and reverse change the target speed.
    /// </summary>
    private bool stopTrigger = false;
    private bool speedup = false;
    private bool reverse = false;
    public int currentSection;
    private float visionLength = 4;
    private float visionMultiplier = .3f;
    string dataBaseName = "URI=file:" + "Streets.db";

    
    
    public GameObject waypointHolder;
    public GameObject waypointSource;

    const int CAR_LAYER = 3;


    BoxCollider vision;
    Transform child;
    public List<Transform> waypointList;
    /// <summary>
    /// Index into waypointList; reaching waypointList.Count, which is 2 after
    /// PlaceStartAndEndPoint, ends the section.
    /// </summary>
    int currentPoint;
    const int MIN_DISTANCE = 1;
    Vector3 currentPointPos;
    RaycastHit hit;
    int nextSection;
    /// <summary>
    /// Set when the Conections row for the current section lists no follow-up; nothing in this
    /// class clears it.
    /// </summary>
    bool deleteCar;
    /// <summary>
    /// Set on reaching any waypoint while deleteCar is set; both flags are needed before the car is
    /// destroyed.
    /// </summary>
    bool isEndPoint;
    int startpointID;
    int endpointID;
    int sectionTwo;
    int sectionThree;
    int sectionFour;

    void Start()
    {
        child = gameObject.transform.GetChild(0);
        vision = child.GetComponentInChildren<BoxCollider>();
        rotationSpeed = speed; 
        // Options are read before the waypoints, so the next section is already chosen while the
        // car drives the current one.
        GetNextSectionOptions(); //next section
        GetWaypointsFromCurrentSection();
        PlaceStartAndEndPoint();

       
    }

    // Update is called once per frame
    void Update()
    {


        // The target is cached before NewCurrentPoint advances the index. NewCurrentSection then
        // resets the index before the next frame reads it.
        currentPointPos = waypointList[currentPoint].transform.position;

      

        NewCurrentPoint();

        NewCurrentSection();


        MoveAndRotateObject(); //bewegt das objekt an den nächsten waypoint

    }


    private void MoveAndRotateObject()
    {
        float currentspeedWouldBe = speed;
        if (stopTrigger == true)
        {

            // A car behind: drive on at speed; one close ahead: reverse; otherwise back off.
            if (speedup == true)
            {
                currentspeedWouldBe = speed;
            }
            else if (reverse == true)
            {
                currentspeedWouldBe = -speed;
            }
            else
            {
                // Car in the trigger but neither ray case applies: back off at half speed, so
                // speed 10 gives -5.
                currentspeedWouldBe = -speed/2;
            }
            
        }


        // Mathf.Lerp clamps t to 0..1, so a long frame lands on the target instead of
        // overshooting.
        currentspeed = Mathf.Lerp(currentspeed, currentspeedWouldBe, speedTranisionTime * Time.deltaTime);

        if (child)
        {
            // The box length grows with speed: speed 10 gives 4 + 10 × 0.3 = 7, and speed -10
            // gives 1.
            vision.size = new Vector3(vision.size.x, vision.size.y, visionLength + currentspeed * visionMultiplier);
            // Center z is 1 + speed × 0.15, so speed 10 gives 2.5 and speed -10 gives -0.5.
            vision.center = new Vector3(vision.center.x, vision.center.y, visionLength / 4 + currentspeed * (visionMultiplier / 2));
        }

        

        // rotate
        Quaternion desiredRotation = Quaternion.LookRotation(currentPointPos - transform.position);
        // Slerp moves part of the way each frame, and Translate works in local space along the new
        // forward axis, so negative speed drives backwards.
        transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, rotationSpeed * Time.deltaTime);
        // move
        transform.Translate(0, 0, currentspeed * Time.deltaTime);

    }


    private void NewCurrentSection()
    {
        if (currentPoint >= waypointList.Count)
        {
            currentPoint = 0;
            currentSection = nextSection;
            // Options for the new section are queried now, so deleteCar can be set on entering a
            // dead end.
            GetNextSectionOptions();
            GetWaypointsFromCurrentSection();

            DeleteOldPoints();

            // For a dead-end section the flags are set on entering it and on reaching its first
            // marker, so the car disappears after finishing that section.
            if (deleteCar && isEndPoint) //wenn das auto am ende angekommen ist wird es gelöscht
            {
                // Destroy takes effect at the end of the frame, so PlaceStartAndEndPoint below
                // still runs.
                Destroy(waypointHolder);
                Destroy(gameObject);
            }

            //platzieren von start und endpoint

            PlaceStartAndEndPoint();
        }
    }

    private void NewCurrentPoint()
    {
        if (Vector3.Distance(transform.position, currentPointPos) < MIN_DISTANCE) //<1  extra um nah ran zu fahren  , zum  bremsen da auto ansonsten zu weit weg ist
        {
            currentPoint++;
            if (deleteCar)
            {
                isEndPoint = true;
            }
        }
    }

    private void PlacePoint(Vector3 Pos)
    {
        // Markers are parented to this car's holder, so destroying the holder removes them all.
        GameObject newWaypoint = Instantiate(waypointSource, Pos, Quaternion.identity, waypointHolder.transform);

        waypointList.Add(newWaypoint.transform);
    }

    private void PlaceStartAndEndPoint() //platzieren von start und endpoint vom zu fahrenden street teil
    {
        // A fresh list means exactly two entries per section: start, then end.
        waypointList = new List<Transform>();
        PlacePoint(GetwaypointPos(startpointID));
        PlacePoint(GetwaypointPos(endpointID));

    }

    private void DeleteOldPoints()
    {
        for (int i = 0; i < waypointList.Count; i++)
        {
            Destroy(waypointList[i].gameObject);
        }
    }

    private void GetWaypointsFromCurrentSection()
    {
        using (var connecton = new SqliteConnection(dataBaseName))
        {
            connecton.Open();

            using (var command = connecton.CreateCommand())
            {
                // Columns 1 and 2 are the start and end waypoint IDs. If no row matches, the
                // previous IDs stay.
                command.CommandText = "SELECT * FROM Sections WHERE ID = " + currentSection.ToString() + ";";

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


    public Vector3 GetwaypointPos(int pointID)
    {

        // Stays the origin when no WayPoints row has this ID.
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
                        // Columns 1 to 3 are PosX, PosY and PosZ; column 0 is the ID.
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

    private void GetNextSectionOptions()
    {
        using (var connecton = new SqliteConnection(dataBaseName))
        {
            connecton.Open();

            using (var command = connecton.CreateCommand())
            {           
                command.CommandText = "SELECT * FROM Conections WHERE StartSectionID = " + currentSection.ToString() + ";"; //gets all posibilities for the next section

                using (IDataReader reader = command.ExecuteReader())
                {

                    while (reader.Read())
                    {
                        // The count restarts for each row, so with several rows for one start
                        // section the last row with options decides.
                        int sectionChooiceCount = 0;

                        //checks whether the options are null, if not adds them to a int array
                        sectionChooiceCount = CheckSectionOptions(reader, sectionChooiceCount);
        

                        //random choice for the next section
                        if (sectionChooiceCount != 0)
                        {
                            SelectRandomSectionFromOptions(sectionChooiceCount);

                        }
                        else //wenn es keine opionen gab = das Auto wird gelöscht
                        {
                            // All three options NULL marks a dead end. No row at all leaves
                            // deleteCar and nextSection unchanged.
                            deleteCar = true;
                        }
                    }
                }
            }

            connecton.Close();
        }
    }

    /// <summary>
    /// Each non-null column takes the next free choice, so a NULL before it leaves no gap, and
    /// count says how many were non-null.
    /// </summary>
    private int CheckSectionOptions(IDataReader reader, int sectionChooiceCount)
    {
        if (!Convert.IsDBNull(reader["SectionTwoID"]))
        {
            sectionTwo = reader.GetInt32(2);
            sectionChooiceCount += 1;
        }

        if (!Convert.IsDBNull(reader["SectionThreeID"]))
        {
            // Example: SectionTwoID NULL, SectionThreeID 7 and SectionFourID 9 give sectionTwo 7,
            // sectionThree 9 and count 2.
            SectionOption(sectionChooiceCount) = reader.GetInt32(3);
            sectionChooiceCount += 1;
        }

        if (!Convert.IsDBNull(reader["SectionFourID"]))
        {
            SectionOption(sectionChooiceCount) = reader.GetInt32(4);
            sectionChooiceCount += 1;
        }

        return sectionChooiceCount;
    }

    /// <summary>
    /// The field that holds choice index (0 to 2), in the order the switch below picks them.
    /// </summary>
    private ref int SectionOption(int index)
    {
        if (index == 0)
        {
            return ref sectionTwo;
        }
        if (index == 1)
        {
            return ref sectionThree;
        }
        return ref sectionFour;
    }

    private void SelectRandomSectionFromOptions(int sectionChooiceCount) //random choice for the next section
    {
        // Range with int bounds excludes the upper bound, so choices are 1..count.
        int sectionChoosen = UnityEngine.Random.Range(1, (sectionChooiceCount + 1));

        // Values left from earlier sections are never picked, because the draw stops at count.
        switch (sectionChoosen)
        {
            case 1:
                nextSection = sectionTwo;
                break;
            case 2:
                nextSection = sectionThree;
                break;
            case 3:
                nextSection = sectionFour;
                break;
            default:
                break;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == CAR_LAYER)
        {
            stopTrigger = true;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == CAR_LAYER)
        {
            // The ray is as long as the vision box. A car within 3 units ahead sets reverse; one
            // farther ahead leaves the flags unchanged.
            if (Physics.Raycast(transform.position, transform.forward, out hit, vision.size.z, 1 << CAR_LAYER))
            {
                if (hit.distance < 3 && hit.distance > 0)
                {
                    reverse = true;
                    speedup = false;
                }
            }
            else
            {
                reverse = false;
            }


            // The rear ray runs second, so a car behind overrides a reverse set just above.
            if (Physics.Raycast(transform.position, -transform.forward, out hit, vision.size.z, 1 << CAR_LAYER))
            {
                // True for any positive hit distance.
                if (-hit.distance < 0)
                {
                    speedup = true;
                    reverse = false;
                }
            }
            else
            {
                speedup = false;
            }


            stopTrigger = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == CAR_LAYER)
        {
            // Any car-layer collider leaving clears all three flags, even while another car is
            // still inside.
            stopTrigger = false;
            speedup = false;
            reverse = false;
        }
    }
}
