/*
 * Trigger that applies its Posion effects once to each GameCharacter tagged Hero that enters it.
 * onTargetList is never cleared, so leaving and re-entering does not reapply the effects. While no
 * effect list is set, entries are ignored and nobody is recorded.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePosion : MonoBehaviour
{
    private List<PosionEffect>      posionEffectList;
    private List<GameCharacter>     onTargetList;

    public List<PosionEffect> cPosionEffectList
    {
        get { return posionEffectList; }
        set { posionEffectList = value; }
    }

    void Start()
    {
        onTargetList = new List<GameCharacter>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (posionEffectList == null)
            return;

        if (other.gameObject.tag == "Hero")
        {
            GameCharacter character = other.gameObject.GetComponent<GameCharacter>();
            if (character != null && 
                !onTargetList.Contains(character))
            {
                onTargetList.Add(character);
                foreach (PosionEffect effect in posionEffectList)
                {
                    character.cEffector.ActivatePosionEffect(effect);
                }
            }
        }
    }
}
