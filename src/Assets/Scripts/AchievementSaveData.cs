/*
 * Holds one achievement's saved progress: its type, its group, a running count and one claimed
 * flag per reward tier. Step and IsTakeAllReward both read only the flags, and ToString lists
 * every field for logs.
 */
using System.Text;
using System;
using UnityEngine;



[Serializable]
public class AchievementSaveData
{
	/// <summary>
	/// Gives the first unclaimed tier, or the last index when all tiers are claimed, or -1 for a
	/// null or empty array. For example, {true,false,false} gives 1 and {true,true} also gives 1.
	/// </summary>
	public int Step{
		get{
			if( rewarded_ == null ) return -1;
			int retVal = -1;
			for( int i = 0; i < rewarded_.Length; ++i ) {
				if( !rewarded_[i] ) {
					retVal = i;
					break;
				} else {
					retVal = rewarded_.Length-1;
				}
			}
			return retVal;
		}
	}
	/// <summary>
	/// A null array gives false, but an empty array gives true because the loop never runs.
	/// </summary>
	public bool IsTakeAllReward{
		get{
			if( rewarded_ == null ) return false;
			bool result = true;
			for( int i = 0; i < rewarded_.Length; ++i ) {
				if( !rewarded_[i] ) {
					result = false;
					break;
				}
			}
			return result;
		}
	}
	// for debug
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append( "AchievementType : " + achievementType_.ToString() + System.Environment.NewLine );
		sb.Append( "AchievementGroup : " + achievementGroup_.ToString() + System.Environment.NewLine );
		sb.Append( "Total Count : " + totalCount_ + System.Environment.NewLine );
		for( int i = 0; rewarded_ != null && i < rewarded_.Length; ++ i ) {
			sb.Append( "rewarded_[" + i + "] : " +rewarded_[i].ToString() + System.Environment.NewLine );
		}
		return sb.ToString();
	}
	public EnumClass.AchievementType achievementType_; // 업적 타입
	public EnumClass.AchievementGroup achievementGroup_; // 업적 최상위 그룹
	public int totalCount_; // 업적 카운트
	public bool[] rewarded_; // n번째 보상을 받았나?
}
