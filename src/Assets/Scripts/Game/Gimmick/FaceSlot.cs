using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 顔追加スロット
/// </summary>
public class FaceSlot : MonoBehaviour
{
    /// <summary>
    /// 顔の種類
    /// </summary>
    public enum FaceType
    {
        /// <summary>
        /// Values index faceTexturList, so the list must hold one texture per type in this order.
        /// </summary>
        Nomal,
        Battle,
        Clear,
        Hit,
    }

    #region ■private

    /// <summary>
    /// 顔レンダラー
    /// </summary>
    [SerializeField]
    SkinnedMeshRenderer faceRenderer;

    /// <summary>
    /// 顔テクスチャリスト
    /// </summary>
    [SerializeField]
    List<Texture> faceTexturList;

    /// <summary>
    /// 顔種別
    /// </summary>
    FaceType currType;

    /// <summary>
    /// 変更可能時間
    /// </summary>
    float changeableTime;

    #endregion

    #region ■public

    /// <summary>
    /// 顔タイプ設定
    /// </summary>
    /// <param name="type">顔種別</param>
    /// <param name="force">強制実行</param>
    /// <param name="time">有効時間</param>
    public void SetFaceType(FaceType type, bool force = false, float time = 0)
    {
        // Without force, calls are ignored until the previous call's time has passed. A time of 0
        // sets no lock.
        if (GameTimer.cTime < changeableTime && force == false)
        {
            return;
        }

        // The lock is renewed even when the type is unchanged, so repeating the same type extends
        // it.
        changeableTime = GameTimer.cTime + time;

        // 同一タイプは処理しない
        if (type == currType)
        {
            // currType starts as Nomal, so a first call with Nomal changes no texture.
            return;
        }

        currType = type;
        // Uses the second material slot. Reading materials gives this renderer its own material
        // instances, so other renderers are not affected.
        faceRenderer.materials[1].SetTexture("_MainTex", faceTexturList[(int)currType]);
    }
    #endregion
}
