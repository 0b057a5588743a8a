/*
 * Tests how the gun drives its animator, its sounds, the networked gun's animator states and the
 * gun-type flag helpers. Sounds and Gun fill their components while the object is inactive and
 * then activate it; Gun also sets private fields by reflection. This way the components start with
 * their references in place. Timings are checked by running the engine clock.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class GunsTests : EngineTest
{
    private static AudioClip Clip(float seconds)
    {
        // Clips are made at 1000 samples per second, so a clip lasts the given number of seconds;
        // Clip(0.1f) holds 100 samples.
        return AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false);
    }

    private static GunSounds Sounds(out AudioSource source)
    {
        var go = new GameObject("gun");
        // Kept inactive while the clips are set, so activating it plays the take sound with the
        // clips already assigned.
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
        // LocalGun is the gun whose clips and effects the network states use, as the reload and
        // vfx tests check.
        net.AddComponent<bl_NetworkGun>().LocalGun = local;
        return animator;
    }

    /// <summary>
    /// Records what the shotgun reload calls back: shells added and whether the reload finished.
    /// </summary>
    private class Loader : GunAnimations.Delegate
    {
        public int bullets;
        public bool finished;

        public void AddBullet(int amount) => bullets += amount;

        public void FinishReload() => finished = true;
    }

    // A gun held by the local player, its bone under `bones` until it is enabled.
    private static GunAnimations Gun(out Animator animator, out Transform bone, out Transform bones, out Transform arms)
    {
        Make<PropHunt.Input.Input>();
        var player = Make<bl_FirstPersonController>("player");
        var go = new GameObject("gun");
        go.transform.SetParent(player.transform);
        // Stays inactive until the private fields are set, because enabling the gun moves the bone
        // from bones to arms.
        go.SetActive(false);
        animator = go.AddComponent<Animator>();
        var gun = go.AddComponent<GunAnimations>();
        gun.AnimController = new RuntimeAnimatorController();
        bones = new GameObject("bones").transform;
        arms = new GameObject("arms").transform;
        bone = new GameObject("bone").transform;
        bone.SetParent(bones);
        var flags = BindingFlags.Instance | BindingFlags.NonPublic;
        gun.GetType().GetField("_animator", flags).SetValue(gun, animator);
        gun.GetType().GetField("_bonesRoot", flags).SetValue(gun, bones);
        gun.GetType().GetField("_bonesParent", flags).SetValue(gun, arms);
        go.SetActive(true);
        return gun;
    }

    [Fact]
    public void GunAnimations_FollowRunningAndDriveTheAnimator()
    {
        var gun = Gun(out var animator, out var bone, out var bones, out var arms);
        Assert.Same(arms, bone.parent);
        Assert.Same(gun.AnimController, animator.runtimeAnimatorController);

        // Holding Run sets the Run float to 1 on the next frame; releasing it sets the float back
        // to 0.
        UnityEngine.Input.SetButton("Run", true);
        Engine.RunFrame();
        Assert.Equal(1, animator.GetFloat("Run"));
        UnityEngine.Input.SetButton("Run", false);
        Engine.RunFrame();
        Assert.Equal(0, animator.GetFloat("Run"));

        gun.Fire();
        Assert.True(animator.GetBool("Shoot"));
        // The trigger is reset so the test can see the aimed shot set it again.
        animator.ResetTrigger("Shoot");
        gun.AimFire();
        Assert.True(animator.GetBool("Shoot"));
        gun.DrawWeapon();
        Assert.True(animator.GetBool("Draw"));
        gun.HideWeapon();
        Assert.True(animator.GetBool("Hide"));
        gun.reloadAnimTime = 2;
        // The reload speed is reloadAnimTime divided by the given time: 2 / 0.5 = 4.
        gun.Reload(0.5f);
        Assert.Equal(4, animator.GetFloat("ReloadSpeed_f"));
        Assert.True(animator.GetBool("Reload"));
        gun.SetAim(true);
        Assert.True(animator.GetBool("isAiming"));

        gun.gameObject.SetActive(false);
        // Disabling the gun puts the bone back under bones.
        Assert.Same(bones, bone.parent);
    }

    [Fact]
    public void GunAnimations_ShotgunReloadAddsAShellPerInsertAndFinishesAfterClose()
    {
        var gun = Gun(out var animator, out _, out _, out _);
        gun.reloadOpenTime = 0.5f;
        gun.reloadInsertTime = 0.4f;
        gun.reloadCloseTime = 0.5f;
        var loader = new Loader();
        // A full magazine of 6 takes 3.4 s of animation: in 1.7 s it plays at twice the speed,
        // opening in 0.25 s, inserting in 0.2 s each and closing in 0.25 s.
        gun.ShotgunReload(loader, 1.7f, 2, 6);
        Assert.Equal(2, animator.GetFloat("ReloadSpeed_f"), 3);
        Assert.Equal(2, animator.GetInteger("ReloadAmount_i"));
        // Trace: opening ends at 0.25 s and the first shell at 0.45 s, so 1 shell by 0.5 s. The
        // second shell lands at 0.65 s, so 2 by 0.7 s. Closing ends at 0.9 s, so finished is true
        // by 0.92 s.
        Engine.Run(0.5f);
        Assert.Equal(1, loader.bullets);
        Engine.Run(0.2f);
        Assert.Equal(2, loader.bullets);
        Assert.False(loader.finished);
        Engine.Run(0.22f);
        Assert.True(loader.finished);
    }

    [Fact]
    public void GunSounds_TakeFireDryFireAndStretchedReload()
    {
        var sounds = Sounds(out var source);
        Assert.Same(sounds.TakeSound, source.clip);
        Assert.True(source.isPlaying);

        // A normal shot draws spread and pitch from these ranges; OnFire(false) keeps the pitch at
        // 1.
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

        // Fitting the 2 s reload clip into 0.5 s plays it at pitch 2 / 0.5 = 4.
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
        // Each second clip lasts 0.1 s. The first one has ended by 0.8 s, and by 1.1 s the second
        // shell's clip is playing.
        Engine.Run(0.24f);
        Assert.False(source.isPlaying);
        Engine.Run(0.3f);
        Assert.True(source.isPlaying);
        // At 2.0 s the source still holds the second clip; the third clip is in place by 2.12 s.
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
        // The fire clip plays at pitch 1 on the gun's own source. After the 0.5 s delay, the third
        // reload clip plays on DelaySource and the main source keeps the fire clip.
        sounds.OnFireWithDelay(0.5f);
        Assert.Same(sounds.FireSound, source.clip);
        Assert.Equal(1, source.pitch);
        Engine.Run(0.52f);
        Assert.Same(sounds.FireSound, source.clip);
        Assert.Same(sounds.ReloadSound3, sounds.DelaySource.clip);
        Assert.True(sounds.DelaySource.isPlaying);

        // Without a DelaySource, the follow-up clip plays on the gun's own source.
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

        // Entering at speed 1.5 sets the pitch to 1.5 and plays the local gun's reload clip. It
        // still plays after 3 s, longer than the 2 s clip. Leaving the state stops it and turns
        // looping off.
        animator.EnterState(1.5f, reload);
        Assert.Same(sounds.ReloadSound, source.clip);
        Assert.Equal(1.5f, source.pitch);
        Engine.Run(3);
        Assert.True(source.isPlaying);
        animator.ExitState();
        Assert.False(source.isPlaying);
        Assert.False(source.loop);

        // With split sounds, the state uses the second reload clip; a clip set on the state itself
        // takes precedence over both.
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
        // Each member maps to its namesake in the other enum, as shown for Sniper and Shotgun.
        Assert.Equal(GunType.Sniper, EMGunType.Sniper.GetTypeValue());
        Assert.Equal(EMGunType.Shotgun, GunType.Shotgun.GetFlagValue());

        // Trace: Pistol, plus Knife gives Pistol|Knife, minus Pistol gives Knife. Toggling Knife
        // clears it, and toggling Grenade sets it, leaving only Grenade.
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
