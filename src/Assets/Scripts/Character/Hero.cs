/// <summary>
/// A battle hero built from a stage's hero info. The constructor sets the class and stat factor,
/// builds stats for the stage level, and takes the starting experience from the saved data of that
/// class (zero without it). Kill and clear experience both go through AddExp, which carries
/// overflow across several level-ups. It writes level and experience back to the in-memory hero
/// data only; stats are rebuilt only when RemakeStet is called. Example: 250 experience at a 100
/// threshold leaves 150 and one level, then the next threshold is checked again.
/// </summary>
public class Hero : Character
{
	public enum ClassType	:int	{ Warrior, Wizard, Druid, Archer, Thief }

	ClassType classType;
	public ClassType cClassType		{ get { return classType; } }

	StetFactor stetFactor;
	double exp;

	// 이번 스테이지에서 얻은 경험치
	double gainExp;
	public double cGainExp			{ get { return gainExp; } }

	public Hero(StageHeroInfo info) {
		HeroInfo heroInfo				= info.cHeroInfo;
		MakeCharacter(heroInfo);
		egoType							= EgoType.Hero;
		classType						= heroInfo.classType;
		stetFactor						= heroInfo.stetFactor;
		MakeStet(info.level, stetFactor);

		HeroData heroData = DataBank.GetHeroData(classType);
		if (heroData != null) {
			exp = heroData.cExpR;
		}
	}

	public void RemakeStet() {
		MakeStet(level, stetFactor);
	}

	public bool AddKillExp(bool isBoss) {
		return AddExp(ExpCalculator.GetKillExp(level, isBoss));
	}

	public bool AddClearExp() {
		return AddExp(ExpCalculator.GetClearExp(level));
	}

	// 경험치를 더하고 레벨업 했으면 true. 영웅 데이터에 기록한다.
	bool AddExp(double value) {
		gainExp += value;
		exp += value;

		bool levelUp = false;
		double maxExp = ExpCalculator.GetMaxExpForNextLevel(level);
		while (maxExp <= exp) {
			exp -= maxExp;
			level++;
			levelUp = true;
			maxExp = ExpCalculator.GetMaxExpForNextLevel(level);
		}

		HeroData heroData = DataBank.GetHeroData(classType);
		if (heroData != null) {
			heroData.cLevelW = level;
			heroData.cExpW = exp;
		}
		return levelUp;
	}

	// 획득한 장비/스킬을 영웅 데이터에 기록한다.
	public void SetItemForHeroData(Item item) {
		HeroData heroData = DataBank.GetHeroData(classType);
		if (heroData == null) {
			return;
		}

		if (item.cItemType == Item.ItemType.Weapon) {
			heroData.cWeapon = item.keyword;
		} else if (item.cItemType == Item.ItemType.Armor) {
			heroData.cArmor = item.keyword;
		} else if (item.cItemType == Item.ItemType.Skill) {
			heroData.cSkill = item.keyword;
		}
	}
}
