using UnityEngine;

// 목록(스크롤 내용)의 높이를 자식 항목들이 모두 들어가는 최소 크기(MinSize)로 맞춘다. 계산 전에는 0.
public class ListSizeCalculator : MonoBehaviour {

	[SerializeField]
	protected float					spacing_;

	public float MinSize { get; private set; }

	void LateUpdate() {
		float size = 0f;
		int count = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			// Every active child must have a RectTransform, or this cast throws.
			size += ((RectTransform)child).sizeDelta.y;
			count++;
		}
		// Three active children 40 high with spacing 5 give 120 + 10 = 130. No active children
		// give 0.
		MinSize = size + spacing_ * Mathf.Max(count - 1, 0);
		var rectTransform = (RectTransform)transform;
		rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, MinSize);
	}

}
