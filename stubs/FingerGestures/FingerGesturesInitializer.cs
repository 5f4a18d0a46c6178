// Stand-in for the FingerGestures input library (FingerGesturesInitializer): a plain component with no work.
using UnityEngine;

/// <summary>SessionManager instantiates it when the gesture objects are gone; nothing needs setting up here.</summary>
public class FingerGesturesInitializer : MonoBehaviour
{
}
