/*
 * Component exposing one MonsterInfo field for other code to read from this object.
 */
using UnityEngine;

public class MonsterSkin : MonoBehaviour
{
	public MonsterInfo monsterInfo;
}
