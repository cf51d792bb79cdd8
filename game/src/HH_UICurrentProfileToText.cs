using System;
using UnityEngine;

/// <summary>
/// Shows a profile's name in a text mesh.
/// </summary>
public static class HH_UICurrentProfileToText
{
	/// <summary>
	/// Writes the text and scales the mesh down, from its unit scale, until the text's estimated
	/// size fits the bounds.
	/// </summary>
	public static void SetText(string text, tk2dTextMesh mesh, Bounds bounds)
	{
		mesh.text = text;
		mesh.scale = Vector3.one;

		var size = mesh.GetEstimatedMeshBoundsForString(text).size;
		var fit = Math.Min(1f, Math.Min(bounds.size.x / size.x, bounds.size.y / size.y));
		mesh.scale = mesh.scale * fit;
	}
}
