/*
 * Tests buying bonuses and the freeze effect on a networked player prefab: spending the local
 * player's money, sending the bonus's effect to the other team, and the freeze's timing, particles
 * and sound. The constructor builds one prefab that every test clones through Spawn. Hits on that
 * prefab collects each effect id that arrives by RPC, so a test can see which player was hit.
 * Press holds a bonus key for exactly one frame.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PropHunt.Bonuses;
using PropHunt.Bonuses.Effects;
using PropHunt.UI.Messaging;
using UnityEngine;
using Xunit;

/// <summary>
/// Records the effects a player object is given.
/// </summary>
public class Hits : MonoBehaviour
{
    public List<int> ids = new List<int>();

    [PunRPC]
    private void _ApplyEffect(int id) => ids.Add(id);
}

public class BonusTests : EngineTest
{
    private readonly PhotonPlayer[] _players;
    private readonly GameObject _player;

    /// <summary>
    /// A player prefab: its body's mesh, the freeze effect as effect 7 and five freeze bonuses.
    /// </summary>
    public BonusTests()
    {
        _players = JoinRoom(null, "Bob");
        new GameObject("Controls").AddComponent<PropHunt.Input.Input>();
        _player = Engine.MakePrefab(new GameObject("Player"));
        var particles = Engine.MakePrefab(new GameObject("Ice")).AddComponent<ParticleSystem>();
        var shape = particles.shape;
        // The ice particles take their shape from a mesh renderer; the effect test expects that
        // renderer to be the player's body.
        shape.shapeType = ParticleSystemShapeType.MeshRenderer;
        particles.duration = 2;
        var freeze = Engine.MakePrefab(new GameObject("Freeze")).AddComponent<FreezeEffect>();
        freeze.effectPrefab = particles.gameObject;
        freeze.audioEffect = AudioClip.Create("ice", 44100, 1, 44100, false);
        _player.AddComponent<PhotonView>();
        _player.AddComponent<Hits>();
        new GameObject("Body").AddComponent<MeshRenderer>().transform.SetParent(_player.transform);
        var effects = _player.AddComponent<EffectsManager>();
        // The effect table is a private field, so reflection is used to register the freeze prefab
        // under id 7.
        var dictionary = typeof(EffectsManager).GetField("_effects", BindingFlags.NonPublic | BindingFlags.Instance);
        ((EffectsDictionary)dictionary.GetValue(effects))[7] = freeze.gameObject;
        var manager = _player.AddComponent<BonusManager>();
        // Five bonuses with ids 0 to 4, all sending effect 7.
        for (var id = 0; id < 5; id++)
        {
            var bonus = _player.AddComponent<FreezeBonus>();
            bonus.bonusId = id;
            bonus.effectId = 7;
            manager.AllBonuses.Add(bonus);
        }
    }

    private GameObject Spawn(PhotonPlayer owner, Team team)
    {
        // The team is stored for the owner before cloning, and the owner id is set on the clone,
        // so one prefab serves players of either team.
        PlayerProperties.SetRoundPlayer(owner, team);
        var go = Object.Instantiate(_player);
        go.GetComponent<PhotonView>().ownerId = owner.ID;
        return go;
    }

    /// <summary>
    /// The desktop's bonus key, down for one frame.
    /// </summary>
    private static void Press(int bonus)
    {
        // Press(2) sets "Bonus2", runs one frame while it is held, then releases it.
        UnityEngine.Input.SetButton("Bonus" + bonus, true);
        Engine.RunFrame();
        UnityEngine.Input.SetButton("Bonus" + bonus, false);
    }

    [Fact]
    public void EquipsBonusesByIndexPricedFromConfig()
    {
        // Set on the prefab before spawning, so the clone's slots hold ids 3, 2, 0 and 1; the
        // costs follow the ids, not the slot order.
        _player.GetComponent<BonusManager>().m_eqipIds = new BonusManager.Equipment { first = 3, second = 2, third = 0, fourth = 1 };
        var manager = Spawn(_players[0], Team.Recon).GetComponent<BonusManager>();
        Assert.Equal(new[] { 3, 2, 0, 1 }, manager.PlayerEquip.Select(x => x.bonusId));
        Assert.Equal(new[] { 40, 30, 10, 20 }, manager.PlayerEquip.Select(x => x.bonusCost));
    }

    [Fact]
    public void OwnersKeyAppliesBonusItCanPayElseShowsError()
    {
        var prop = Spawn(_players[1], Team.Delta).GetComponent<Hits>();
        Spawn(_players[0], Team.Recon);
        // Trace: the default slots hold ids 0 to 3 (see the ChangeTo test), and those ids cost 10,
        // 20, 30 and 40 (from the first test). Key 3 reaches id 2 at 30, more than 25, so it
        // fails. Key 2 reaches id 1 at 20, leaving 5. Keys therefore count from 1.
        PlayerInfo.Instance.money = 25;
        Press(3);
        Assert.Equal(BonusBase.NOT_ENOUGH_MONEY, MessageSystem.messages.Single(x => x.type == MessageType.error).text);
        Assert.Empty(prop.ids);
        Press(2);
        Assert.Equal(5, PlayerInfo.Instance.money);
        Assert.Equal(new[] { 7 }, prop.ids);
        Assert.Single(MessageSystem.messages);
    }

    [Fact]
    public void NetworkBonusFreezesLocalPropOnly()
    {
        var hunter = Spawn(_players[1], Team.Recon);
        var prop = Spawn(_players[0], Team.Delta);
        PlayerInfo.Instance.money = 100;
        // The remote Recon hunter uses bonus 4 on every client. Only the local Delta player is
        // frozen, and local money stays at 100.
        hunter.GetComponent<PhotonView>().RPC("_ApplyBonus", PhotonTargets.All, 4, new Dictionary<string, string>());
        Assert.Empty(hunter.GetComponent<Hits>().ids);
        Assert.NotNull(prop.GetComponent<FreezeEffect>());
        Assert.Equal(100, PlayerInfo.Instance.money);
    }

    [Fact]
    public void ChangeToSkipsEquippedAndLookupLogsUnknown()
    {
        var manager = Spawn(_players[0], Team.Recon).GetComponent<BonusManager>();
        // Slot 0 becomes id 4. Slot 1 asking for id 4 too is skipped because that id is already
        // equipped.
        manager.ChangeTo(0, 4);
        manager.ChangeTo(1, 4);
        Assert.Equal(new[] { 4, 1, 2, 3 }, manager.PlayerEquip.Select(x => x.bonusId));
        Assert.Same(manager.AllBonuses[2], manager.GetGunOnListById(2));
        // Console output is captured so the log line for the unknown id 9 can be checked, then
        // restored.
        var log = new StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(log);
        Assert.Null(manager.GetGunOnListById(9));
        System.Console.SetOut(console);
        Assert.Contains("Bonus: 9", log.ToString());
    }

    [Fact]
    public void EffectSpawnsOnMeshesLoopsSoundThenFadesAndRemovesBoth()
    {
        var player = Spawn(_players[0], Team.Delta);
        var body = player.GetComponentInChildren<MeshRenderer>();
        player.GetComponent<PhotonView>().RPC("_ApplyEffect", PhotonTargets.All, 7);
        Assert.NotNull(player.GetComponent<VisualEffect>());
        Assert.NotNull(player.GetComponent<AudioEffect>());
        var ice = body.GetComponentInChildren<ParticleSystem>();
        Assert.Same(body, ice.shape.meshRenderer);
        var sound = Object.FindObjectOfType<AudioSource>();
        Assert.True(sound.isPlaying && sound.loop && sound.transform.parent == null);
        // The freeze lasts between 4.9 and 5.1 s. After it ends, the particles stop looping and
        // the sound is part way through its fade.
        Engine.Run(4.9f);
        Assert.NotNull(player.GetComponent<FreezeEffect>());
        Engine.Run(0.2f);
        Assert.Null(player.GetComponent<FreezeEffect>());
        Assert.True(ice.isPlaying && !ice.loop);
        Assert.InRange(sound.volume, 0.01f, 0.99f);
        // By 5.6 s the sound object is destroyed while the ice still plays; by 6.1 s the ice and
        // both helper effects are gone too.
        Engine.Run(0.5f);
        Assert.False(sound);
        Assert.True(ice.isPlaying);
        Engine.Run(0.5f);
        Assert.False(ice);
        Assert.Null(player.GetComponent<VisualEffect>());
        Assert.Null(player.GetComponent<AudioEffect>());
    }

    [Fact]
    public void FreezeRunsOnlyForLocalPropAndRepeatRestartsIt()
    {
        var player = Spawn(_players[0], Team.Recon);
        var view = player.GetComponent<PhotonView>();
        view.RPC("_ApplyEffect", PhotonTargets.All, 7);
        Engine.RunFrame();
        Assert.Null(player.GetComponent<FreezeEffect>());
        PlayerProperties.SetRoundPlayer(_players[0], Team.Delta);
        view.RPC("_ApplyEffect", PhotonTargets.All, 7);
        Engine.Run(3);
        // Re-applied at 3 s: a freeze from the first hit would end near 5 s, yet at 7.5 s exactly
        // one freeze and one sound exist, and the freeze ends near 8 s.
        view.RPC("_ApplyEffect", PhotonTargets.All, 7);
        Engine.Run(4.5f);
        Assert.Single(player.GetComponents<FreezeEffect>());
        Assert.Single(Object.FindObjectsOfType<AudioSource>());
        Engine.Run(1);
        Assert.Null(player.GetComponent<FreezeEffect>());
    }
}
