using UnityEngine;

/// <summary>
/// Holds a slider and widget container; Start and Update are empty.
/// </summary>
public class DDSliderScale : MonoBehaviour {

  public UISlider slider;
  public UIWidget widgetContainer;
  void Start () {
  
  }
  
  // Update is called once per frame
  void Update () {
  
  }
}
