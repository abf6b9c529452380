/*
 * Monster template: character info plus class, HP gauge count and prefab, all copied by the copy
 * constructor.
 */
using System;

[Serializable]
public class MonsterInfo : CharacterInfo {
	public Monster.ClassType classType;
	public int gaugeCount = 1;					// HP 게이지 줄 수
	public UnityEngine.Object prefab;

	public MonsterInfo(MonsterInfo origin) : base(origin) {
		classType					= origin.classType;
		gaugeCount					= origin.gaugeCount;
		prefab						= origin.prefab;
	}
}
