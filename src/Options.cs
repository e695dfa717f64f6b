/*
 * Switches the pause canvas between its main menu panel and its options panel through the two
 * assigned buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class Options : MonoBehaviour
{
    public GameObject menuCanvas;

    public Button optionsbtn;
    public Button backbtn;

    GameObject menu;
    GameObject options;
    // Start is called before the first frame update
    void Start()
    {
        // These are the same child paths Menu uses: the first and second children of the canvas's
        // first child.
        menu = menuCanvas.transform.GetChild(0).GetChild(0).gameObject;
        options = menuCanvas.transform.GetChild(0).GetChild(1).gameObject;

        Button btnOptions = optionsbtn.GetComponent<Button>();
        btnOptions.onClick.AddListener(OpenOpions);

        Button btnBackToMenu = backbtn.GetComponent<Button>();
        btnBackToMenu.onClick.AddListener(BackToMenu);
    }

    void OpenOpions()
    {
        menu.SetActive(false);
        options.SetActive(true);
       
    }

    void BackToMenu()
    {
        menu.SetActive(true);
        options.SetActive(false);
    }
}
