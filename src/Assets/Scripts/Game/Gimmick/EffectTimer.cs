using UnityEngine;

/// <summary>
/// 効果時間管理クラス
/// </summary>
public sealed class EffectTimer
{
    #region ■インターフェース

    /// <summary>
    /// 効果タイプ
    /// </summary>
    public enum EffectType
    {
        /// <summary>
        /// Declaration order matters. In Effector, CancelBuff clears cancelable timers of types
        /// declared above CancelBuff, and CancelDebuff clears those declared below CancelDebuff.
        /// TileRecoverHp sits between them and is cleared by neither, so new types must go on the
        /// correct side.
        /// </summary>
        MoveFast,                       // 移動速度増加
        CoolFast,                       // クールタイム短縮
        CastingFast,                    // キャスティング短縮
        StetUp,                         // ステータス上昇
        SkillCoolFast,                  // スキルCT減少
        OffenceDamageUp,                // 攻撃ダメージ増加
        DefenceDamageDown,              // 防御ダメージ軽減
        Concentrating,                  // 集中
        Reflect,                        // リフレクト
        RepeatAttack,                   // 攻撃反復
        RecoverHP,                      // 継続回復
        ThroughProjectile,              // 弾の貫通効果
        Shield,                         // HPシールド付与
        Revive,                         // 復活
        Avoid,                          // 回避率アップ
        ShieldAttack,                   // 強制HP減少
        CancelBuff,                     // 強制バフ解除
        TileRecoverHp,                  // 地形回復
        CancelDebuff,                   // 強制デバフ解除
        MoveSlow,                       // 移動速度低下
        CoolSlow,                       // クールタイム増加
        CastingSlow,                    // キャスティング増加
        StetDown,                       // ステータス低下
        FreezeMoving,                   // 移動凍結
        PhysDamage,                     // 物理ダメージ
        MagDamage,                      // 魔法ダメージ
        DirectDamage,                   // HPダメージ
        Fainting,                       // 気絶
        Die,                            // 即死
        Push,                           // 敵方向にプッシュ
        ThrowDown,                      // 打ち下ろし
        TypeShort,                      // 短縮型執行
    }

    #endregion

    #region ■public

    /// <summary>
    /// 効果タイプ
    /// </summary>
    public EffectType effectType;

    /// <summary>
    /// 効果
    /// </summary>
    public Effect effect;

    /// <summary>
    /// 終了時刻
    /// </summary>
    public float endTime;

    /// <summary>
    /// 毎回の時刻
    /// </summary>
    public float eachNext;

    /// <summary>
    /// 毎回の設定値
    /// </summary>
    public float each;

    /// <summary>
    /// 制限を付けた効果回数
    /// 地形効果で使用
    /// </summary>
    public int limitCount;

    /// <summary>
    /// 毎回スイッチ
    /// </summary>
    bool eachSwitch;

    /// <summary>
    /// 効果消去可能
    /// </summary>
    public bool cancelable;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="se">スキル効果</param>
    /// <param name="et">効果タイプ</param>
    /// <param name="isCancelable">消去可能</param>
    public EffectTimer(SkillEffect se, EffectType et, bool isCancelable = true)
    {
        effectType = et;
        effect = new SkillEffect(se);
        // Skill timers default to cancelable. Equip, tile and poison timers default to not
        // cancelable. So CancelBuff and CancelDebuff only reach skill effects unless a caller
        // passes true.
        cancelable = isCancelable;

        if (se == null)
        {
            return;
        }

        // endTime equals the current time, so the timer expires on the first CheckTimeOut after
        // time advances. Effector never lists these; it ticks them once through CastingTimer.
        if (se.periodType == SkillEffect.PeriodType.OnceImmediately)
        {
            // 毎回スイッチは切っておく
            each = 0.0f;
            // 毎回スイッチは切っているので無関係
            eachNext = GameTimer.cTime;
            // 期限切れは即効で用意
            endTime = GameTimer.cTime;    
        }
        else if (se.periodType == SkillEffect.PeriodType.OnceAffterSec)
        {
            each = se.periodSecondX; // 何秒後かを毎回時間に格納
            eachNext = GameTimer.cTime + each; // 効果時間後に毎回スイッチON
            // The 0.1 s after eachNext leaves one Effector update pass (it waits 0.1 s between
            // passes) for the switch to fire before the timer times out.
            endTime = eachNext + 0.1f;
        }
        else if (se.periodType == SkillEffect.PeriodType.DuringSec)
        {
            each = se.periodSecondX;
            // eachNext 0 makes the switch fire on the first update. The next tick is then
            // scheduled periodSecondX later, at or past endTime, so it normally fires once.
            // Example: X = 5 at t = 10 gives endTime 15 and a next tick no earlier than about
            // 15.1.
            eachNext = 0.0f;
            endTime = GameTimer.cTime + each;       
        }
        else if (se.periodType == SkillEffect.PeriodType.DuringSecEach)
        {
            // Ticks every periodSecondY seconds for periodSecondX seconds. X = 10 and Y = 2 gives
            // up to five ticks.
            each = se.periodSecondY;
            eachNext = GameTimer.cTime + each;
            endTime = GameTimer.cTime + se.periodSecondX;
        }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="ee">剥ぎ取り効果</param>
    /// <param name="et">効果タイプ</param>
    /// <param name="isCancelable">消去可能</param>
    public EffectTimer(EquipEffect ee, EffectType et, bool isCancelable = false)
    {
        effectType = et;
        effect = new EquipEffect(ee);
        cancelable = isCancelable;

        if (ee == null)
        {
            return;
        }

        // each and eachNext stay 0, so CheckEachSwitch returns true on every update while this
        // timer lives.
        endTime = GameTimer.cTime + ee.seconds;           
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="te">地形効果</param>
    /// <param name="et">効果タイプ</param>
    /// <param name="isCancelable">消去可能</param>
    public EffectTimer(TileEffect te, EffectType et, bool isCancelable = false)
    {
        effectType = et;
        effect = te;
        cancelable = isCancelable;

        if (te == null)
        {
            return;
        }

        // 長くしておく
        endTime = GameTimer.cTime + 300.0f;

        // 個別設定
        if (te.effectType == TileEffect.EffectType.RecoverHP)
        {
            each = te.periodSeconds;
            eachNext = GameTimer.cTime + each;
            // Five ticks. Effector scales each one by 1 − 0.2 × (5 − limitCount), giving 100%,
            // 80%, 60%, 40% and 20% of the base amount.
            limitCount = 5;
        }
        else if (te.effectType == TileEffect.EffectType.Damage)
        {
            // Damage ticks every periodSeconds. Tile types without a branch here keep each and
            // eachNext at 0, so they switch on every update for the whole 300 s.
            each = te.periodSeconds;
            eachNext = GameTimer.cTime + each;
        }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="pe">毒効果</param>
    /// <param name="et">効果タイプ</param>
    /// <param name="isCancelable">消去可能</param>
    public EffectTimer(PosionEffect pe, EffectType et, bool isCancelable = false)
    {
        effectType = et;
        effect = new PosionEffect(pe);
        cancelable = isCancelable;

        if (pe == null)
        {
            return;
        }

        each = pe.seconds;
        // eachNext equals endTime, and Effector checks timeout first, so once that moment passes
        // the timer is removed instead of ticking. The single tick is the immediate CastingTimer
        // call in ActivatePosionEffect.
        eachNext = GameTimer.cTime + each;
        endTime = GameTimer.cTime + each;
    }

    /// <summary>
    /// 終了チェック
    /// </summary>
    /// <param name="now">現在時刻</param>
    public bool CheckTimeOut(float now)
    {
        // Strict comparison: a timer is still live when now equals endTime.
        if (endTime < now)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 毎回チェック
    /// </summary>
    /// <param name="now">現在時刻</param>
    public bool CheckEachSwitch(float now)
    {
        if (eachNext < now)
        {
            // スイッチは管理側で切る必要がある
            eachNext = GameTimer.cTime + each;
            // The next tick is scheduled from GameTimer.cTime rather than now, and missed ticks
            // are not caught up. One overdue update yields a single tick.
            eachSwitch = true;
        }
        else
        {
            eachSwitch = false;
        }
        return eachSwitch;
    }

    /// <summary>
    /// 効果切れ
    /// </summary>
    public void TimeOver()
    {
        // Only marks expiry, one second back so any now at or after cTime counts as expired.
        // Removal and the OnOffTimer reversal happen on the owner's next UpdateEffectTimers pass.
        endTime = GameTimer.cTime - 1.0f;
    }

    #endregion
}
