using UnityEngine;

/// <summary>
/// Pause menu toggled by Escape or the resume button; freezes player and camera while open.
/// </summary>
public class Menu : MonoBehaviour

{
    private bool activeMenu;


    public GameObject menuCanvas;

    public GameObject player;
    public GameObject cam;
    CameraMovement camScript;

    GameObject menu;
    GameObject options;
    public UnityEngine.UI.Button resumebtn;


    // Start is called before the first frame update
    void Start()
    {

        menuCanvas.SetActive(false);
        camScript = cam.GetComponent<CameraMovement>();


        UnityEngine.UI.Button btnresume = resumebtn.GetComponent<UnityEngine.UI.Button>();
        btnresume.onClick.AddListener(ChangeActiveBool);

        // Expects the canvas first child to hold the main menu at index 0 and options at index 1;
        // Options.cs uses the same layout.
        menu = menuCanvas.transform.GetChild(0).GetChild(0).gameObject;
        options = menuCanvas.transform.GetChild(0).GetChild(1).gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ChangeActiveBool();

        }
    }

    /// <summary>
    /// Deactivating the player stops its scripts and physics; the camera script is a separate
    /// object so it is disabled separately.
    /// </summary>
    void TurnOffMenu() //turns menu off and unfreezes the character as well as locking the mouse again
    {

        menuCanvas.SetActive(false);

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        player.SetActive(true);
        camScript.enabled = true;

        
       
    }

    void TurnOnMenu() //turns menu on and freezes the character as well as freeing the mouse
    {

        menuCanvas.SetActive(true);
        // Always reopens on the main page, even if options was open when the menu closed.
        options.SetActive(false);
        menu.SetActive(true);



        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        player.SetActive(false);
        camScript.enabled = false;

    }

    void ChangeActiveBool()
    {
        // The early return keeps the second check from immediately closing the menu just opened.
        if(activeMenu == false)
        {
            activeMenu = true;
            TurnOnMenu();

            return;
        }

        if (activeMenu == true)
        {
            activeMenu = false;
            TurnOffMenu();
           
        }
    }


}
