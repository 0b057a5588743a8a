/*
 * Drives a thrown, networked grenade: every client pushes the rigidbody forward on spawn, but only
 * the owning client runs the fuse or reacts to the collisions that set it off. Detonation goes out
 * as an RPC, so every client spawns the explosion prefab and removes the grenade. The owner alone
 * then finds props within radius and asks each one, by RPC, to apply effectId.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class GrenadeScript : MonoBehaviour
{
    [Header("Timer")] 
    public float grenadeTimer = 5f;
    
    [Header("Explosion Options")]
    public float radius = 25f;
    public float power = 350f;
    public bool explodeOnCollide;

    [Header("Throw Force")]
    public float throwForce = 300f;

    public int effectId;

    [Header("Explosion Prefabs")]
    public GameObject explosionPrefab;

    [Header("Audio")] 
    public AudioSource impactAudioSource;

    public Transform senderObject;
    
    private PhotonView _pv;
    
    private void Awake()
    {
        _pv = PhotonView.Get(this);
    }

    private void Start()
    {
        GetComponent<Rigidbody>().AddForce(transform.forward * throwForce);

        // Only the owner counts down; other clients just simulate the throw and wait for the
        // explosion RPC.
        if (!_pv.isMine) return;
        
        StartCoroutine(ExplosionTimer());
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Without impact detonation, any bounce only plays the impact sound, and it does so on
        // every client.
        if (!explodeOnCollide)
        {
            impactAudioSource.Play();
            return;
        }

        // Hits on the thrower's own hierarchy are ignored so the grenade does not detonate on
        // whoever threw it.
        if(collision.transform.IsChildOf(senderObject) || !_pv.isMine)
            return;
        
        // Stopping the fuse coroutine keeps the grenade from exploding a second time when the
        // timer ends.
        StopAllCoroutines();
        _Explode();
    }

    private IEnumerator ExplosionTimer()
    {
        yield return new WaitForSeconds(grenadeTimer);
        _Explode();
    }

    private void _Explode()
    {
        _pv.RPC("_InstantiateExplosion", PhotonTargets.All, transform.position, 
            Quaternion.FromToRotation(Vector3.forward, GetComponent<Rigidbody>().velocity));
        _ApplyEffect();
    }

    [PunRPC]
    void _InstantiateExplosion(Vector3 pos, Quaternion rot)
    {
        Instantiate(explosionPrefab, pos, rot);
        Destroy(gameObject);
    }

    private void _ApplyEffect()
    {
        // Unity's Destroy takes effect at the end of the frame, so the position is still valid
        // after the RPC.
        var cols = Physics.OverlapSphere(transform.position, radius);
        var props = cols.Select(x => x.GetComponentInParent<PropController>()).
                                  Where(x => x != null).Distinct();
        foreach (var prop in props)
        {
            var pv = PhotonView.Get(prop);
            pv.RPC("_ApplyEffect", PhotonTargets.All, effectId);
        }
    }
}
