using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 13 to 20: the first-person player, the pause menu and the small scripts around them.
/// </summary>
public class PlayerTests : SceneTest
{
    static Slider MakeSlider(GameObject parent, float value)
    {
        var slider = Make("Slider", parent).AddComponent<Slider>();
        slider.value = value;
        return slider;
    }

    static CameraMovement MakeCamera(GameObject orientation)
    {
        var look = Make("Camera").AddComponent<CameraMovement>();
        // Slider value 2 sets the turn rate: ten frames at axis 1 give 40 degrees, 4 per frame.
        look.slider = MakeSlider(null, 2);
        look.orientation = orientation.transform;
        return look;
    }

    /// <summary>
    /// Returns what run writes to Console.Out, with the console put back afterwards.
    /// </summary>
    static string Output(Action run)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        run();
        Console.SetOut(console);
        return output.ToString();
    }

    [Fact]
    public void MouseLockedTurnsCameraWithPitchClampedAndOrientationByYawOnly()
    {
        GameObject orientation = Make("Orientation");
        CameraMovement look = MakeCamera(orientation);
        Input.SetAxis("Mouse X", 1);
        Input.SetAxis("Mouse Y", 1);

        PlayerLoop.Run(10);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        // Mouse Y at +1 lowers the pitch angle, so pitch is -40, looking up, while yaw is +40.
        Vector3 expected = Quaternion.Euler(-40, 40, 0) * new Vector3(0, 0, 1);
        Assert.True(Vector3.Distance(expected, look.transform.forward) < 1e-3f);
        // The orientation takes yaw only, so its forward stays level.
        Assert.True(Vector3.Distance(Quaternion.Euler(0, 40, 0) * new Vector3(0, 0, 1), orientation.transform.forward) < 1e-3f);

        // Fifty frames at 4 degrees would give -200 degrees of pitch; forward.y near 1 shows it
        // stops at straight up.
        PlayerLoop.Run(40);
        Assert.True(look.transform.forward.y > 0.999f);
    }

    [Fact]
    public void CameraHolderStandsOnItsPositionEveryFrame()
    {
        GameObject target = Make("CameraPos", null, 1, 2, 3);
        GameObject holder = Make("CameraHolder");
        holder.AddComponent<camerplacer>().cameraPosition = target.transform;

        PlayerLoop.Run(1);
        target.transform.position = new Vector3(-4, 5, 6);
        PlayerLoop.Run(1);

        Assert.Equal(new Vector3(-4, 5, 6), holder.transform.position);
    }

    [Fact]
    public void PlayerMovesAlongOrientationCappedBySliderWithDragOnGround()
    {
        // The box top is at y = 0, and layer 8 matches whatIsGround = 1 << 8, so the player starts
        // on ground.
        var ground = Make("Ground", null, 0, -0.5f, 0).AddComponent<BoxCollider>();
        ground.gameObject.layer = 8;
        ground.size = new Vector3(100, 1, 100);
        GameObject player = Make("Player", null, 0, 1, 0);
        GameObject orientation = Make("Orientation", player, 0, 1, 0);
        // Yaw 90 turns the orientation's forward to +x, so Vertical input moves along x and z
        // stays 0.
        orientation.transform.rotation = Quaternion.Euler(0, 90, 0);
        var body = player.AddComponent<Rigidbody>();
        var movement = player.AddComponent<PlayerMovmentScript>();
        movement.slider = MakeSlider(null, 6);
        movement.orientation = orientation.transform;
        movement.playerHeight = 2;
        movement.drag = 5;
        movement.whatIsGround = 1 << 8;
        Input.SetAxis("Vertical", 1);

        PlayerLoop.Run(100);
        Assert.True(player.transform.position.x > 3);
        Assert.Equal(0, player.transform.position.z, 3);
        // Slider value 6 is the speed cap; the lower bound shows the player got close to it.
        Assert.InRange(body.velocity.magnitude, 4, 6.01f);
        Assert.Equal(5, body.drag);

        // Ten units up, the ground check fails, and drag drops to 0 after one frame.
        player.transform.position = new Vector3(0, 10, 0);
        PlayerLoop.Run(1);
        Assert.Equal(0, body.drag);
    }

    /// <summary>
    /// The canvas holds the main page at 0 and the options page at 1 under its first child.
    /// </summary>
    static (GameObject canvas, Menu menu, Options options) MakeMenu()
    {
        GameObject canvas = Make("Canvas");
        GameObject pages = Make("Pages", canvas);
        GameObject main = Make("MainPage", pages);
        GameObject optionsPage = Make("OptionsPage", pages);
        GameObject manager = Make("MenuManager");
        var menu = manager.AddComponent<Menu>();
        menu.menuCanvas = canvas;
        menu.player = Make("Player");
        menu.cam = MakeCamera(Make("Orientation")).gameObject;
        menu.resumebtn = Make("Resume", main).AddComponent<Button>();
        var options = manager.AddComponent<Options>();
        options.menuCanvas = canvas;
        options.optionsbtn = Make("Options", main).AddComponent<Button>();
        options.backbtn = Make("Back", optionsPage).AddComponent<Button>();
        return (canvas, menu, options);
    }

    [Fact]
    public void EscapeOpensTheMenuAndResumeClosesIt()
    {
        (GameObject canvas, Menu menu, Options options) = MakeMenu();
        // A first frame runs the scripts' startup, so the button listeners exist before onClick is
        // invoked.
        PlayerLoop.Run(1);
        // The options page is left open to check that Escape brings back the main page.
        options.optionsbtn.onClick.Invoke();

        Input.PressKey(KeyCode.Escape);
        PlayerLoop.Run(1);
        Assert.True(canvas.activeSelf);
        Assert.True(canvas.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.False(canvas.transform.GetChild(0).GetChild(1).gameObject.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Assert.False(menu.player.activeSelf);
        // The camera object stays active; only its CameraMovement is disabled.
        Assert.False(menu.cam.GetComponent<CameraMovement>().enabled);

        // Resume takes effect within the invoke, with no frame in between.
        menu.resumebtn.onClick.Invoke();
        Assert.False(canvas.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Assert.True(menu.player.activeSelf);
        Assert.True(menu.cam.GetComponent<CameraMovement>().enabled);
    }

    [Fact]
    public void OptionsButtonShowsTheOptionsPageAndBackTheMainPage()
    {
        (GameObject canvas, Menu menu, Options options) = MakeMenu();
        PlayerLoop.Run(1);
        GameObject main = canvas.transform.GetChild(0).GetChild(0).gameObject;
        GameObject optionsPage = canvas.transform.GetChild(0).GetChild(1).gameObject;

        options.optionsbtn.onClick.Invoke();
        Assert.False(main.activeSelf);
        Assert.True(optionsPage.activeSelf);

        options.backbtn.onClick.Invoke();
        Assert.True(main.activeSelf);
        Assert.False(optionsPage.activeSelf);
    }

    [Fact]
    public void SliderLabelShowsTheSliderValueEachFrame()
    {
        GameObject group = Make("SpeedGroup");
        Make("Name", group);
        Slider slider = MakeSlider(group, 2.5f);
        // The group holds name, slider and label in this child order.
        var label = Make("Value", group).AddComponent<TMP_Text>();
        group.AddComponent<optionSliders>();

        PlayerLoop.Run(1);
        // No fixed decimals: 2.5 shows as "2.5" and 7 as "7".
        Assert.Equal("2.5", label.text);
        slider.value = 7;
        PlayerLoop.Run(1);
        Assert.Equal("7", label.text);
    }

    [Fact]
    public void QuitButtonLogsAndStopsThePlayerLoop()
    {
        var button = Make("Quit").AddComponent<Button>();
        button.gameObject.AddComponent<Quit>();
        PlayerLoop.Run(1);

        Assert.Equal("Quiting game", Output(button.onClick.Invoke).Trim());
        // Run returns the number of frames it ran; 0 means the loop stays stopped after the quit.
        Assert.Equal(0, PlayerLoop.Run(5));
    }

    [Fact]
    public void ScriptTestLogsFromOneToBelowTheCount()
    {
        Make("Test").AddComponent<ScriptTest>().sectionChooiceCount = 3;

        string output = Output(() => PlayerLoop.Run(200));

        // Values repeat across frames, so duplicates are dropped; with a count of 3, only 1 and 2
        // appear.
        Assert.Equal(new[] { "1", "2" }, output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()).Distinct().OrderBy(line => line));
    }
}
