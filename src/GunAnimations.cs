/*
 * Drives a weapon's first-person animator. While the weapon is enabled, the bones under _bonesRoot
 * are moved under a shared _bonesParent; on disable they are handed back, and each enable installs
 * this weapon's controller. Firing, drawing, hiding, aiming and running become animator
 * parameters. Reloads scale the animator speed so the clip fits the requested time, and shotgun
 * reloads also report each shell and the finish through Delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This Scripts when added into Gun Object
/// can handle the animations of predefined Animator Controller
/// </summary>
public class GunAnimations : MonoBehaviour
{
    /// <summary>
    /// Length of the whole reload clip at animator speed 1.
    /// </summary>
    public float reloadAnimTime;
    public bool SplitReloadAnimation;
    /// <summary>
    /// Open, per-shell insert and close segment lengths of the shotgun reload clip at speed 1; each
    /// is divided by the speed scale to get the real wait.
    /// </summary>
    public float reloadOpenTime;
    public float reloadInsertTime;
    public float reloadCloseTime;

    /// <summary>
    /// Implemented by the caller of ShotgunReload, which gets one AddBullet(1) per shell and then
    /// one FinishReload.
    /// </summary>
    public interface Delegate
    {
        void AddBullet(int amount);
        void FinishReload();
    }

    [SerializeField] private Animator _animator;
    public RuntimeAnimatorController AnimController;
    [SerializeField] private Transform _bonesParent;
    [SerializeField] private Transform _bonesRoot;

    private bl_FirstPersonController _controller;

    private List<Transform> _bones = new List<Transform>();

    private void Awake()
    {
        // Only direct children are collected, once, so the list is ready before the first OnEnable
        // reparents them.
        for (int i = 0; i < _bonesRoot.childCount; i++)
        {
            var child = _bonesRoot.GetChild(i);
            _bones.Add(child);
        }

        _controller = GetComponentInParent<bl_FirstPersonController>();
    }

    private void Update()
    {
        _animator.SetFloat("Run", (_controller.State == PlayerState.Running) ? 1 : 0);
    }

    private void OnEnable()
    {
        foreach (var b in _bones)
        {
            // With worldPositionStays false, each bone keeps its local pose relative to its new
            // parent.
            b.SetParent(_bonesParent, false);
        }

        _animator.runtimeAnimatorController = AnimController;
    }

    private void OnDisable()
    {
        foreach (var b in _bones)
        {
            b.SetParent(_bonesRoot, false);
        }
    }

    public void Fire()
    {
        _animator.SetTrigger("Shoot");
    }

    public void AimFire()
    {
        _animator.SetTrigger("Shoot");
    }

    public void DrawWeapon()
    {
        _animator.SetTrigger("Draw");
    }

    public void HideWeapon()
    {
        _animator.SetTrigger("Hide");
    }

    public void Reload(float reloadTime)
    {
        StartCoroutine(_Reload(reloadTime));
    }

    IEnumerator _Reload(float Time)
    {
        // Speed stretches the clip to fit: a 2 s clip with a 1 s reload plays at speed 2.
        _animator.SetFloat("ReloadSpeed_f", reloadAnimTime/Time);
        _animator.SetTrigger("Reload");
        yield return new WaitForSeconds(Time);
    }

    /// <summary>
    /// Specific Reload for ShotGun type guns
    /// </summary>
    public void ShotgunReload(Delegate dlg, float ReloadTime, int Bullets, int MaxBullets)
    {
        // The scale assumes a full magazine: open 0.5, insert 0.5 with 6 max and close 0.5 over a
        // 2 s reload give (0.5+3+0.5)/2 = 2.
        float reloadAnimSpeedScale =
            (reloadOpenTime + reloadInsertTime * MaxBullets + reloadCloseTime) / ReloadTime;
        StartCoroutine(StartShotgunReload(dlg, reloadAnimSpeedScale, Bullets));
    }

    IEnumerator StartShotgunReload(Delegate dlg, float animScale, int Bullets)
    {
        _animator.SetFloat("ReloadSpeed_f", animScale);
        _animator.SetInteger("ReloadAmount_i", Bullets);
        _animator.SetTrigger("Reload");
        yield return new WaitForSeconds(reloadOpenTime / animScale);
        // Only Bullets shells go in at that speed, so a partial reload ends early: at scale 2 with
        // 2 bullets it takes 0.25 + 2×0.25 + 0.25 = 1 s.
        for (int i = 0; i < Bullets; i++)
        {
            yield return new WaitForSeconds(reloadInsertTime/animScale);
            dlg.AddBullet(1);
        }
        yield return new WaitForSeconds(reloadCloseTime / animScale);
        dlg.FinishReload();
    }

    public void SetAim(bool aimState)
    {
        _animator.SetBool("isAiming", aimState);
    }

}
