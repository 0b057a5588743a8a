using UnityEngine;

public static class MaskExtesion
{
	#region Type Extension

	/// <summary>
	/// Get the GunType value of a single flag
	/// </summary>
	public static GunType GetTypeValue(this EMGunType flag)
	{
		// Returns the index of the highest set bit. For example, a flag of 8 gives 3. Both 0 and 1
		// give 0, and a combined mask gives only its highest type.
		int value = (int)flag;
		int index = 0;
		while (value > 1)
		{
			value >>= 1;
			index++;
		}
		return (GunType)index;
	}

	/// <summary>
	/// Get the bitwise flag value of GunType type
	/// </summary>
	public static EMGunType GetFlagValue(this GunType type)
	{
		// Type 3 gives 8. Because C# masks an int shift count to five bits, type 32 would wrap
		// around to 1.
		return (EMGunType)(1 << (int)type);
	}

	/// <summary>
	/// return if the mask as given type
	/// </summary>
	public static bool HasType(this EMGunType mask, GunType type)
	{
		EMGunType flag = type.GetFlagValue();
		// This checks that every bit of the flag is set, not merely that the two overlap.
		return ((mask & flag) == flag);
	}

	/// <summary>
	/// assign given type to the mask
	/// </summary>
	public static void SetType(ref this EMGunType mask, GunType type)
	{
		EMGunType flag = type.GetFlagValue();
		mask |= flag;
	}

	/// <summary>
	/// remove given type to the mask
	/// </summary>
	public static void UnsetType(ref this EMGunType mask, GunType type)
	{
		EMGunType flag = type.GetFlagValue();
		mask &= ~flag;
	}

	/// <summary>
	/// if the mask has type then remove it, if not, assign it to the mask
	/// </summary>
	public static void ToggleType(ref this EMGunType mask, GunType type)
	{
		EMGunType flag = type.GetFlagValue();
		mask ^= flag;
	}
	#endregion
} 
