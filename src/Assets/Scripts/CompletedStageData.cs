/*
 * Holds one finished stage's key, number, best score, time and the characters used.
 */
using UnityEngine;
using System.Collections.Generic;
using Server;

public class CompletedStageData {
    public string key = string.Empty;
    public int stageNumber;
    public int bestScore;
    public int time;
    public List<Server.Character> characterList;

    public CompletedStageData(string key_, int stageNumber_, int bestScore_, int time_,
        List<Server.Character> characterList_) {

        key = key_;
        stageNumber = stageNumber_;
        bestScore = bestScore_;
        time = time_;
        // Copies the list so later changes to the caller's list don't reach this record; a null
        // argument throws.
        characterList = new List<Server.Character>(characterList_);
    }
}
