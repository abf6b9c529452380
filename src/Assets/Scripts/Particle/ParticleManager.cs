/*
 * Spawns visual effects by enum name. At Awake it indexes the prefab list by GameObject name and
 * pushes matching ParticleSetting values into those prefabs. Each ShowParticle call waits its
 * delay in a coroutine, instantiates the prefab named after the enum member, and attaches it to a
 * character or a transform. The Particle component on the new instance removes it later on its
 * own; this class keeps no reference to spawned effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleManager : Singleton<ParticleManager>
{
    /// <summary>
    /// Never changed in this class, so settings are always applied to the prefabs at startup.
    /// </summary>
    bool resetPrefab = true;

    public List<Particle> particlePrefabList;
    Dictionary<string, GameObject> particlePrefabDict;

    public List<ParticleSetting> particleSettingList;

    void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        particlePrefabDict = new Dictionary<string, GameObject>();
        for (int i = 0; i < particlePrefabList.Count; i++)
        {
            // Dictionary.Add throws on a second prefab with the same name, so prefab names must be
            // unique within the list.
            particlePrefabDict.Add(particlePrefabList[i].name, particlePrefabList[i].gameObject);

            // Load Prefab Setting Data.
            if (resetPrefab)
            {
                ParticleSetting particleSetting = FindParticleSetting(particlePrefabList[i].name);
                if (particleSetting != null)
                {
                    // This writes into the prefab's own component, so every instance created
                    // afterwards starts with the setting's delay, spawn type and offset.
                    particlePrefabList[i].SetParticleSetting(particleSetting);
                }
            }
        }
    }

    /// <summary>
    /// A linear search where the first entry with a matching name wins. Null means the prefab keeps
    /// its inspector values.
    /// </summary>
    ParticleSetting FindParticleSetting(string particleName)
    {
        ParticleSetting particleSetting = null;
        for (int i = 0; i < particleSettingList.Count; i++)
        {
            if (particleSettingList[i].particleName == particleName)
            {
                particleSetting = particleSettingList[i];
                break;
            }
        }

        return particleSetting;
    }

    public void ShowParticle(GameCharacter target, Particle.ParticleType type, float maintain = 0.0f, float delay = 0.0f)
    {
        StartCoroutine(DelayShowParticle(target, type, maintain, delay));
    }

    IEnumerator DelayShowParticle(GameCharacter target, Particle.ParticleType type, float maintain, float delay)
    {
        // The coroutine runs on this manager, so the pending effect is dropped if the manager's
        // GameObject is deactivated. The target is checked only after the wait, because it may be
        // destroyed in the meantime.
        yield return new WaitForSeconds(delay);

        if (target != null)
        {
            Particle particle = GetTypeOfParticle(type);

            if (particle != null)
            {
                Transform follow = target.transform;

                if (particle.spawnType == Particle.ParticleSpawnType.Bottom)
                {
                    follow = target.transform;
                }
                else if (particle.spawnType == Particle.ParticleSpawnType.Middle)
                {
                    follow = target.cMiddlePoint;
                }
                else if (particle.spawnType == Particle.ParticleSpawnType.Top)
                {
                    follow = target.cTopPoint;
                }
                else if (particle.spawnType == Particle.ParticleSpawnType.Field)
                {
                    follow = GameCamera.SP.transform;
                }
                else if (particle.spawnType == Particle.ParticleSpawnType.FieldBottom)
                {
                    follow = target.transform;
                }

                // Scale is reset after parenting, so the effect takes the follow transform's
                // scale, and the offset is applied in that transform's local space.
                particle.transform.SetParent(follow);
                particle.transform.localScale = Vector3.one;
                particle.transform.localPosition = particle.offset;
                if (particle.spawnType == Particle.ParticleSpawnType.FieldBottom)
                {
                    // Detaching keeps the world position just reached, so the effect stays at the
                    // character's root plus offset while the character moves on.
                    particle.transform.SetParent(null);
                }

                // A maintain of zero or less keeps the prefab's delay; for example, maintain 2
                // removes the effect two seconds after it starts.
                if (0.0f < maintain)
                {
                    particle.cDestroyDelay = maintain;
                }
            }
        }
    }

    public void ShowParticle(Transform follow, Particle.ParticleType type, float maintain = 0.0f, float delay = 0.0f)
    {
        StartCoroutine(DelayShowParticle(follow, type, maintain, delay));
    }

    /// <summary>
    /// Works like the character version, but always parents to follow and ignores spawnType, so a
    /// FieldBottom effect keeps following here.
    /// </summary>
    IEnumerator DelayShowParticle(Transform follow, Particle.ParticleType type, float maintain, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (follow != null)
        {
            Particle particle = GetTypeOfParticle(type);

            if (particle != null)
            {
                particle.transform.SetParent(follow);
                particle.transform.localPosition = particle.offset;
                particle.transform.localScale = Vector3.one;

                if (0.0f < maintain)
                {
                    particle.cDestroyDelay = maintain;
                }
            }
        }
    }

    Particle GetTypeOfParticle(Particle.ParticleType type)
    {
        string particleType = type.ToString();

        if (!particlePrefabDict.ContainsKey(particleType))
        {
            return null;
        }
        GameObject prefab = particlePrefabDict[particleType];

        if (prefab == null)
        {
            return null;
        }

        GameObject particleObj = Instantiate(prefab);
        Particle particleComponent = particleObj.GetComponent<Particle>();

        return particleComponent;
    }

    public ParticleSetting GetParticleSetting(Particle.ParticleType type)
    {
        return FindParticleSetting(type.ToString());
    }
}

[System.Serializable]
public class ParticleSetting
{
    public string particleName;
    public float destroyDelay;
    public Particle.ParticleSpawnType spawnType;
    public Vector3 offset;

    /// <summary>
    /// Snapshots a Particle's current values under its GameObject name, the reverse of
    /// SetParticleSetting.
    /// </summary>
    public ParticleSetting(Particle particle)
    {
        particleName = particle.name;
        destroyDelay = particle.cDestroyDelay;
        spawnType = particle.spawnType;
        offset = particle.offset;
    }
}
