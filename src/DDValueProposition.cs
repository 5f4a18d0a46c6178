using UnityEngine;
using System.Collections;

/// <summary>
/// Splash overlay: Show instantiates the ValueProposition prefab from Resources under the main UI
/// camera, Start reveals the label after three seconds, and each click raises ClickCallback when it
/// has subscribers.
/// </summary>
public class DDValueProposition : MonoBehaviour
{
    public UILabel label;

    public delegate void ClickCallbackDelegate();

    public event ClickCallbackDelegate ClickCallback;

    public static DDValueProposition Show()
    {
        GameObject prefab = Resources.Load("Prefabs/ValueProposition") as GameObject;
        return NGUITools.AddChild(UICamera.mainCamera.gameObject, prefab).GetComponent<DDValueProposition>();
    }

    IEnumerator Start()
    {
        Debug.Log("VP Splash Screen Loaded...");
        yield return new WaitForSeconds(3f);
        Debug.Log("VP Splash Screen Clickable");
        NGUITools.SetActive(label.gameObject, true);
    }

    /// <summary>
    /// Clicks are not held back by the three-second delay; only the label waits.
    /// </summary>
    void OnClick(GameObject sender)
    {
        if (ClickCallback != null)
        {
            Debug.Log("Clickable Callback()");
            ClickCallback();
        }
    }
}
