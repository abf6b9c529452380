/*
 * Gives each spawned effect a lifetime and placement data. A Particle removes its own GameObject a
 * set number of seconds after it starts. It also carries a spawn type and a local offset, which
 * ParticleManager uses to place the new instance. At Awake, ParticleManager copies per-effect
 * values into the prefab component through SetParticleSetting, before anything is spawned, so
 * every later instance starts with them.
 */
using UnityEngine;
using System.Collections;

public class Particle : MonoBehaviour
{
    /// <summary>
    /// ParticleManager looks up member names as prefab names through ToString, so each name must
    /// match a prefab's name exactly. If a member or a prefab is renamed, that effect is silently
    /// skipped, because the lookup returns null.
    /// </summary>
    public enum ParticleType
    {
        None,
        ef_damage_melee,
        ef_damage_range,
        ef_damage_magic,
        ef_damage_critical,
        ef_damage_shield,
        ef_buff_heal,
        ef_buff_healByAbsorb,
        ef_buff_revive,
        ef_buff_protecting,
        ef_buff_concentrating,
        ef_buff_lifebloom,
        ef_buff_blessingBarrier,
        ef_buff_blessing,
        ef_buff_reflect,
        ef_buff_moltenthorns,
        ef_state_frost,
        ef_state_fire,
        ef_state_toxic,
        ef_state_swoon,
        ef_summon,
        ef_dead,
        ef_ch_levelup,
        ef_object_arrow1,
        ef_object_arrow2,
        ef_object_arrow3,
        ef_object_fire1,
        ef_object_arrow4,
        ef_object_blood,
        ef_object_blood_vapo,
        ef_object_poison,
        ef_object_poison_vapo,
        ef_object_spit,
        ef_object_spit_vapo,
        ef_object_darkorb,
        ef_object_darkorb_vapo,
        ef_skl_concen_casting,
        ef_skl_protec_casting,
        ef_skl_bash_casting,
        ef_skl_clap_casting,
        ef_skl_fireball_casting,
        ef_skl_frostorb_casting,
        ef_buff_moltenthorns_casting,
        ef_skl_thunderstorm_casting,
        ef_skl_bloom_casting,
        ef_skl_nature_casting,
        ef_skl_wild_casting,
        ef_skl_summon_casting,
        ef_skl_poison_casting,
        ef_skl_vendetta_casting,
        ef_skl_killing_casting,
        ef_skl_rapid_casting,
        ef_skl_penent_casting,
        ef_skl_shower_casting,
        ef_skl_bash,
        ef_skl_fireball_1,
        ef_skl_fireball_2,
        ef_skl_frostorb_1,
        ef_skl_frostorb_2,
        ef_skl_thunderstorm,
        ef_skl_summon_golem,
        ef_skl_poison_cloud,
        ef_skl_vendetta_friend,
        ef_skl_vendetta_enemy,
        ef_skl_killingspree,
        ef_skl_arrowshower,
        ef_summon_spirit,
        ef_chimera_transform,
        ef_monster_set,
        ef_monster_set_failed,
        ef_earthquake,
        ef_tile_heal,
        ef_tile_damage,
        ef_tile_atkSpUp,
        ef_tile_atkSpDown,
        ef_tile_spDown,
        ef_tile_dodge,
        ef_ui_heart_gen,
        ef_ui_stage_clear,
        ef_ui_stage_open,
        ef_stage_star_get,
        ef_ui_freemium,
        ef_item_drop,
        ef_timeover,
        ef_levelup,
        ef_skill_ready,
        ef_use_increasingTime,
        ef_drop_ready,
    }

    /// <summary>
    /// Chooses the transform a character effect attaches to: Bottom and FieldBottom use the
    /// character's root, Middle and Top its marker points, and Field the game camera. None also
    /// leaves the root. FieldBottom is detached after placement, so it stays where it appeared
    /// instead of following.
    /// </summary>
    public enum ParticleSpawnType
    {
        Bottom, 
        Middle, 
        Field,
        Top,
        FieldBottom,
        None,
    }

    /// <summary>
    /// Seconds between Start and removal. ParticleManager may overwrite it through cDestroyDelay
    /// right after instantiation, and that only works because Start has not run yet in that frame.
    /// </summary>
    [SerializeField]
    private float destroyDelay;

    public ParticleSpawnType spawnType;
    public Vector3 offset;

    public float cDestroyDelay
    {
        get { return destroyDelay; }
        set { destroyDelay = value; }
    }

    public void SetParticleSetting(ParticleSetting particleSetting)
    {
        destroyDelay = particleSetting.destroyDelay;
        spawnType = particleSetting.spawnType;
        offset = particleSetting.offset;
    }

    void Start()
    {
        StartCoroutine(Destroy(destroyDelay));
    }

    IEnumerator Destroy(float delay)
    {
        yield return new WaitForSeconds( delay);
        Destroy(gameObject);
    }

    /// <summary>
    /// The call resolves to Object.Destroy, since neither of this class's own Destroy overloads
    /// takes a GameObject.
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
    }
}
