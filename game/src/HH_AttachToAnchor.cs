using UnityEngine;

/// <summary>
/// Keeps an object at a screen anchor; HH_UIController turns it off while a window's scale animates.
/// </summary>
public class HH_AttachToAnchor : MonoBehaviour
{
}
