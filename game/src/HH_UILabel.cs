using UnityEngine;

/// <summary>
/// Writes into the text mesh on its object.
/// </summary>
public class HH_UILabel : MonoBehaviour
{
	public void Set(int value)
	{
		Set(value.ToString());
	}

	public void Set(string value)
	{
		GetComponent<tk2dTextMesh>().text = value;
	}
}
