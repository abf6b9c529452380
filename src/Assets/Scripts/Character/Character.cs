/*
 * Holds one character's fixed data and its combat stats. MakeCharacter copies the role, attack and
 * movement fields from a CharacterInfo. The stats then come from one of two methods: MakeStet
 * builds them from a StetFactor at a given level, and MakeStetFromOrigin scales another
 * character's stats. Both methods take the scale as a percentage and replace any earlier Stet.
 * Apart from cProjectile, every property is read-only, so outside subclasses these methods are the
 * only way to change the data.
 */
using UnityEngine;

public class Character
{
	public enum EgoType		:int	{ None, Hero, Monster }
	public enum RoleType	:int	{ Tanker, Dealer, Healer }
	public enum AttackType	:int	{ Short, Long }
	public enum DealType	:int	{ Physical, Magical }

	protected string keyword;
	public string cKeyword			{ get { return keyword; } }

	protected Sprite profileSprite;
	public Sprite cProfileSprite	{ get { return profileSprite; } }

	protected int level;
	public int cLevel				{ get { return level; } }

	protected EgoType egoType;
	public EgoType cEgoType			{ get { return egoType; } }

	protected RoleType roleType;
	public RoleType cRoleType		{ get { return roleType; } }

	protected AttackType attackType;
	public AttackType cAttackType	{ get { return attackType; } }

	protected DealType dealType;
	public DealType cDealType		{ get { return dealType; } }

	protected float attackCool;
	public float cAttackCool		{ get { return attackCool; } }

	protected float attackCasting;
	public float cAttackCasting		{ get { return attackCasting; } }

	protected float attackRange;
	public float cAttackRange		{ get { return attackRange; } }

	protected float attackRangeSquare;
	public float cAttackRangeSquare	{ get { return attackRangeSquare; } }

	protected float moveSpeed;
	public float cMoveSpeed			{ get { return moveSpeed; } }

	protected Stet stet;
	public Stet cStet				{ get { return stet; } }

	protected Object projectile;
	/// <summary>
	/// The only property with a setter, so the projectile can be replaced after MakeCharacter.
	/// </summary>
	public Object cProjectile		{
		get { return projectile; }
		set { projectile = value; }
	}

	/// <summary>
	/// Sets neither level nor the stats; those come from MakeStet or MakeStetFromOrigin.
	/// </summary>
	public void MakeCharacter(CharacterInfo info) {
		keyword							= info.keyword;
		profileSprite					= info.profileSprite;
		roleType						= info.roleType;
		attackType						= info.attackType;
		dealType						= info.dealType;
		attackCool						= info.atkCool;
		attackCasting					= info.atkCasting;
		attackRange						= info.atkRange;
		// Squares the range with Mathf.Pow: 3 becomes 9, and 0.5 becomes 0.25.
		attackRangeSquare				= Mathf.Pow(info.atkRange, 2);
		moveSpeed						= info.moveSpeed;
		projectile						= info.projectile;
	}

	/// <summary>
	/// rate is a percentage of the factor's value for the level: 100 keeps it, and 150 turns a
	/// strength of 20 into 30. level is stored first because every getter below is called with it.
	/// </summary>
	public void MakeStet(int levelValue, StetFactor stetFactor, float rate = 100) {
		stet							= new Stet();
		level							= levelValue;

		float realRate = rate * 0.01f;

		stet.SetValue(Stet.StetType.Vit			, stetFactor.getVit(level) * realRate);
		stet.SetValue(Stet.StetType.Str			, stetFactor.getStr(level) * realRate);
		stet.SetValue(Stet.StetType.Dex			, stetFactor.getDex(level) * realRate);
		stet.SetValue(Stet.StetType.Int			, stetFactor.getInt(level) * realRate);
		stet.SetValue(Stet.StetType.MaxHP		, stetFactor.getMaxHP(level) * realRate);
		stet.SetValue(Stet.StetType.HPRegen		, stetFactor.getHPRegen(level) * realRate);
		stet.SetValue(Stet.StetType.PhysAtk		, stetFactor.getPhysAtk(level) * realRate);
		stet.SetValue(Stet.StetType.PhysDef		, stetFactor.getPhysDef(level) * realRate);
		stet.SetValue(Stet.StetType.MagAtk		, stetFactor.getMagAtk(level) * realRate);
		stet.SetValue(Stet.StetType.MagDef		, stetFactor.getMagDef(level) * realRate);
		stet.SetValue(Stet.StetType.PhysMiss	, stetFactor.getPhysMiss(level) * realRate);
		stet.SetValue(Stet.StetType.PhysCrt		, stetFactor.getPhysCrt(level) * realRate);
		stet.SetValue(Stet.StetType.PhysHitRate	, stetFactor.getPhysHitRate(level) * realRate);
		stet.SetValue(Stet.StetType.MagMiss		, stetFactor.getMagMiss(level) * realRate);
		stet.SetValue(Stet.StetType.MagCrt		, stetFactor.getMagCrt(level) * realRate);
		stet.SetValue(Stet.StetType.MagHitRate	, stetFactor.getMagHitRate(level) * realRate);

		// Endure, Block and the two penetration stats start at zero regardless of level or rate.
		stet.SetValue(Stet.StetType.Endure		, 0.0f);
		stet.SetValue(Stet.StetType.Block		, 0.0f);
		stet.SetValue(Stet.StetType.PhysPen		, 0.0f);
		stet.SetValue(Stet.StetType.MagPen		, 0.0f);
	}

	/// <summary>
	/// origin must already have a Stet from MakeStet or from this method, since its values are read
	/// through cStet. Only level and stats are taken from it, not the other character fields.
	/// </summary>
	public void MakeStetFromOrigin(Character origin, float rate) {
		stet							= new Stet();
		level							= origin.level;

		Stet originStet = origin.cStet;
		float realRate = rate * 0.01f;
		// Every scaled value except Endure is cast to int, which truncates toward zero: 57 at rate
		// 50 gives 28.5, stored as 28.
		stet.SetValue(Stet.StetType.Vit			, (int)(originStet.GetValue(Stet.StetType.Vit) * realRate));
		stet.SetValue(Stet.StetType.Str			, (int)(originStet.GetValue(Stet.StetType.Str) * realRate));
		stet.SetValue(Stet.StetType.Dex			, (int)(originStet.GetValue(Stet.StetType.Dex) * realRate));
		stet.SetValue(Stet.StetType.Int			, (int)(originStet.GetValue(Stet.StetType.Int) * realRate));
		stet.SetValue(Stet.StetType.MaxHP		, (int)(originStet.GetValue(Stet.StetType.MaxHP) * realRate));
		stet.SetValue(Stet.StetType.HPRegen		, (int)(originStet.GetValue(Stet.StetType.HPRegen) * realRate));
		stet.SetValue(Stet.StetType.PhysAtk		, (int)(originStet.GetValue(Stet.StetType.PhysAtk) * realRate));
		stet.SetValue(Stet.StetType.PhysDef		, (int)(originStet.GetValue(Stet.StetType.PhysDef) * realRate));
		stet.SetValue(Stet.StetType.MagAtk		, (int)(originStet.GetValue(Stet.StetType.MagAtk) * realRate));
		stet.SetValue(Stet.StetType.MagDef		, (int)(originStet.GetValue(Stet.StetType.MagDef) * realRate));
		stet.SetValue(Stet.StetType.PhysMiss	, (int)(originStet.GetValue(Stet.StetType.PhysMiss) * realRate));
		stet.SetValue(Stet.StetType.PhysCrt		, (int)(originStet.GetValue(Stet.StetType.PhysCrt) * realRate));
		stet.SetValue(Stet.StetType.PhysHitRate	, (int)(originStet.GetValue(Stet.StetType.PhysHitRate) * realRate));
		stet.SetValue(Stet.StetType.MagMiss		, (int)(originStet.GetValue(Stet.StetType.MagMiss) * realRate));
		stet.SetValue(Stet.StetType.MagCrt		, (int)(originStet.GetValue(Stet.StetType.MagCrt) * realRate));
		stet.SetValue(Stet.StetType.MagHitRate	, (int)(originStet.GetValue(Stet.StetType.MagHitRate) * realRate));

		// Endure alone keeps its fraction: 0.5 at rate 50 stays 0.25.
		stet.SetValue(Stet.StetType.Endure		, originStet.GetValue(Stet.StetType.Endure) * realRate);
		stet.SetValue(Stet.StetType.Block		, (int)(originStet.GetValue(Stet.StetType.Block) * realRate));
		stet.SetValue(Stet.StetType.PhysPen		, (int)(originStet.GetValue(Stet.StetType.PhysPen) * realRate));
		stet.SetValue(Stet.StetType.MagPen		, (int)(originStet.GetValue(Stet.StetType.MagPen) * realRate));
	}

}
