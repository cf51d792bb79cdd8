using UnityEngine;

/// <summary>
/// Marks a text mesh whose text is localized; HH_ProfileController turns it off for a player's name.
/// </summary>
public class HH_LocalizableText : MonoBehaviour
{
}
