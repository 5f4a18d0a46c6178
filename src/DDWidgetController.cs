/*
 * Static access to a single scene instance, set in Start, for showing and hiding the status bar,
 * chat tab and navigation bar; these calls need Start to have run first. The selected navbar tab
 * is kept in a static field, which stays valid when the instance changes.
 */
using UnityEngine;

public class DDWidgetController : MonoBehaviour {
  public enum NavbarState {
    None,
    News,
    Missions,
    Map,
    Market,
    More,
  }

  private static DDWidgetController instance = null;

  [SerializeField] private GameObject statusBar;
  [SerializeField] private GameObject chatTab;
  [SerializeField] private GameObject navigationBar;

  private static NavbarState mNavState = NavbarState.Map;

  void Start() {
    instance = this;
  }

  public static void Display(bool statusBar, bool chatTab, bool navigationBar) {
    if (statusBar) {
      DisplayStatusBar();
    } else {
      HideStatusBar();
    }

    if (chatTab) {
      DisplayChatTab();
    } else {
      HideChatTab();
    }

    if (navigationBar) {
      DisplayNavigationBar();
    } else {
      HideNavigationBar();
    }
  }

  public static void DisplayStatusBar() {
    // The status bar is hidden by moving its anchor offset to 400 rather than deactivating it, and
    // shown by moving it back to 0.
    instance.statusBar.GetComponent<UIAnchor>().absoluteOffset.y = 0;
  }

  public static void HideStatusBar() {
    instance.statusBar.GetComponent<UIAnchor>().absoluteOffset.y = 400;
  }

  public static void DisplayChatTab() {
    // During a tutorial the chat tab stays as it is; hiding always works.
    if (SingletonMonoBehaviour<TutorialManager>.Instance.InTutorial) {
      return;
    }
    NGUITools.SetActive(instance.chatTab, true);
  }

  public static void HideChatTab() {
    NGUITools.SetActive(instance.chatTab, false);
  }

  public static void DisplayNavigationBar() {
    NGUITools.SetActive(instance.navigationBar, true);
  }

  public static void HideNavigationBar() {
    NGUITools.SetActive(instance.navigationBar, false);
  }

  public static void SetNavigationTab(NavbarState newNavbarState) {
    // The MainMenu tab changes first, then the stored state; setting NavState directly changes
    // only the stored value.
    instance.navigationBar.GetComponent<MainMenu>().SetTab(newNavbarState);
    mNavState = newNavbarState;
  }

  public static void SetMissionIcon(int numActive) {
    instance.navigationBar.GetComponent<MainMenu>().SetMissionIcon(numActive);
  }

  public static NavbarState NavState {
    get { return mNavState; }
    set { mNavState = value; }
  }
}
