using PropHunt.Input;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class AutoFire : bl_MonoBehaviour
{
    [Header("Dependencies")]
    [SerializeField] Detector _detector = null;

    [Header("Settings")]
    [SerializeField] float _detectDelay = 0.5f;
    [SerializeField] float _loseDelay = 0.5f;
    [SerializeField] float _criticalVelocity = 0.1f;
    [SerializeField] bool _dontShootOnCollide = true;
    [SerializeField] bool _dontShootWithoutTouch = true;

    private Coroutine _shootCroutine = null;

    protected override void Awake() {
        base.Awake();

        // Targets are PropControllers that pass both filters: moving faster than _criticalVelocity
        // (compared squared, so 0.1 means sqrMagnitude above 0.01) and not touching this trigger
        // unless _dontShootOnCollide is off.
        _detector.SetUp(
            typeof(PropController),
            null,
            null,
            new System.Func<Component, bool>[] {
                (x => (x as PropController).m_velocity.sqrMagnitude > Mathf.Pow(_criticalVelocity, 2)),
                (x => !_collidingPlayers.Contains(x as PropController) || !_dontShootOnCollide)
        });

        // The collider list is static and shared by every instance, so entries left by destroyed
        // players are purged here.
        _CheckCollidingPlayers();
    }

    public override void OnUpdate() {
        // With _dontShootWithoutTouch off, a touch is not needed to start shooting or to keep it.
        if(_detector.AimedProp != null && _shootCroutine == null && (UnityEngine.Input.touchCount > 0 || !_dontShootWithoutTouch)) {
            _shootCroutine = StartCoroutine(_Shoot());
        }
        else if(_shootCroutine != null && UnityEngine.Input.touchCount == 0 && _dontShootWithoutTouch) {
            StopCoroutine(_shootCroutine); 
            _shootCroutine = null;
        }
    }

    private void OnTriggerEnter(Collider c) {
        PropController pc;
        if((pc = c.GetComponentInParent<PropController>()) != null) {
            _collidingPlayers.Add(pc);
        }
    }

    private void OnTriggerExit(Collider c) {
        PropController pc;
        if((pc = c.GetComponentInParent<PropController>()) != null) {
            _collidingPlayers.Remove(pc);
        }
    }

    /// <summary>
    /// Waits up to _detectDelay while aimed, fires every frame while aimed, then keeps firing for
    /// up to _loseDelay after losing the target; regaining it in that window resumes the loop.
    /// </summary>
    private IEnumerator _Shoot() {
        bool stopShoting = true;
        float delay = 0;

        //Wait until we have to fire
        while(delay < _detectDelay && _detector.AimedProp != null) {
            delay += Time.deltaTime;
            yield return null;
        }
        
        //Keep shooting until we have targets to shoot
        do {
            //Keep shooting until we loose target
            while(_detector.AimedProp != null) {
                // Marks that at least one shot was fired, so the grace period after losing aim
                // only runs if shooting had started.
                stopShoting = false;
                _TriggerShoot();
                yield return null;
            }

            delay = 0;
            //Keep shooting until the delay has ellapsed
            while(delay < _loseDelay && _detector.AimedProp == null && !stopShoting) {
                _TriggerShoot();
                delay += Time.deltaTime;
                yield return null;
            }

            //If delay ellapsed, it's time to stop shooting
            //Otherwise we have to continue shooting because we have a target again
            if(delay >= _loseDelay) { stopShoting = true; }
        } while(!stopShoting);

        //Once the shooting has finished, we can restart this coroutine again
        _shootCroutine = null;
    }

    //We trigger the shoot sending an Input event
    private void _TriggerShoot() {
        global::PropHunt.Input.Input.SetAutofire();
    }

    //Remove the null players
    private void _CheckCollidingPlayers() {
        _collidingPlayers.RemoveAll(x => x == null);
    }

    /// <summary>
    /// Static, so the set of players inside any AutoFire trigger is shared across all instances.
    /// </summary>
    private static List<PropController> _collidingPlayers = new List<PropController>();
}
