/*
 * Hero template data: character info plus class type, copied by the constructor.
 */
using System;

[Serializable]
public class HeroInfo : CharacterInfo {
	public Hero.ClassType classType;

	public HeroInfo(HeroInfo origin) : base(origin) {
		classType					= origin.classType;
	}
}
