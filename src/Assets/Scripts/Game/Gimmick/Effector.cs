/*
 * Keeps the timed status effects of one GameCharacter and turns skill, equip, tile and poison
 * effects into EffectTimer entries plus running totals. Each Activate method rolls the
 * probability, maps the source effect type to an EffectTimer.EffectType, then either runs the
 * action once through CastingTimer or calls OnOffTimer(on) and stores the timer. A coroutine
 * started by StartUpdate calls UpdateEffectTimers every 0.1 s while the owner can move. That pass
 * reverses and drops expired timers and runs CastingTimer for timers whose periodic switch fired.
 * Every amount added to a total on activation is subtracted on expiry, and each total is clamped
 * at zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 効果管理クラス
/// </summary>
public class Effector : MonoBehaviour
{
    #region ■インターフェース

    /// <summary>
    /// 管理対象のオーナー
    /// </summary>
    public GameCharacter cOwner
    {
        get { return owner; }
        // Must be set before StartUpdate or any Activate call, because the coroutine reads
        // owner.cMoveable and most branches dereference owner.
        set { owner = value; }
    }

    /// <summary>
    /// フリ－ズ時間カウント
    /// </summary>
    public int freezeCount { get; set; }

    /// <summary>
    /// 移動速度増加値
    /// </summary>
    public float moveFastValue { get; set; }

    /// <summary>
    /// 移動速度減少値
    /// </summary>
    public float moveSlowValue { get; set; }

    /// <summary>
    /// クールタイム増加値
    /// </summary>
    public float coolFastValue { get; set; }

    /// <summary>
    /// クールタイム減少値
    /// </summary>
    public float coolSlowValue { get; set; }

    /// <summary>
    /// キャスティング増加値
    /// </summary>
    public float castingFastValue { get; set; }

    /// <summary>
    /// キャスティング減少値
    /// </summary>
    public float castingSlowValue { get; set; }

    /// <summary>
    /// スキルクールタイム減少率
    /// </summary>
    public float skillCoolFastRate { get; set; }

    /// <summary>
    /// リピート攻撃カウントアップ値
    /// </summary>
    public int repeatAttackCount { get; set; }

    /// <summary>
    /// Set from the effect's casting value in CastingTimer when a RepeatAttack run starts,
    /// alongside repeatAttackCount.
    /// </summary>
    public float repeatAttackCasting { get; set; }

    /// <summary>
    /// 攻撃時加算ダメージ増加率
    /// </summary>
    public float offenceDamageUpRate { get; set; }

    /// <summary>
    /// 防御時軽減ダメージ減少率
    /// </summary>
    public float defenceDamageDownRate { get; set; }

    /// <summary>
    /// 気絶状態値
    /// </summary>
    public int faintingCount { get; set; }

    /// <summary>
    /// 集中状態値
    /// </summary>
    public int concentraingCount { get; set; }

    /// <summary>
    /// リフレクト効果値
    /// </summary>
    public float reflectRate { get; set; }

    /// <summary>
    /// 貫通回数値
    /// </summary>
    public float throughProjectileCount { get; set; }

    /// <summary>
    /// HPシールド値
    /// </summary>
    public float shieldValue { get; set; }

    /// <summary>
    /// 攻撃対象範囲変更値
    /// </summary>
    public float targetRangeValue { get; set; }

    /// <summary>
    /// 貫通効果オブジェクト
    /// </summary>
    public Object throughProjectileObject { get; set; }

    /// <summary>
    /// 回避率
    /// </summary>
    public float avoidRate { get; set; }
    
    #endregion

    #region ■private

    /// <summary>
    /// オーナー
    /// </summary>
    GameCharacter owner;

    /// <summary>
    /// エフェクトタイマーリスト
    /// </summary>
    List<EffectTimer> effectTimerList = new List<EffectTimer>();

    /// <summary>
    /// Awake event
    /// </summary>
    void Awake()
    {
        // Resets every total to its neutral value, so the add and subtract pairs in OnOffTimer
        // start from zero. The timer list comes from its field initializer and is not touched
        // here.
        freezeCount = 0;
        moveFastValue = 0.0f;
        moveSlowValue = 0.0f;
        coolFastValue = 0.0f;
        coolSlowValue = 0.0f;
        castingFastValue = 0.0f;
        castingSlowValue = 0.0f;
        skillCoolFastRate = 0.0f;
        repeatAttackCount = 0;
        repeatAttackCasting = 0.0f;
        offenceDamageUpRate = 0.0f;
        defenceDamageDownRate = 0.0f;
        faintingCount = 0;
        concentraingCount = 0;
        reflectRate = 0.0f;
        throughProjectileCount = 0.0f;
        throughProjectileObject = null;
        shieldValue = 0.0f;
        targetRangeValue = 0.0f;
        avoidRate = 0.0f;
    }

    /// <summary>
    /// 更新開始
    /// </summary>
    public void StartUpdate()
    {
        // The coroutine is started by name so that StopCoroutine with the same string in
        // StopUpdate can find it.
        StartCoroutine("UpdateEffector");
    }

    /// <summary>
    /// 更新停止
    /// </summary>
    public void StopUpdate()
    {
        // The loop is stopped first, so no scheduled pass can run while the timers are being
        // forced to expire.
        StopCoroutine("UpdateEffector");

        // TimeOver puts endTime one second before the current time, so CheckTimeOut reports every
        // timer as expired on the next pass.
        foreach (EffectTimer et in effectTimerList)
        {
            et.TimeOver();
        }
        // One immediate pass calls OnOffTimer(off) for each timer and empties the list, so every
        // total drops back by what its timers added.
        UpdateEffectTimers();
    }

    /// <summary>
    /// 更新コルーチン
    /// </summary>
    IEnumerator UpdateEffector()
    {
        // The outer loop waits one frame at a time while the owner cannot move. The inner loop
        // ticks every 0.1 s while it can. endTime is an absolute GameTimer time and does not
        // pause, so when ticking resumes any timer already past its end expires on the first pass.
        while (true)
        {
            yield return null;

            while (owner.cMoveable)
            {
                UpdateEffectTimers();
                // WaitForSeconds counts scaled time, so the interval stretches or shrinks with the
                // time scale.
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// 効果タイマー更新
    /// </summary>
    public void UpdateEffectTimers()
    {
        if (effectTimerList.Count == 0)
        {
            return;
        }

        // The loop runs backwards, so removing the current entry does not shift the indices that
        // are still to be visited.
        for (int i = effectTimerList.Count - 1; 0 <= i; i--)
        {
            EffectTimer et = effectTimerList[i];

            // 時間切れチェック
            if (et.CheckTimeOut(GameTimer.cTime))
            {
                // The timer's contribution is reversed before it leaves the list. Without this,
                // totals such as moveFastValue would keep the expired amount forever.
                OnOffTimer(et, false);
                effectTimerList.Remove(et);
                // Expiry is checked before the switch, so a timer never fires on the pass that
                // ends it. For example, a DuringSecEach effect with X 3 and Y 1 fires near t+1.1
                // and t+2.2, and the pass after t+3 expires it instead of firing again.
                continue;
            }

            // 毎回スイッチチェック
            if (et.CheckEachSwitch(GameTimer.cTime))
            {
                // What each timer fires depends on its constructor. Skill DuringSec timers start
                // with eachNext 0, so they fire on their first pass and then wait periodSecondX.
                // Equip and other tile timers keep each 0, so they fire on every pass. Poison
                // timers have eachNext equal to endTime, so they never fire here.
                CastingTimer(et);
            }
        }
    }

    /// <summary>
    /// タイマー処理ON/OFF
    /// </summary>
    /// <param name="timer">効果タイマー</param>
    /// <param name="onoff">ON/OFF</param>
    void OnOffTimer(EffectTimer timer, bool onoff)
    {
        // A null timer is ignored, so no total changes.
        if (timer == null)
        {
            return;
        }

        // Overlapping freezes are counted rather than flagged, so the owner stays frozen until the
        // last freeze timer expires.
        if (timer.effectType == EffectTimer.EffectType.FreezeMoving)
        {
            if (onoff)
            {
                freezeCount++;
            }
            else
            {
                freezeCount--;
            }

            // The clamp keeps an unmatched off call from driving the count below zero.
            if (freezeCount < 0)
            {
                freezeCount = 0;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.MoveFast)
        {
            // The speed-up total sums effect.increase over the active timers. With two timers of
            // 10 and 20 it is 30, and it falls to 20 when the first one expires.
            if (onoff)
            {
                moveFastValue += timer.effect.increase;
            }
            else
            {
                moveFastValue -= timer.effect.increase;
            }

            if (moveFastValue < 0.0f)
            {
                moveFastValue = 0.0f;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.MoveSlow)
        {
            // The slow total sums effect.decrease, the opposite field from MoveFast.
            if (onoff)
            {
                moveSlowValue += timer.effect.decrease;
            }
            else
            {
                moveSlowValue -= timer.effect.decrease;
            }

            if (moveSlowValue < 0.0f)
            {
                moveSlowValue = 0.0f;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.CoolFast)
        {
            // The cooldown-fast total accumulates effect.decrease, while the CoolSlow branch below
            // uses effect.increase.
            if (onoff)
            {
                coolFastValue += timer.effect.decrease;
            }
            else
            {
                coolFastValue -= timer.effect.decrease;
            }

            if (coolFastValue < 0.0f)
            {
                coolFastValue = 0.0f;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.CoolSlow)
        {
            if (onoff)
            {
                coolSlowValue += timer.effect.increase;
            }
            else
            {
                coolSlowValue -= timer.effect.increase;
            }

            if (coolSlowValue < 0.0f)
            {
                coolSlowValue = 0.0f;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.CastingFast)
        {
            // The casting totals follow the same pairing: the fast one uses decrease and the slow
            // one uses increase.
            if (onoff)
            {
                castingFastValue += timer.effect.decrease;
            }
            else
            {
                castingFastValue -= timer.effect.decrease;
            }

            if (castingFastValue < 0.0f)
            {
                castingFastValue = 0.0f;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.CastingSlow)
        {
            if (onoff)
            {
                castingSlowValue += timer.effect.increase;
            }
            else
            {
                castingSlowValue -= timer.effect.increase;
            }

            if (castingSlowValue < 0.0f)
            {
                castingSlowValue = 0.0f;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.StetUp)
        {
            // StetUp writes straight into the owner's stats instead of a total here. Both
            // directions truncate toward zero, so a value of 12.7 adds 12 and later removes 12,
            // and the stat returns to where it was.
            if (onoff)
            {
                owner.cModel.cStet.AdjustStetValue(timer.effect.stetType, (int)timer.effect.value);
            }
            else
            {
                owner.cModel.cStet.AdjustStetValue(timer.effect.stetType, (int)(-timer.effect.value));
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.StetDown)
        {
            // StetDown mirrors StetUp: it subtracts the truncated value on activation and adds it
            // back on expiry.
            if (onoff)
            {
                owner.cModel.cStet.AdjustStetValue(timer.effect.stetType, (int)(-timer.effect.value));
            }
            else
            {
                owner.cModel.cStet.AdjustStetValue(timer.effect.stetType, (int)timer.effect.value);
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.SkillCoolFast)
        {
            if (onoff)
            {
                // The skill cooldown rate is the sum of the rates of the active timers.
                skillCoolFastRate += timer.effect.rate;
            }
            else
            {
                skillCoolFastRate -= timer.effect.rate;
            }

            if (skillCoolFastRate < 0.0f)
            {
                skillCoolFastRate = 0.0f;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.OffenceDamageUp)
        {
            if (onoff)
            {
                offenceDamageUpRate += timer.effect.rate;
            }
            else
            {
                offenceDamageUpRate -= timer.effect.rate;
            }

            if (offenceDamageUpRate < 0.0f)
            {
                offenceDamageUpRate = 0.0f;
            }
        }
        else if(timer.effectType == EffectTimer.EffectType.DefenceDamageDown)
        {
            if (onoff)
            {
                defenceDamageDownRate += timer.effect.rate;
            }
            else
            {
                defenceDamageDownRate -= timer.effect.rate;
            }

            if (defenceDamageDownRate < 0.0f)
            {
                defenceDamageDownRate = 0.0f;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.Concentrating)
        {
            if (onoff)
            {
                // Each activation also records this owner in PlayManager's slot for its side, so
                // the most recent concentrating character of that side holds the slot.
                concentraingCount++;
                if (owner.cModel.cEgoType == Character.EgoType.Hero)
                {
                    PlayManager.SP.cConcentratingHero = owner;
                }
                else if (owner.cModel.cEgoType == Character.EgoType.Monster)
                {
                    PlayManager.SP.cConcentratingMonster = owner;
                }
            }
            else
            {
                // The slot is cleared only if this owner still holds it and no concentrating timer
                // remains, so a newer registration by another character is not erased.
                concentraingCount--;
                if (owner.cModel.cEgoType == Character.EgoType.Hero)
                {
                    if (PlayManager.SP.cConcentratingHero == owner && concentraingCount == 0)
                    {
                        PlayManager.SP.cConcentratingHero = null;
                    }
                }
                else if (owner.cModel.cEgoType == Character.EgoType.Monster)
                {
                    if (PlayManager.SP.cConcentratingMonster == owner && concentraingCount == 0)
                    {
                        PlayManager.SP.cConcentratingMonster = null;
                    }
                }
            }

            if (concentraingCount < 0)
            {
                concentraingCount = 0;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.Reflect)
        {
            if (onoff)
            {
                reflectRate += timer.effect.rate;
            }
            else
            {
                reflectRate -= timer.effect.rate;
            }

            if (reflectRate < 0.0f)
            {
                reflectRate = 0.0f;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.RepeatAttack)
        {

        }
        else if (timer.effectType == EffectTimer.EffectType.ThroughProjectile)
        {
            if (onoff)
            {
                // The count is kept in a float, and the latest activation's prefab replaces any
                // earlier one. Both the count and the object are cleared once the count reaches
                // zero or less.
                throughProjectileCount++;
                throughProjectileObject = timer.effect.prefab;
            }
            else
            {
                throughProjectileCount--;
            }

            if (throughProjectileCount <= 0)
            {
                throughProjectileCount = 0;
                throughProjectileObject = null;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.Shield)
        {
            if (onoff)
            {
                // shieldValue counts the active shield timers here; the actual shield amount is
                // computed in CastingTimer. When the count falls to zero the HP gauge leaves
                // shield mode.
                shieldValue++;
            }
            else
            {
                shieldValue--;
            }

            if (shieldValue < 0.0f)
            {
                shieldValue = 0.0f;
            }

            if (shieldValue == 0)
            {
                owner.cHpGauge.EndShieldMode();
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.RecoverHP)
        {

        }
        else if(timer.effectType == EffectTimer.EffectType.PhysDamage)
        {

        }
        else if (timer.effectType == EffectTimer.EffectType.MagDamage)
        {

        }
        else if (timer.effectType == EffectTimer.EffectType.DirectDamage)
        {
            
        }
        else if (timer.effectType == EffectTimer.EffectType.Fainting)
        {
            if (onoff)
            {
                // Starting a faint resets repeatAttackCount to 0, which lets the next RepeatAttack
                // firing in CastingTimer start a new run.
                faintingCount++;
                repeatAttackCount = 0;
            }
            else
            {
                faintingCount--;
            }

            if (faintingCount < 0)
            {
                faintingCount = 0;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.Die)
        {
            
        }
        else if (timer.effectType == EffectTimer.EffectType.Push)
        {

        }
        else if (timer.effectType == EffectTimer.EffectType.ThrowDown)
        {

        }
        else if (timer.effectType == EffectTimer.EffectType.TypeShort)
        {
            if (onoff)
            {
                // The range is not summed. The latest value replaces the old one, and expiry
                // resets it to 0, which is why ActivateSkillEffect drops older TypeShort timers
                // before adding a new one.
                targetRangeValue = timer.effect.distance;
            }
            else
            {
                targetRangeValue = 0.0f;
            }

            if (targetRangeValue < 0)
            {
                targetRangeValue = 0;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.TileRecoverHp)
        {

        }
        else if (timer.effectType == EffectTimer.EffectType.Avoid)
        {
            if (onoff)
            {
                // The avoid rate sums the rates of the active timers and is clamped at zero on
                // removal.
                avoidRate += timer.effect.rate;
            }
            else
            {
                avoidRate -= timer.effect.rate;
            }

            if (avoidRate < 0)
            {
                avoidRate = 0;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.ShieldAttack)
        {

        }
    }

    /// <summary>
    /// Runs the one-shot or periodic action of a timer, either once at activation or on each switch
    /// firing. After the type branch, the particle and sound of the effect are played whenever they
    /// are set, even for types with no branch here, such as CoolFast.
    /// </summary>
    void CastingTimer(EffectTimer timer)
    {
        if (timer.effectType == EffectTimer.EffectType.RecoverHP)
        {
            float maxHp = owner.cHpGauge.cMaxHP;
            // Heals rate percent of max HP per firing. With max HP 1000 and rate 5, each firing
            // adds 50.
            float recovery = maxHp * 0.01f * timer.effect.rate;
            owner.cHpGauge.AddHP(recovery);
        }
        else if (timer.effectType == EffectTimer.EffectType.TileRecoverHp)
        {
            if (0 < timer.limitCount)
            {
                float maxHp = owner.cHpGauge.cMaxHP;
                // limitCount starts at 5 for tile recovery, so the factor steps through 1.0, 0.8,
                // 0.6, 0.4 and 0.2. With max HP 1000 and rate 10 the five firings heal 100, 80,
                // 60, 40 and 20, and later firings heal nothing while the 300 s timer lives on.
                float rate = 1.0f - 0.2f * (5 - timer.limitCount);
                float recovery = maxHp * 0.01f * timer.effect.rate * rate;
                owner.cHpGauge.AddHP(recovery);
                timer.limitCount--;
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.PhysDamage)
        {
            if (timer.effect != null)
            {
                // The cast needs timer.effect to be a SkillEffect; in the code shown, only
                // ActivateSkillEffect creates PhysDamage and MagDamage timers.
                owner.SetDamage((SkillEffect)timer.effect);
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.MagDamage)
        {
            if (timer.effect != null)
            {
                owner.SetDamage((SkillEffect)timer.effect);
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.DirectDamage)
        {
            if (timer.effect != null)
            {
                // Tile and poison Damage effects map here. Each firing removes rate percent of max
                // HP, for example 2 percent of 5000, which is 100.
                owner.SetDirectDamage(owner.cHpGauge.cMaxHP * 0.01f * timer.effect.rate, true);
            }
        }
        else if(timer.effectType == EffectTimer.EffectType.RepeatAttack)
        {
            // A new run starts only when no run is in progress, that is when the count is 0. Later
            // firings during a run are ignored until the count returns to 0, for example through
            // Fainting.
            if (repeatAttackCount == 0)
            {
                repeatAttackCount = timer.effect.count;
                repeatAttackCasting = timer.effect.casting;

                owner.StartAttackEnemyRepeat(repeatAttackCount);
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.Die)
        {
            // Heroes and Boss monsters take only rate percent of max HP, for example 600 of 2000
            // at rate 30. Any other owner takes its full max HP as direct damage. A Monster ego
            // type is assumed to have a Monster model for the cast.
            bool unusual = true;

            if (owner.cModel.cEgoType == Character.EgoType.Hero)
            {
                unusual = false;
            }
            else if (owner.cModel.cEgoType == Character.EgoType.Monster)
            {
                Monster monster = (Monster)owner.cModel;
                if (monster.classType == Monster.ClassType.Boss)
                {
                    unusual = false;
                }
            }

            if (unusual)
            {
                owner.SetDirectDamage(owner.cHpGauge.cMaxHP, true);
            }
            else
            {
                owner.SetDirectDamage(owner.cHpGauge.cMaxHP * 0.01f * timer.effect.rate, true);
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.Push)
        {
            // Monsters are pushed toward +x and heroes toward -x. Any other ego type keeps a zero
            // vector, so its velocity becomes zero.
            Vector3 pushDir = Vector3.zero;

            if (owner.cModel.cEgoType == Character.EgoType.Monster)
            {
                pushDir = new Vector3(1.0f, 0.0f, 0.0f);
            }
            else if (owner.cModel.cEgoType == Character.EgoType.Hero)
            {
                pushDir = new Vector3(-1.0f, 0.0f, 0.0f);
            }

            // Physics is enabled before the velocity is written, so the body moves at the effect's
            // power along the chosen axis.
            owner.SetEnablePhysics(true);
            owner.cPhysicsBody.velocity = timer.effect.power * pushDir;
        }
        else if (timer.effectType == EffectTimer.EffectType.Fainting)
        {
            // The stun lasts timer.each seconds. That is periodSecondX for DuringSec and
            // OnceAffterSec skill timers, and 0 for OnceImmediately.
            owner.StartStun(timer.each);
        }
        else if(timer.effectType == EffectTimer.EffectType.ThrowDown)
        {
            owner.StartFall();
        }
        else if (timer.effectType == EffectTimer.EffectType.Concentrating)
        {

        }
        else if (timer.effectType == EffectTimer.EffectType.Shield)
        {
            // The amount is read from the stats of the effect's cOwner rather than this Effector's
            // owner. With a stat of 800 and rate 25 the shield is 200. The local variable hides
            // the shieldValue counter field.
            float maxHP = timer.effect.cOwner.cModel.cStet.GetAdjustValue(timer.effect.stetType);
            float shieldValue = maxHP * 0.01f * timer.effect.rate;

            owner.cHpGauge.StartShieldMode(shieldValue);
        }
        else if (timer.effectType == EffectTimer.EffectType.CancelBuff)
        {
            foreach (EffectTimer et in effectTimerList)
            {
                // The enum order defines buffs: every type declared before CancelBuff counts. Only
                // cancelable timers qualify, which by constructor default means skill timers;
                // equip, tile and poison timers default to false.
                if (et.cancelable && et.effectType < EffectTimer.EffectType.CancelBuff)
                {
                    // TimeOver only marks the timer, so the list is not modified inside the
                    // foreach. Removal and the totals rollback happen on the next
                    // UpdateEffectTimers pass.
                    et.TimeOver();
                }
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.CancelDebuff)
        {
            foreach (EffectTimer et in effectTimerList)
            {
                // Types declared after CancelDebuff, from MoveSlow onward, count as debuffs.
                // TileRecoverHp sits between the two cancel types and is hit by neither.
                if (et.cancelable && EffectTimer.EffectType.CancelDebuff < et.effectType)
                {
                    et.TimeOver();
                }
            }
        }
        else if (timer.effectType == EffectTimer.EffectType.Revive)
        {
            // Reserves a revive that restores rate percent of max HP. ActivateSkillEffect has
            // already called PrepareRevive on the owner before this timer exists.
            float recovery = owner.cHpGauge.cMaxHP * 0.01f * timer.effect.rate;
            owner.ReserveRevive(false, recovery);
        }
        else if (timer.effectType == EffectTimer.EffectType.ShieldAttack)
        {
            List<GameCharacter> enemyList = null;

            if (owner.cModel.cEgoType == Character.EgoType.Hero)
            {
                // Heroes target the live monsters on their own line index and monsters target the
                // live heroes. Any other ego type leaves the list null, so nothing is hit.
                enemyList = PlayManager.SP.GetLiveMonsterList(owner.cLineIndex);
            }
            else if (owner.cModel.cEgoType == Character.EgoType.Monster)
            {
                enemyList = PlayManager.SP.GetLiveHeroList(false);
            }

            if (enemyList != null)
            {
                for (int i = 0; i < enemyList.Count; i++)
                {
                    GameCharacter gc = enemyList[i];
                    // Only the x distance is compared, so a target within effect.distance along x
                    // is hit regardless of its y or z position.
                    float dirPos = Mathf.Abs(gc.transform.position.x - owner.transform.position.x);

                    if (dirPos <= timer.effect.distance)
                    {
                        float maxHP = timer.effect.cOwner.cModel.cStet.GetAdjustValue(timer.effect.stetType);
                        float shieldValue = maxHP * 0.01f * timer.effect.rate;

                        // The damage is rate percent of the stat of the effect's cOwner, the same
                        // formula as the Shield amount, and it applies to each enemy in range.
                        gc.SetDirectDamage(shieldValue, true);
                    }
                }
            }
        }

        if (timer.effect.targetParticle != Particle.ParticleType.None)
        {
            // The particle is shown for timer.each seconds, so a OnceImmediately skill shows it
            // for a duration of 0.
            Singleton<ParticleManager>.instance.ShowParticle(owner, timer.effect.targetParticle, timer.each);
        }

        if (timer.effect.targetEffectSound != EnumClass.EffectSound.None)
        {
            Singleton<SoundManager>.instance.PlaySound(timer.effect.targetEffectSound, 1.0f);
        }
    }

    #endregion

    #region ■Public

    /// <summary>
    /// 剥ぎ取り不可効果設定
    /// </summary>
    /// <param name="EE">剥ぎ取り効果</param>
    /// <returns>普通に設定できたらtrue</returns>
    public bool ActivateEquipEffect(EquipEffect EE)
    {
        // A null effect is rejected before any roll.
        if (EE == null)
        {
            return false;
        }

        // A probability of 0 or less skips the roll entirely, so the effect always applies.
        if (0 < EE.probability)
        {
            if (CommonMath.RandomIsUnderProbability(EE.probability) == false)
            {
                return false;
            }
        }

        EffectTimer et = null;

        // An equip type with no mapping below leaves et null, and the method returns false.
        if (EE.effectType == EquipEffect.EffectType.FreezeTarget)
        {
            et = new EffectTimer(EE, EffectTimer.EffectType.FreezeMoving);
        }
        else if (EE.effectType == EquipEffect.EffectType.HardenTarget)
        {
            et = new EffectTimer(EE, EffectTimer.EffectType.MoveSlow);
        }
        else if (EE.effectType == EquipEffect.EffectType.IncreaseTargetCool)
        {
            et = new EffectTimer(EE, EffectTimer.EffectType.CoolSlow);
        }
        else if (EE.effectType == EquipEffect.EffectType.IncreaseTargetCasting)
        {
            et = new EffectTimer(EE, EffectTimer.EffectType.CastingSlow);
        }
        else if (EE.effectType == EquipEffect.EffectType.RepeatedlyAttack)
        {
            et = new EffectTimer(EE, EffectTimer.EffectType.RepeatAttack);
        }
        else if (EE.effectType == EquipEffect.EffectType.PushTarget)
        {
            et = new EffectTimer(EE, EffectTimer.EffectType.Push);
        }
        else if (EE.effectType == EquipEffect.EffectType.DeadlyAttack)
        {
            et = new EffectTimer(EE, EffectTimer.EffectType.Die);
        }

        if (et != null)
        {
            // A duration of 0 runs the action once and stores nothing. Otherwise the timer is
            // stored until now plus seconds. Its each stays 0, so its switch fires on every update
            // pass and CastingTimer runs roughly every 0.1 s while it lasts.
            if (EE.seconds == 0)
            {
                // 即時実行
                CastingTimer(et);
            }
            else
            {
                // 被状態開始
                OnOffTimer(et, true);
                effectTimerList.Add(et);
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// スキル効果設定
    /// </summary>
    /// <param name="SE">スキル効果</param>
    /// <returns>普通に設定できたらtrue</returns>
    public bool ActivateSkillEffect(SkillEffect SE)
    {
        // A null effect is rejected before any roll.
        if (SE == null)
        {
            return false;
        }

        // Same probability rule as the equip path: a probability of 0 or less always passes.
        if (0 < SE.probability)
        {
            if (CommonMath.RandomIsUnderProbability(SE.probability) == false)
            {
                return false;
            }
        }

        EffectTimer et = null;

        if (SE.effectType == SkillEffect.EffectType.AddDamage)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.OffenceDamageUp);
        }
        else if (SE.effectType == SkillEffect.EffectType.ReduceDamage)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.DefenceDamageDown);
        }
        else if(SE.effectType == SkillEffect.EffectType.CancelBuff)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.CancelBuff);
        }
        else if (SE.effectType == SkillEffect.EffectType.CancelDebuff)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.CancelDebuff);
        }
        else if (SE.effectType == SkillEffect.EffectType.Concentrating)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.Concentrating);
        }
        else if (SE.effectType == SkillEffect.EffectType.Die)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.Die);
        }
        else if (SE.effectType == SkillEffect.EffectType.UpStetRate)
        {
            // Turns a percentage into a flat amount from the owner's current adjusted stat, for
            // example 15 percent of 200 gives 30. This is written into SE itself before the
            // timer's copy is made, so the copy carries the computed value.
            SE.value = owner.cModel.cStet.GetAdjustValue(SE.stetType) * 0.01f * SE.rate;

            et = new EffectTimer(SE, EffectTimer.EffectType.StetUp);
        }
        else if (SE.effectType == SkillEffect.EffectType.UpStetValue)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.StetUp);
        }
        else if (SE.effectType == SkillEffect.EffectType.DownStetRate)
        {
            // The downward rate uses the same conversion; StetDown then subtracts the value on
            // activation.
            SE.value = owner.cModel.cStet.GetAdjustValue(SE.stetType) * 0.01f * SE.rate;

            et = new EffectTimer(SE, EffectTimer.EffectType.StetDown);
        }
        else if (SE.effectType == SkillEffect.EffectType.DownStetValue)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.StetDown);
        }
        else if (SE.effectType == SkillEffect.EffectType.Faint)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.Fainting);
        }
        else if (SE.effectType == SkillEffect.EffectType.FastCool)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.CoolFast);
        }
        else if (SE.effectType == SkillEffect.EffectType.SlowCool)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.CoolSlow);
        }
        else if (SE.effectType == SkillEffect.EffectType.FastMove)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.MoveFast);
        }
        else if (SE.effectType == SkillEffect.EffectType.SlowMove)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.MoveSlow);
        }
        else if (SE.effectType == SkillEffect.EffectType.FastSkillCool)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.SkillCoolFast);
        }
        else if (SE.effectType == SkillEffect.EffectType.Freeze)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.FreezeMoving);
        }
        else if (SE.effectType == SkillEffect.EffectType.Push)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.Push);
        }
        else if (SE.effectType == SkillEffect.EffectType.PhysicalAttack)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.PhysDamage);
        }
        else if (SE.effectType == SkillEffect.EffectType.MagicalAttack)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.MagDamage);
        }
        else if (SE.effectType == SkillEffect.EffectType.MakeShort)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.TypeShort);
            // 前の効果はすぐ外す（時間切れ処理で新しい値が0に戻らないように）
            effectTimerList.RemoveAll(t => t.effectType == EffectTimer.EffectType.TypeShort);
        }
        else if (SE.effectType == SkillEffect.EffectType.RecoverHP)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.RecoverHP);
        }
        else if (SE.effectType == SkillEffect.EffectType.Reflect)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.Reflect);
        }
        else if (SE.effectType == SkillEffect.EffectType.RepeatAttack)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.RepeatAttack);
        }
        else if (SE.effectType == SkillEffect.EffectType.Shield)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.Shield);
        }
        else if (SE.effectType == SkillEffect.EffectType.ThroghProjectile)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.ThroughProjectile);
        }
        else if (SE.effectType == SkillEffect.EffectType.ThrowDown)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.ThrowDown);
        }
        else if (SE.effectType == SkillEffect.EffectType.Revive)
        {
            // The revive is prepared at activation time, even though the reserve happens later
            // when the timer fires.
            owner.PrepareRevive();

            et = new EffectTimer(SE, EffectTimer.EffectType.Revive);
        }
        else if (SE.effectType == SkillEffect.EffectType.ShieldAttack)
        {
            et = new EffectTimer(SE, EffectTimer.EffectType.ShieldAttack);
        }
        
        // Skill types without a mapping return false and create no state.
        if(et == null)
        {
            return false;
        }

        // OnceImmediately effects skip OnOffTimer, so they never change a total. For example, a
        // FastMove applied this way only plays its particle and sound.
        if (SE.periodType == SkillEffect.PeriodType.OnceImmediately)
        {
            // 即時実行
            CastingTimer(et);
        }
        else
        {
            // 被状態開始
            OnOffTimer(et, true);
            effectTimerList.Add(et);
        }

        return true;
    }

    /// <summary>
    /// 地形効果設定
    /// </summary>
    /// <param name="TE">地形効果</param>
    /// <returns>普通に設定できたらtrue</returns>
    public bool ActivateTileEffect(TileEffect TE)
    {
        // A null effect is rejected before any roll.
        if (TE == null)
        {
            return false;
        }

        // 確率チェック
        if (0 < TE.probability)
        {
            if (CommonMath.RandomIsUnderProbability(TE.probability) == false)
            {
                return false;
            }
        }

        EffectTimer et = null;
        // Unlike the other paths, every mapped tile effect is stored and none runs immediately.
        // Its timer lasts 300 s unless it is removed earlier.
        if (TE.effectType == TileEffect.EffectType.RecoverHP)
        {
            et = new EffectTimer(TE, EffectTimer.EffectType.TileRecoverHp);
        }
        else if (TE.effectType == TileEffect.EffectType.Damage)
        {
            et = new EffectTimer(TE, EffectTimer.EffectType.DirectDamage);
        }
        else if (TE.effectType == TileEffect.EffectType.FastCool)
        {
            et = new EffectTimer(TE, EffectTimer.EffectType.CoolFast);
        }
        else if (TE.effectType == TileEffect.EffectType.SlowCool)
        {
            et = new EffectTimer(TE, EffectTimer.EffectType.CoolSlow);
        }
        else if (TE.effectType == TileEffect.EffectType.FastMove)
        {
            et = new EffectTimer(TE, EffectTimer.EffectType.MoveFast);
        }
        else if (TE.effectType == TileEffect.EffectType.SlowMove)
        {
            et = new EffectTimer(TE, EffectTimer.EffectType.MoveSlow);
        }
        else if (TE.effectType == TileEffect.EffectType.Avoid)
        {
            et = new EffectTimer(TE, EffectTimer.EffectType.Avoid);
        }

        if (et != null)
        {
            // Recovery and Damage tiles fire every periodSeconds. The other tile types keep each
            // 0, so CastingTimer runs for them on every pass.
            OnOffTimer(et, true);
            effectTimerList.Add(et);
            return true;            
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 毒効果設定
    /// </summary>
    /// <param name="PE">毒効果</param>
    /// <returns>普通に設定できたらtrue</returns>
    public bool ActivatePosionEffect(PosionEffect PE)
    {
        // A null effect is rejected before any roll.
        if (PE == null)
        {
            return false;
        }

        // 確率チェック
        if (0 < PE.probability)
        {
            // This path uses RandomIsOverProbability and rejects the effect when it reports true,
            // unlike the Under check used by the other Activate methods.
            if (CommonMath.RandomIsOverProbability(PE.probability))
            {
                return false;
            }
        }

        EffectTimer et = null;
        if (PE.effectType == PosionEffect.EffectType.RecoverHP)
        {
            et = new EffectTimer(PE, EffectTimer.EffectType.RecoverHP);
        }
        else if (PE.effectType == PosionEffect.EffectType.Damage)
        {
            et = new EffectTimer(PE, EffectTimer.EffectType.DirectDamage);
        }
        else if (PE.effectType == PosionEffect.EffectType.FastCool)
        {
            et = new EffectTimer(PE, EffectTimer.EffectType.CoolFast);
        }
        else if (PE.effectType == PosionEffect.EffectType.SlowCool)
        {
            et = new EffectTimer(PE, EffectTimer.EffectType.CoolSlow);
        }
        else if (PE.effectType == PosionEffect.EffectType.FastMove)
        {
            et = new EffectTimer(PE, EffectTimer.EffectType.MoveFast);
        }
        else if (PE.effectType == PosionEffect.EffectType.SlowMove)
        {
            et = new EffectTimer(PE, EffectTimer.EffectType.MoveSlow);
        }
        else if (PE.effectType == PosionEffect.EffectType.Avoid)
        {
            et = new EffectTimer(PE, EffectTimer.EffectType.Avoid);
        }

        if (et != null)
        {
            // The action runs once now, and the totals stay applied for pe.seconds. Because
            // eachNext equals endTime and expiry is checked first, the periodic switch does not
            // fire again.
            CastingTimer(et);
            // 移動速度、クールタイム、回避は効果時間の間かける
            OnOffTimer(et, true);
            effectTimerList.Add(et);
            return true;
        }
        else
        {
            return false;
        }  
    }

    /// <summary>
    /// 効果消去
    /// </summary>
    /// <param name="effect">対象効果</param>
    public void RemoveEffect(Effect effect)
    {
        // Timers are matched by reference. Skill, equip and poison timers hold copies made in
        // their constructors, so a caller's original instance matches only tile timers, or a
        // reference taken from a timer's own effect.
        foreach (EffectTimer et in effectTimerList)
        {
            if (et.effect == effect)
            {
                // Matching timers are only marked. Their totals are rolled back and they leave the
                // list on the next update pass.
                et.TimeOver();
            }
        }
    }

    /// <summary>
    /// 指定タイプ効果消去
    /// </summary>
    /// <param name="type">対象タイプ</param>
    public void RemoveTypedEffect(EffectTimer.EffectType type)
    {
        foreach (EffectTimer et in effectTimerList)
        {
            // Unlike CancelBuff and CancelDebuff, this ignores the cancelable flag and marks every
            // timer of the given type.
            if (et.effectType == type)
            {
                et.TimeOver();
            }
        }
    }
    #endregion
}
