/*
 * Tracks which steps of each tutorial the player has seen, in memory as one int array per
 * TutorialKind and on disk as one PlayerPrefs flag per kind. ShowTutorial asks GameTutorial to
 * display a step and remembers it. SetCurrentTutorialDone marks that step and, on a kind's last
 * step, saves the kind as played and may count an achievement. SettingTutorialOnOff rebuilds the
 * arrays from the saved flags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialManager : Singleton<TutorialManager> {
    public enum TutorialKind {
        Summon = 0,
        TimeOut,
        Posion,
        Equip,
        Skill,
        MissItem,
        Boss,
        StageFail,
        RecoverHP,
        TrialHeart,
        TrialRevive,
        TrialTime,
    };


    private static readonly string TUTORIAL_PLAYED_KEY = "tutorialPlayed";
    public static readonly int TUTORIAL_COUNT_MAX = 12;

    /// <summary>
    /// The list index is the TutorialKind value and each array's length is its step count; 1 marks
    /// a step done.
    /// </summary>
    private static List<int[]> tutorialOnOff;
    private static bool openingCutSceneReserved = false;
    private static int currentBundle = -1;
    private static int currentOrder  = -1;

    public static bool cOpeningCutSceneReserved {
        get {
            return openingCutSceneReserved;
        }

        set {
            openingCutSceneReserved = value;
        }
    }

    private void Awake ()
    {
        SettingTutorialOnOff();
    }

    public static bool ShowTutorial(TutorialKind bundle, int orderIndex = 0, Vector3 position = default(Vector3), Transform highlightUi = null) {
        if (GameTutorial.SP == null) {
            return false;
        }

        // Step names are one-based: Posion with orderIndex 0 asks for "Posion_1".
        bool ShowResult = GameTutorial.SP.ShowTutorial(string.Format("{0}_{1}", bundle.ToString(), orderIndex+1), position, highlightUi);
        if (ShowResult == false) {
            return ShowResult;
        }

        // Remembered only after a successful show, so SetCurrentTutorialDone marks the step that
        // was actually displayed.
        currentBundle = (int)bundle;
        currentOrder = orderIndex;
        Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_alert, 1.0f, EnumClass.SoundChannel.System);

        return ShowResult;

    }

    public static void SetCurrentTutorialDone() {
        // -1 means nothing is pending, as after a reset or a previous call.
        if (currentBundle == -1
                || currentOrder == -1) {
            return;
        }
            
        tutorialOnOff[currentBundle][currentOrder] = 1;

        // Only reaching the last step saves the kind: Equip has 3 steps, so orderIndex 2 completes
        // it.
        if (currentOrder == (tutorialOnOff[currentBundle].Length -1)) {
            SetTutorialPlayed(currentBundle);
        }

        currentBundle = -1;
        currentOrder = -1;
    }

    public static void InitTutorialPlayed() {
        for (int i = 0; i < TUTORIAL_COUNT_MAX; i++) {
            PlayerPrefs.SetInt(TUTORIAL_PLAYED_KEY + i.ToString(), 0);
        }
        SettingTutorialOnOff();
    }

    public static void SettingTutorialOnOff() {
        // Lengths are step counts in TutorialKind order; the list needs TUTORIAL_COUNT_MAX entries
        // for the loop below.
        tutorialOnOff = new List<int[]> {
            new int[6],
            new int[1],
            new int[4],
            new int[3],
            new int[4],
            new int[1],
            new int[2],
            new int[1],
            new int[1],
            new int[3],
            new int[1],
            new int[1],
        };
        for(int i = 0; i < TUTORIAL_COUNT_MAX; i++) {
            if (IsTutorialPlayed(i) == true) {
                for (int j = 0; j < tutorialOnOff[i].Length; j++) {
                    tutorialOnOff[i][j] = 1;
                }
            }
        }
        currentBundle = -1;
        currentOrder = -1;
    }

    public static void SetTutorialPlayed(TutorialKind kind) {
        // This overload saves the flag without the achievement check that the int overload runs.
        PlayerPrefs.SetInt(TUTORIAL_PLAYED_KEY + ((int)kind).ToString(), 1);
    }
    public static void SetTutorialPlayed(int index) {
        PlayerPrefs.SetInt(TUTORIAL_PLAYED_KEY + (index).ToString(), 1);
        CheckAchievmentForTutorial(index);
    }

    public static void CheckAchievmentForTutorial(int index)
    {
        if ((int)TutorialKind.TrialHeart <= index) {
            return;
        }

        // Relies on the achievement enum listing tutorial types in TutorialKind order: index 3
        // (Equip) maps to tutorialSummon plus 3. Kinds from TrialHeart on return early above.
        EnumClass.AchievementType type = (EnumClass.AchievementType)((int)EnumClass.AchievementType.tutorialSummon + index);
        Singleton<AchievementManger>.instance.AddCountAndSaveData(type, 1);
    }

    private static bool IsTutorialPlayed(int index) {
        // Missing keys are saved as 0, for example "tutorialPlayed3" for Equip.
        if (!PlayerPrefs.HasKey(TUTORIAL_PLAYED_KEY + index.ToString())) {
            PlayerPrefs.SetInt(TUTORIAL_PLAYED_KEY + index.ToString(), 0);
            return false;
        }
        return Convert.ToBoolean(PlayerPrefs.GetInt(TUTORIAL_PLAYED_KEY + index.ToString()));
    }

    public static bool IsTutorialPlayed(TutorialKind kind) {
        return IsTutorialPlayed((int)kind);
    }
}
