/*
 * Projectile that follows its owner's spawn point until ReserveShoot launches it along x after a
 * delay. Each frame it moves unless the game timer is stopped, and it pauses or resumes its
 * particles to match. Once it passes fixed limits beyond the start lines, it reserves its own
 * destruction. Hits are filtered by Hero and Monster tags: a shot without a skill deals damage
 * through SetDamage, and a skill shot applies the skill's effects. A non-piercing shot stops on
 * the first hit that is not avoided.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Projectile : MonoBehaviour
{
    GameCharacter           owner;
    Skill                   ownerSkill;

    [SerializeField]float            moveSpeed = 30;
    [SerializeField]float            stopDelay = 0;
    /// <summary>
    /// Set to true at launch when the owner's effector has a nonzero throughProjectileCount;
    /// nothing here sets it back to false.
    /// </summary>
    [SerializeField]bool             throughable = false;

    /// <summary>
    /// True from launch until the first stop; while false, trigger events are ignored.
    /// </summary>
    bool                    effective = false;
    bool                    stopReserved = false;
    bool                    particlePaused = false;

    [SerializeField]public  Vector3          positionOffset;
    [SerializeField]Particle.ParticleType    explosionParticle;
    [SerializeField]EnumClass.EffectSound         explosionSound;
    Vector3                 moveDirection;
    /// <summary>
    /// Last enemy hit, so the same character is not hit twice in a row; this matters for
    /// OnTriggerStay and for piercing shots.
    /// </summary>
    Transform               hitEnemy;

    public bool moveable
    {
        get; set;
    }

    // Use this for initialization
    void Start()
    {
        moveable = false;
        effective = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (owner == null)
            return;

        // Before launch the projectile snaps to the weapon point, or else the projectile spawner,
        // or else the owner's position.
        if (!moveable)
        {
            if (owner.cWeaponPoint != null)
                transform.position = owner.cWeaponPoint.position;
            else if (owner.cProtectileSpawner != null)
                transform.position = owner.cProtectileSpawner.position;
            else
                transform.position = owner.transform.position;
            return;
        }

        // go or stop by game speed
        if (GameTimer.SP.cStopped)
        {
            if (particlePaused == false)
                PauseParticle();
            return;
        }
        else
        {
            if (particlePaused == true)
                ResumeParticle();
        }

        // Speed is in units per second: at 30 units and 60 frames per second it moves 0.5 units
        // per frame.
        Vector3 dirVec = moveDirection * moveSpeed * Time.deltaTime;

        transform.position += dirVec;

        if (stopReserved == false)
        {
            // Reserves a stop once it is more than 15 units past the first monster start position
            // on the right, or past the first hero start position on the left.
            if (PlayManager.SP.GetMonsterStartPosition(0).x + 15 < transform.position.x)
            {
                StartCoroutine(StopMoving());
            }
            else if (transform.position.x < PlayManager.SP.GetHeroStartPosition(0).x - 15)
            {
                StartCoroutine(StopMoving());
            }
        }
    }

    void PauseParticle()
    {
        ParticleSystem[] particle = GetComponentsInChildren<ParticleSystem>();
        if (particle != null)
        {
            for (int i = 0; i < particle.Length; i++)
            {
                particle[i].Pause();
            }
        }

        particlePaused = true;
    }

    void ResumeParticle()
    {
        ParticleSystem[] particle = GetComponentsInChildren<ParticleSystem>();
        if (particle != null)
        {
            for (int i = 0; i < particle.Length; i++)
            {
                particle[i].Play();
            }
        }

        particlePaused = false;
    }

    public void SetOwner(GameCharacter character)
    {
        owner = character;
    }

    public void SetOwnerSkill(Skill skill)
    {
        ownerSkill = skill;
    }

    public void ReserveShoot(Vector3 hitPos, float waitTime)
    {
        // Flattens the target to the projectile's own y and z so it travels only along x. From (0,
        // 2, 1) toward (10, 5, 3), the direction becomes (1, 0, 0).
        Vector3 hitPosHorizon = hitPos;
        hitPosHorizon.y = gameObject.transform.position.y;
        hitPosHorizon.z = gameObject.transform.position.z;
        Vector3 dirVec = hitPosHorizon - gameObject.transform.position;

        moveDirection = dirVec.normalized;

        transform.LookAt(hitPosHorizon);

        StartCoroutine(Shoot(waitTime));
    }

    IEnumerator Shoot(float delay)
    {
        yield return new WaitForSeconds(delay);

        moveable = true;
        effective = true;

        transform.localScale = new Vector3(1, 1, 1);

        if (owner.cEffector.throughProjectileCount != 0)
        {
            throughable = true;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (effective)
        {
            CheckCollider(other);
        }
    }

    /// <summary>
    /// Non-piercing shots also test colliders they already overlap, so a target already inside the
    /// collider at launch is still hit.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (effective && !throughable)
        {
            CheckCollider(other);
        }
    }

    void CheckCollider(Collider other)
    {
        if (other.isTrigger)
            return;

        if (owner.gameObject.tag == "Hero" &&
            other.tag != "Monster")
        {
            return;
        }
        if (owner.gameObject.tag == "Monster" &&
            other.tag != "Hero")
        {
            return;
        }

        GameCharacter enemy = other.gameObject.GetComponent<GameCharacter>();

        if (enemy != null)
        {

            if (hitEnemy != null && hitEnemy == enemy.transform)
                return;

            hitEnemy = enemy.transform;

            GameCharacter.HitType hit = GameCharacter.HitType.None;

            // Characters at 0 HP take no damage, yet hit stays None, so a non-piercing shot still
            // stops on them below.
            if (enemy.cHpGauge.cCurHP != 0)
            {
                if (ownerSkill == null)
                {
                    hit = enemy.SetDamage(owner);
                }
                else
                {
                    ActivateSkill(enemy);
                    hit = GameCharacter.HitType.Hit;
                }

                if (explosionParticle != Particle.ParticleType.None)
                {
                    Singleton<ParticleManager>.instance.ShowParticle(enemy, explosionParticle, 0f, 0f);
                }
                if (explosionSound != EnumClass.EffectSound.None)
                {
                    Singleton<SoundManager>.instance.PlaySound(explosionSound, 1f, EnumClass.SoundChannel.Nomal);
                }
            }

            if (!throughable)
            {
                if (hit != GameCharacter.HitType.Avoid)
                {
                    effective = false;
                    if (!stopReserved)
                        StartCoroutine(StopMoving());
                }
            }
        }
    }

    /// <summary>
    /// Applies each skill effect to the struck target or, for rectangle splash, to every live enemy
    /// inside a box centred on the projectile. With splashRectHorizontal 10 and splashRectVertical
    /// 4 at (5, 0, 0), the box spans x 0 to 10, y -15 to 15 and z -2 to 2. The struck target is
    /// affected only if it is inside that box.
    /// </summary>
    void ActivateSkill(GameCharacter target)
    {
        if (target == null)
            return;

        foreach (SkillEffect effect in ownerSkill.cSkillEffectList)
        {
            if (effect.splashType == SkillEffect.SplashType.Rectangle)
            {
                Bounds rect = new Bounds(transform.position, new Vector3(effect.splashRectHorizontal, 30, effect.splashRectVertical));

                List<GameCharacter> enemyList = null;
                if (owner.cModel.cEgoType == Character.EgoType.Hero)
                    enemyList = PlayManager.SP.GetAllLiveMonsterList(false);
                else if (owner.cModel.cEgoType == Character.EgoType.Monster)
                    enemyList = PlayManager.SP.GetLiveHeroList(false);

                // Either exit leaves the whole method, skipping any remaining effects in the list,
                // not just this one.
                if (enemyList == null)
                    return;

                if (enemyList.Count == 0)
                    return;

                foreach (GameCharacter enemy in enemyList)
                {
                    if (rect.Contains(enemy.transform.position))
                    {
                        enemy.cEffector.ActivateSkillEffect(effect);
                    }
                }
            }
            else
            {
                target.cEffector.ActivateSkillEffect(effect);
            }
        }
    }

    IEnumerator StopMoving()
    {
        stopReserved = true;

        // After a boundary stop the shot keeps moving and can still hit during stopDelay. After a
        // hit it keeps moving but is already inert.
        yield return new WaitForSeconds(stopDelay);
        moveable = false;
        effective = false;
        hitEnemy = null;

        if (ownerSkill != null)
            ownerSkill.cProjectile = null;

        Destroy(gameObject);
    }
}
