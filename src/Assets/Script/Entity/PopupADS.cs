using UnityEngine;
using TMPro;

// 광고 팝업: 광고를 보고 받는 보석 수를 보여준다.
public class PopupADS : PopupNormal {

	[SerializeField]
	protected TextMeshProUGUI		gemCount_;

	public override bool Init(Metadata metadata) {
		if (!base.Init(metadata))
			return false;

		if (metadata["gemCount"] != null && gemCount_ != null)
			gemCount_.text = metadata["gemCount"].ToString();

		return true;
	}

}
