/*
 * Sends play calls, the State integer parameter and speed to every Animator in the list, so
 * several animated parts stay in step. A null list makes each call do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponAnimator : MonoBehaviour
{
    public List<Animator> animatorList;

    public void Play(string stateName)
    {
        if (animatorList == null)
            return;

        for (int i = 0; i < animatorList.Count; i++)
            animatorList[i].Play(stateName);
    }

    public void SetStateInteger (int value)
    {
        if (animatorList == null)
            return;

        for (int i = 0; i < animatorList.Count; i++)
            animatorList[i].SetInteger("State", value);
    }

    public void SetSpeed (float speed)
    {
        if (animatorList == null)
            return;

        for (int i = 0; i < animatorList.Count; i++)
            animatorList[i].speed = speed;
    }
}
