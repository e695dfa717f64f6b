using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Quit button; Application.Quit does nothing in the editor, hence the log line.
/// </summary>
public class Quit : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Button btnquit = gameObject.GetComponent<Button>();

        btnquit.onClick.AddListener(CloseProgram);

    }

    void CloseProgram()
    {
        Debug.Log("Quiting game");
        Application.Quit();
    }
}
