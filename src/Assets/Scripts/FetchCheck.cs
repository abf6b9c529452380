/*
 * Tracks a two-part fetch: callers fill scores and characters, set CompleteStage and
 * CompleteCharacter as each part arrives, and poll Completed. Canceled is a separate flag for
 * abandoning the wait.
 */
using UnityEngine;
using System.Collections.Generic;
using Server;

public class FetchCheck {
    private bool stageComplete;
    private bool characterComplete;
    private bool canceled;

    public List<Score> scores = new List<Score>();
    public List<Server.Character> characters = new List<Server.Character>();

    public FetchCheck() {
        stageComplete = false;
        characterComplete = false;
        canceled = false;
    }

    public bool CompleteStage {
        set {
            stageComplete = value;
        }
    }

    public bool CompleteCharacter {
        set {
            characterComplete = value;
        }
    }

    public bool Completed {
        get {
            // True only after both setters have been given true; setting either one back to false
            // makes it false again.
            if (stageComplete && characterComplete) {
                return true;
            }
            return false;
        }
    }

    public bool Canceled {
        get {
            return canceled;
        }
        set {
            canceled = value;
        }
    }
}
