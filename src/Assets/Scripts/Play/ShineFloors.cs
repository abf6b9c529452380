/*
 * Gathers every Animator under this object into floorList on Awake, reachable through the static
 * SP.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShineFloors : MonoBehaviour {
    public static ShineFloors SP = null;

    public List<Animator> floorList;

    void Awake() {
        SP = this;

        floorList = new List<Animator>(GetComponentsInChildren<Animator>());
    }
}
