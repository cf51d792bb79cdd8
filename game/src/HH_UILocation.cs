/*
 * Registers itself as the shared Instance on Awake; Activate shows its object.
 */
using UnityEngine;

public class HH_UILocation : MonoBehaviour
{
	public static HH_UILocation Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	public void Activate()
	{
		gameObject.SetActive(true);
	}
}
