using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One location's progress: the level of each upgrade bought there.
/// </summary>
public class HH_LocationSaveData
{
	public Dictionary<int, int> UpgradeLevels = new Dictionary<int, int>();

	/// <summary>
	/// 0 when the upgrade has not been bought.
	/// </summary>
	public int GetUpgradeLevel(int id)
	{
		int level;
		return UpgradeLevels.TryGetValue(id, out level) ? level : 0;
	}

	public void SetUpgradeLevel(int id, int level)
	{
		UpgradeLevels[id] = level;
	}

	/// <summary>
	/// "id:level" pairs split by ','.
	/// </summary>
	public override string ToString()
	{
		return string.Join(",", UpgradeLevels.Select(pair => pair.Key + ":" + pair.Value));
	}

	public static HH_LocationSaveData FromString(string data)
	{
		var location = new HH_LocationSaveData();
		foreach (var pair in data.Split(',').Where(pair => pair != string.Empty))
		{
			var parts = pair.Split(':');
			location.SetUpgradeLevel(int.Parse(parts[0]), int.Parse(parts[1]));
		}

		return location;
	}
}
