/*
 * Collects tiles added through AddTile. StartSpawn places each one on a random line, at a random
 * 20 to 80 percent of the way from the hero start to the monster start.
 */
using UnityEngine;
using System.Collections.Generic;

// 스테이지의 타일을 모아 두었다가, 게임이 시작되면 무작위 라인의 영웅과 몬스터 출발점 사이에 놓는다.
public class TileManager : MonoBehaviour {
	public static TileManager SP = null;

	private List<GameTile> tileList = new List<GameTile>();

	void Awake() {
		SP = this;
	}

	public void AddTile(GameTile tile) {
		tileList.Add(tile);
	}

	public void StartSpawn() {
		foreach (GameTile tile in tileList) {
			// The integer Random.Range excludes its maximum, so the index runs from 0 to Count -
			// 1.
			int lineIndex = Random.Range(0, PlayManager.SP.heroStartPositionList.Count);
			Vector3 heroPos = PlayManager.SP.GetHeroStartPosition(lineIndex);
			Vector3 monsterPos = PlayManager.SP.GetMonsterStartPosition(lineIndex);
			tile.transform.position = Vector3.Lerp(heroPos, monsterPos, Random.Range(0.2f, 0.8f));
		}
	}
}
