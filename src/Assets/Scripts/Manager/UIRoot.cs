/*
 * Holds the UI roots, loading screen pieces, fade image, connecting indicator and UI camera that
 * other code reaches through this component. LoadingProgress reads and writes the loading bar's
 * fill.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// "UIRoot" 태그 오브젝트: UIManager가 쓰는 메뉴/인게임 루트, 로딩 화면, 페이드, 접속 중 표시, UI 카메라.
public class UIRoot : MonoBehaviour {
	[Serializable]
	public class LoadingSet {
		public GameObject loadKo_;
		public GameObject loadEn_;
		public GameObject loadChi_;
		public Image title_;
		public TextMeshProUGUI tip_;
	}

	[Serializable]
	public class ConnectSet {
		public GameObject connect_;

		public void Show() {
			connect_.SetActive(true);
		}

		public void Hide() {
			connect_.SetActive(false);
		}
	}

	public Transform MenuRoot;
	public Transform InGameRoot;
	public Transform loadingRoot;
	public LoadingSet LoadingInfo;
	public Image FadeInOut;
	public ConnectSet ConnectImage;
	public Camera UICamera;
	[SerializeField] Image loadingBar_;

	/// <summary>
	/// The fill runs from 0 to 1, so 0.5 shows half the bar.
	/// </summary>
	public float LoadingProgress {
		get { return loadingBar_.fillAmount; }
		set { loadingBar_.fillAmount = value; }
	}
}
