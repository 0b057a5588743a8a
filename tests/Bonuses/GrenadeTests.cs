/*
 * Tests the grenade's throw, fuse and impact explosions, and which props an explosion freezes.
 * Throw builds a fresh grenade prefab owned by the given player and spawns it at the origin facing
 * +x. It then runs one frame so the grenade starts moving. Prop builds a prop from colliders at
 * the given x positions and returns its Hits recorder. Explosions finds the spawned explosion
 * clones by name.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GrenadeTests : EngineTest
{
    private readonly PhotonPlayer[] _players;
    private readonly Transform _thrower;
    private readonly Collider _wall;

    public GrenadeTests()
    {
        _players = JoinRoom(null, "Bob");
        _thrower = new GameObject("Hunter").transform;
        _wall = new GameObject("Wall").AddComponent<Collider>();
    }

    /// <summary>
    /// Unity adds "(Clone)" to instantiated copies, so this matches only explosions spawned from
    /// the Boom prefab.
    /// </summary>
    private static Transform[] Explosions => Object.FindObjectsOfType<Transform>().Where(x => x.gameObject.name == "Boom(Clone)").ToArray();

    /// <summary>
    /// Throws a grenade prefab of that owner from the origin, facing +x.
    /// </summary>
    private GrenadeScript Throw(PhotonPlayer owner, bool explodeOnCollide)
    {
        var prefab = Engine.MakePrefab(new GameObject("Grenade"));
        prefab.AddComponent<PhotonView>().ownerId = owner.ID;
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<Collider>();
        var grenade = prefab.AddComponent<GrenadeScript>();
        grenade.impactAudioSource = prefab.AddComponent<AudioSource>();
        grenade.impactAudioSource.clip = AudioClip.Create("bounce", 4410, 1, 44100, false);
        grenade.explosionPrefab = Engine.MakePrefab(new GameObject("Boom"));
        grenade.grenadeTimer = 2;
        grenade.effectId = 7;
        grenade.explodeOnCollide = explodeOnCollide;
        // Turning 90 degrees about the up axis moves forward from +z to +x.
        var thrown = Object.Instantiate(grenade, Vector3.zero, Quaternion.AngleAxis(90, Vector3.up));
        thrown.senderObject = _thrower;
        Engine.RunFrame();
        return thrown;
    }

    private static Hits Prop(params float[] xs)
    {
        var prop = new GameObject("Prop");
        prop.AddComponent<PhotonView>();
        prop.AddComponent<PropController>();
        // Each x adds a child collider at that position, so one prop can be reached through
        // several colliders.
        foreach (var x in xs)
        {
            var part = new GameObject("Part").AddComponent<Collider>();
            part.transform.SetParent(prop.transform);
            part.transform.position = new Vector3(x, 0, 0);
        }
        return prop.AddComponent<Hits>();
    }

    [Fact]
    public void FuseExplodesThrownGrenadeAndFreezesPropsInRadiusOnce()
    {
        // The near prop has colliders at 3 and 4 yet must record effect 7 only once; the prop at
        // 50 lies outside the blast.
        var near = Prop(3, 4);
        var far = Prop(50);
        var grenade = Throw(_players[0], false);
        Assert.Equal(Vector3.right, grenade.GetComponent<Rigidbody>().velocity.normalized);
        Physics.Collide(grenade.GetComponent<Collider>(), _wall);
        Assert.True(grenade.impactAudioSource.isPlaying);
        // With a 2 s fuse, the grenade still exists at 1.9 s and is gone at 2.1 s; its explosion
        // faces the throw direction.
        Engine.Run(1.9f);
        Assert.True(grenade);
        Engine.Run(0.2f);
        Assert.False(grenade);
        Assert.Equal(Vector3.right, Explosions.Single().forward);
        Assert.Equal(new[] { 7 }, near.ids);
        Assert.Empty(far.ids);
    }

    [Fact]
    public void ImpactExplodesOwnersGrenadeUnlessOnThrower()
    {
        var hand = new GameObject("Hand").AddComponent<Collider>();
        hand.transform.SetParent(_thrower);
        // A grenade owned by the remote player does not explode on the wall and still exists after
        // 3 s.
        var remote = Throw(_players[1], true);
        Physics.Collide(remote.GetComponent<Collider>(), _wall);
        var grenade = Throw(_players[0], true);
        // A collider under the thrower neither explodes the owner's grenade nor plays the impact
        // sound; hitting the wall explodes it within a frame.
        Physics.Collide(grenade.GetComponent<Collider>(), hand);
        Engine.RunFrame();
        Assert.True(grenade);
        Assert.False(grenade.impactAudioSource.isPlaying);
        Physics.Collide(grenade.GetComponent<Collider>(), _wall);
        Engine.RunFrame();
        Assert.False(grenade);
        Engine.Run(3);
        Assert.Single(Explosions);
        Assert.True(remote);
    }
}
