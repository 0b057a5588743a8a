using System;

/// <summary>
/// The kinds of gun.
/// </summary>
public enum GunType
{
    Machinegun,
    Pistol,
    Shotgun,
    Sniper,
    Knife,
    Grenade
}

/// <summary>
/// A mask of gun kinds: the bit of each GunType is 1 shifted by its value.
/// </summary>
[Flags]
public enum EMGunType
{
    Machinegun = 1 << (int)GunType.Machinegun,
    Pistol = 1 << (int)GunType.Pistol,
    Shotgun = 1 << (int)GunType.Shotgun,
    Sniper = 1 << (int)GunType.Sniper,
    Knife = 1 << (int)GunType.Knife,
    Grenade = 1 << (int)GunType.Grenade
}
