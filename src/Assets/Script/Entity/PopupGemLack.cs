using UnityEngine;
using TMPro;

// 보석 부족 팝업: 모자란 보석 수를 보여주고, 버튼을 누르면 상점 보석 탭을 연다.
public class PopupGemLack : PopupNormal {

	[SerializeField]
	protected TextMeshProUGUI		lackCount_;

	public override bool Init(Metadata metadata) {
		if (!base.Init(metadata))
			return false;

		if (metadata["lackCount"] != null && lackCount_ != null)
			lackCount_.text = metadata["lackCount"].ToString();

		oneButtonAction_ = () => {
			Singleton<PopupManager>.instance.CloseLastPopup();
			Singleton<PopupManager>.instance.OpenStore(PopupStore.EnumInitTabButton.gem, null, true);
		};

		return true;
	}

}
