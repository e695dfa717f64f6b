using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Mirrors the slider value into the label every frame. Expects the slider at child 1 and the text
/// at child 2.
/// </summary>
public class optionSliders : MonoBehaviour
{
    public Slider slider;
    TMP_Text number;
   
    // Start is called before the first frame update
    void Start()
    {
        // Overwrites any slider assigned in the inspector.
        slider = transform.GetChild(1).gameObject.GetComponent<Slider>();
        number = transform.GetChild(2).gameObject.GetComponent<TMP_Text>();

    }

    // Update is called once per frame
    void Update()
    {
        number.text = slider.value.ToString();
      
    }
}
