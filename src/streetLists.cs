using System.Collections.Generic;
using UnityEngine;

//get the sections and for each section get the directions

public class streetLists : MonoBehaviour
{
    public Streets streetList = new Streets();



    void Awake()
    {
        GetStreets();
    }

    /// <summary>
    /// Walks every descendant, not just direct children, so any nested object ending in "Street"
    /// counts.
    /// </summary>
    void GetStreets()
    {
        int currentSreet = 0;

        Transform[] childs = transform.GetComponentsInChildren<Transform>();
        foreach (Transform child in childs)
        {
            if (child.name.EndsWith("Street"))
            {
                //define which sectionlist to fill
                streetList.Street.Add(new Direction());

                //write down the street name
                streetList.Street[currentSreet].name = child.name;

                GetDirections(currentSreet, child);

                currentSreet++;
            }
        }
    }

    void GetDirections(int currentStreet, Transform parent)
    {
        int currentDirection = 0;

        // The street's own transform is handed in, as streets may repeat direction names.
        Transform[] childs = parent.GetComponentsInChildren<Transform>();

        streetList.Street[currentStreet].direction = new List<Sections>();
        foreach (Transform child in childs)
        {
            // Names starting with "Dir" are direction groups. currentDirection indexes the list,
            // so it must rise only when an entry is added.
            if (child.name.StartsWith("Dir"))
            {
                //define which direction list to fill
                streetList.Street[currentStreet].direction.Add(new Sections());

                //write down the section group name
                streetList.Street[currentStreet].direction[currentDirection].name = child.name;

                GetSections(currentStreet, currentDirection, child);

                currentDirection++;
            }
        }
    }


    void GetSections(int currentStreet, int currentDirection, Transform parent)
    {
        int currentSection = 0;

        // Sections are gathered from this direction's own transform, including nested ones, in
        // hierarchy order.
        Transform[] childs = parent.GetComponentsInChildren<Transform>();

        streetList.Street[currentStreet].direction[currentDirection].sections = new List<GameObject>();
        foreach (Transform child in childs)
        {
            if (child.name.StartsWith("Section"))
            {
                GameObject section = child.gameObject;
                streetList.Street[currentStreet].direction[currentDirection].sections.Add(section);

                currentSection++;

            }
        }
    }
}
