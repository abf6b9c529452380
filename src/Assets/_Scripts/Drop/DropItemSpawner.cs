/*
 * Creates drop items and keeps a static count of live items for each of five lines. MakeDropItem
 * hands back the item inactive, so the caller activates it. When a DropItem is destroyed, it calls
 * ReduceDropItemCount, which never lets a count go below zero.
 */
using UnityEngine;

public class DropItemSpawner : MonoBehaviour
{
	// reference
	public Object dropItemPrefab;

	private static int[] dropItemCount;

	private static DropItemSpawner SP = null;
	
	private void Awake()
	{
		SP = this;
		dropItemCount = new int[5];
	}

	public static DropItem MakeDropItem(Item item, int lineIndex)
	{
		if (SP == null)
		{
			return null;
		}

		DropItem newItem = SP.MakeDropItem();
		
		newItem.item = item;
		newItem.SetTexture(item.cProfileSprite);
		newItem.lineIndex = lineIndex;
		dropItemCount[lineIndex]++;
		
		return newItem;
	}

	// 비활성화된 DropItem 하나 리턴
	private DropItem MakeDropItem()
	{
		GameObject newItemObject = Instantiate(dropItemPrefab) as GameObject;
		DropItem newItem = newItemObject.GetComponent<DropItem>();
		newItemObject.SetActive(false);
		return newItem;
	}

	public static int GetDropItemCount(int lineIndex)
	{
		return dropItemCount[lineIndex];
	}

	public static int GetDropItemTotalCount()
	{
		return dropItemCount[0] + dropItemCount[1] + dropItemCount[2] + dropItemCount[3] + dropItemCount[4];
	}

	// 아이템 감소
	public static void ReduceDropItemCount(int lineIndex)
	{
		dropItemCount[lineIndex]--;
		
		if (dropItemCount[lineIndex] < 0)
		{
			dropItemCount[lineIndex] = 0;
		}
	}
	
	public static void SetZeroDropItemCount(int lineIndex)
	{
		dropItemCount[lineIndex] = 0;
	}
}
