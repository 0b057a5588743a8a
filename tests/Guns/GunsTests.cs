using System.Reflection;
using UnityEngine;
using Xunit;

public class GunsTests : EngineTest
{
    private static AudioClip Clip(float seconds)
    {
        return AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false);
    }

    private static GunSounds Sounds(out AudioSource source)
    {
        var go = new GameObject("gun");
        go.SetActive(false);
        source = go.AddComponent<AudioSource>();
        var sounds = go.AddComponent<GunSounds>();
        sounds.TakeSound = Clip(1);
        sounds.FireSound = Clip(1);
        sounds.DryFireSound = Clip(1);
        sounds.ReloadSound = Clip(2);
        sounds.ReloadSound2 = Clip(0.1f);
        sounds.ReloadSound3 = Clip(0.1f);
        go.SetActive(true);
        return sounds;
    }

    // A player's body whose animator reaches, below it, the networked gun standing for `local`.
    private static Animator NetworkGun(GameObject local, out AudioSource source)
    {
        var animator = Make<Animator>("body");
        var net = new GameObject("network gun");
        net.transform.SetParent(animator.transform);
        source = net.AddComponent<AudioSource>();
        net.AddComponent<bl_NetworkGun>().LocalGun = local;
        return animator;
    }

    [Fact]
    public void GunSounds_TakeFireDryFireAndStretchedReload()
    {
        var sounds = Sounds(out var source);
        Assert.Same(sounds.TakeSound, source.clip);
        Assert.True(source.isPlaying);

        sounds.spreadRange = new MinMaxRange { rangeStart = 10, rangeEnd = 20 };
        sounds.pitchRange = new MinMaxRange { rangeStart = 2, rangeEnd = 3 };
        sounds.OnFire();
        Assert.Same(sounds.FireSound, source.clip);
        Assert.InRange(source.spread, 10, 20);
        Assert.InRange(source.pitch, 2, 3);
        sounds.OnFire(false);
        Assert.Equal(1, source.pitch);

        sounds.OnCannotFire();
        Assert.Same(sounds.DryFireSound, source.clip);

        sounds.OnReload(0.5f);
        Assert.Same(sounds.ReloadSound, source.clip);
        Assert.Equal(4, source.pitch);
    }

    [Fact]
    public void GunSounds_SplitReloadPlaysSecondClipPerShellThenThird()
    {
        var sounds = Sounds(out var source);
        sounds.SplitReloadSound = true;
        sounds.OnReload(1, 2);
        Assert.Same(sounds.ReloadSound, source.clip);
        // Shells at 0.525 s and 1.05 s, the third clip a second later.
        Engine.Run(0.56f);
        Assert.Same(sounds.ReloadSound2, source.clip);
        Assert.True(source.isPlaying);
        Engine.Run(0.24f);
        Assert.False(source.isPlaying);
        Engine.Run(0.3f);
        Assert.True(source.isPlaying);
        Engine.Run(0.9f);
        Assert.Same(sounds.ReloadSound2, source.clip);
        Engine.Run(0.12f);
        Assert.Same(sounds.ReloadSound3, source.clip);
    }

    [Fact]
    public void GunSounds_FireWithDelayPlaysFollowUpOnDelaySourceOrItsOwn()
    {
        var sounds = Sounds(out var source);
        sounds.DelaySource = Make<AudioSource>();
        sounds.OnFireWithDelay(0.5f);
        Assert.Same(sounds.FireSound, source.clip);
        Assert.Equal(1, source.pitch);
        Engine.Run(0.52f);
        Assert.Same(sounds.FireSound, source.clip);
        Assert.Same(sounds.ReloadSound3, sounds.DelaySource.clip);
        Assert.True(sounds.DelaySource.isPlaying);

        sounds.DelaySource = null;
        sounds.OnFireWithDelay(0.5f);
        Engine.Run(0.52f);
        Assert.Same(sounds.ReloadSound3, source.clip);
    }

    [Fact]
    public void NetworkGunReload_LoopsTheLocalGunsReloadClipWhileInState()
    {
        var sounds = Sounds(out _);
        var animator = NetworkGun(sounds.gameObject, out var source);
        var reload = new NetworkGunReload();

        animator.EnterState(1.5f, reload);
        Assert.Same(sounds.ReloadSound, source.clip);
        Assert.Equal(1.5f, source.pitch);
        Engine.Run(3);
        Assert.True(source.isPlaying);
        animator.ExitState();
        Assert.False(source.isPlaying);
        Assert.False(source.loop);

        sounds.SplitReloadSound = true;
        animator.EnterState(1, reload);
        Assert.Same(sounds.ReloadSound2, source.clip);
        reload.m_clip = Clip(1);
        animator.EnterState(1, reload);
        Assert.Same(reload.m_clip, source.clip);
    }

    [Fact]
    public void NetworkGunShotVfx_FiresTheLocalGunsVfx()
    {
        var vfx = Make<GunVfx>("local gun");
        vfx.fireEffect = Make<ParticleSystem>("muzzle flash");
        NetworkGun(vfx.gameObject, out _).EnterState(1, new NetworkGunShotVfx());
        Assert.True(vfx.fireEffect.isPlaying);
    }

    [Fact]
    public void MaskExtesion_ConvertsAndChangesFlags()
    {
        Assert.Equal(GunType.Sniper, EMGunType.Sniper.GetTypeValue());
        Assert.Equal(EMGunType.Shotgun, GunType.Shotgun.GetFlagValue());

        var mask = EMGunType.Pistol;
        mask.SetType(GunType.Knife);
        Assert.True(mask.HasType(GunType.Knife));
        Assert.True(mask.HasType(GunType.Pistol));
        mask.UnsetType(GunType.Pistol);
        Assert.False(mask.HasType(GunType.Pistol));
        mask.ToggleType(GunType.Knife);
        mask.ToggleType(GunType.Grenade);
        Assert.Equal(EMGunType.Grenade, mask);
    }
}
