using UnityEngine;

public class ScriptTest : MonoBehaviour
{
    public int sectionChooiceCount = 3;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The int overload excludes the upper bound, so with 3 this logs only 1 or 2.
        Debug.Log(UnityEngine.Random.Range(1,sectionChooiceCount));
    }
}
