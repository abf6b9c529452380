/// <summary>
/// Battle monster built from a stage's monster info: it copies class and HP gauge count, then
/// builds stats for the stage level.
/// </summary>
public class Monster : Character
{
	public enum ClassType	:int	{ Nomal, Boss }

	public ClassType classType;
	public int gaugeCount;

	public Monster(StageMonsterInfo info) {
		MonsterInfo monsterInfo			= info.cMonsterInfo;
		MakeCharacter(monsterInfo);
		egoType							= EgoType.Monster;
		classType						= monsterInfo.classType;
		gaugeCount						= monsterInfo.gaugeCount;
		MakeStet(info.level, monsterInfo.stetFactor);
	}
}
