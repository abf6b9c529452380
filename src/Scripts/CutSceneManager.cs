/*
 * Maps stage numbers to the cut scenes shown at a stage's start and end, opens them through
 * PopupManager, and records in PlayerPrefs which cut scenes have been played. The serialized list
 * is indexed directly by stage number. The Exist checks guard every lookup, and the Get methods
 * return none for a stage without an entry. Played flags are keyed by the cut scene's enum value,
 * not by the stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CutSceneInfo
{
    /// <summary>
    /// none marks a stage that has no cut scene at that point.
    /// </summary>
    public EnumClass.EnumCutScene beginCutScene = EnumClass.EnumCutScene.none;
    public EnumClass.EnumCutScene endCutScene = EnumClass.EnumCutScene.none;
}

public class CutSceneManager : Singleton<CutSceneManager>
{
    private static readonly string CUTSCENE_PLAYED_KEY = "cutscenePlayed";

    public static readonly int CUTSCENE_COUNT_MAX = 22;

    [SerializeField]
    private List<CutSceneInfo> cutSceneInfoList;

    public CutSceneManager()
    {
    }

    /// <summary>
    /// Returns false for a missing list, a negative number, or a number at or past the list's
    /// count, such as stage 5 with five entries. Otherwise it returns true unless beginCutScene is
    /// none.
    /// </summary>
    public bool ExistBeginCutScene(int stageNumber)
    {
        if(cutSceneInfoList == null)
        {
            return false;
        }

        if(cutSceneInfoList.Count <= stageNumber)
        {
            return false;
        }

        if(stageNumber < 0)
        {
            return false;
        }

        return cutSceneInfoList[stageNumber].beginCutScene == EnumClass.EnumCutScene.none ? false : true;

    }

    public bool ExistEndCutScene(int stageNumber)
    {
        if (cutSceneInfoList == null)
        {
            return false;
        }

        if (cutSceneInfoList.Count <= stageNumber)
        {
            return false;
        }

        if (stageNumber < 0)
        {
            return false;
        }

        return cutSceneInfoList[stageNumber].endCutScene == EnumClass.EnumCutScene.none ? false : true;
    }

    public EnumClass.EnumCutScene GetBeginCutScene(int stageNumber)
    {
        if (cutSceneInfoList == null)
        {
            return EnumClass.EnumCutScene.none;
        }

        if(!ExistBeginCutScene(stageNumber))
        {
            return EnumClass.EnumCutScene.none;
        }

        return cutSceneInfoList[stageNumber].beginCutScene;
    }

    public EnumClass.EnumCutScene GetEndCutScene(int stageNumber)
    {
        if (cutSceneInfoList == null)
        {
            return EnumClass.EnumCutScene.none;
        }

        if (!ExistEndCutScene(stageNumber))
        {
            return EnumClass.EnumCutScene.none;
        }

        return cutSceneInfoList[stageNumber].endCutScene;
    }

    /// <summary>
    /// A stage with no begin cut scene checks the flag stored for none.
    /// </summary>
    public bool IsBeginCutScenePlayed(int stageNumber)
    {
        var cutScene = GetBeginCutScene(stageNumber);
        return IsCutScenePlayed(cutScene);
    }

    public bool IsEndCutScenePlayed(int stageNumber)
    {
        var cutScene = GetEndCutScene(stageNumber);
        return IsCutScenePlayed(cutScene);
    }

    public void ShowBeginCutScene(int stageNumber, Action finishAction)
    {
        var cutScene = GetBeginCutScene(stageNumber);
        ShowCutScene(cutScene, finishAction);
    }

    public void ShowEndCutScene(int stageNumber, Action finishAction)
    {
        var cutScene = GetEndCutScene(stageNumber);
        ShowCutScene(cutScene, finishAction);
    }

    /// <summary>
    /// Only General mode records progress. The played check runs before the flag is written, so the
    /// replay notice is raised on the first showing only. The popup opens in every mode.
    /// </summary>
    public static void ShowCutScene(EnumClass.EnumCutScene cutScene, Action finishAction)
    {
        if(Singleton<ModeManager>.instance.CurrentMode == ModeManager.PlayMode.General)
        {
            if (!IsCutScenePlayed(cutScene)) Singleton<GameManager>.instance.SetNewReplay();
            SetCutScenePlayed(cutScene);
        }

        Singleton<PopupManager>.instance.OpenCutScene(cutScene, finishAction);
    }

    /// <summary>
    /// Resets existing flags 0–21 to 0 instead of deleting them; IsCutScenePlayed reads 0 as not
    /// played.
    /// </summary>
    public static void InitCutScenePlayed()
    {
        for (int i = 0; i < CUTSCENE_COUNT_MAX; i++)
        {
            if (PlayerPrefs.HasKey(CUTSCENE_PLAYED_KEY + i))
            {
                PlayerPrefs.SetInt(CUTSCENE_PLAYED_KEY + i, 0);
            }
        }
    }

    public static void SetCutScenePlayed(EnumClass.EnumCutScene cutScene)
    {
        PlayerPrefs.SetInt(CUTSCENE_PLAYED_KEY + (int)cutScene, 1);
    }

    /// <summary>
    /// Marks both cut scenes of a stage as played without showing them.
    /// </summary>
    public static void SetCutScenePlayed(int stageNumber)
    {
        if(Singleton<CutSceneManager>.instance.ExistBeginCutScene(stageNumber))
        {
            SetCutScenePlayed(Singleton<CutSceneManager>.instance.GetBeginCutScene(stageNumber));
        }

        if (Singleton<CutSceneManager>.instance.ExistEndCutScene(stageNumber))
        {
            SetCutScenePlayed(Singleton<CutSceneManager>.instance.GetEndCutScene(stageNumber));
        }

        // 100 스테이지 완료 하면 엔딩을 무조건 체크 해주자!
        if(stageNumber == 100)
        {
            SetCutScenePlayed(EnumClass.EnumCutScene.ending);
        }
    }

    /// <summary>
    /// An absent key or a stored 0 gives false.
    /// </summary>
    public static bool IsCutScenePlayed(EnumClass.EnumCutScene cutScene)
    {
        if (!PlayerPrefs.HasKey(CUTSCENE_PLAYED_KEY + (int)cutScene))
        {
            return false;
        }

        return Convert.ToBoolean(PlayerPrefs.GetInt(CUTSCENE_PLAYED_KEY + (int)cutScene));
    }
}
