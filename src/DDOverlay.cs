/*
 * Shows a shared overlay while display requests are outstanding: DisplayOverlay and HideOverlay
 * adjust the static instance's counter, and the overlay is active only while that count is above
 * zero.
 */
using UnityEngine;

public class DDOverlay : MonoBehaviour {
  private static DDOverlay instance = null;

  private int mDisplayCount = 0;

  [SerializeField] private GameObject overlay = null;
  void Start() {
    overlay.active = false;
    instance = this;
  }
  void OnDestroy() {
    overlay = null;
  }

  public static void DisplayOverlay() {
    instance.mDisplayCount++;
    if (instance.overlay != null) {
      NGUITools.SetActive(instance.overlay, instance.mDisplayCount > 0);
    }
  }

  public static void HideOverlay() {
    instance.mDisplayCount--;
    if (instance.overlay != null) {
      NGUITools.SetActive(instance.overlay, instance.mDisplayCount > 0);
    }
  }
}
