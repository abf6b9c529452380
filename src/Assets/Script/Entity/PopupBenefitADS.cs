using System;
using UnityEngine;

// 무료 동영상 팝업: 시청 버튼을 누르면 AdManager가 광고를 보여주고, 끝까지 보면 ServerManager.PlayAd로 보상을 받는다.
public class PopupBenefitADS : PopupNormal {

	private EnumClass.BenefitAdsType	benefitType_	= EnumClass.BenefitAdsType.None;

	public override bool Init(Metadata metadata) {
		if (!base.Init(metadata))
			return false;

		if (metadata["benefitType"] != null)
			benefitType_ = (EnumClass.BenefitAdsType)Enum.Parse(typeof(EnumClass.BenefitAdsType), metadata["benefitType"].ToString());

		oneButtonAction_ = () => {
			// 광고 부활은 스테이지마다 한 번만 권한다.
			if (benefitType_ == EnumClass.BenefitAdsType.revive)
				Singleton<GameManager>.instance.SetAdsReviveShowed(StageInfoSender.SP.GetStageNumber());
			Singleton<PopupManager>.instance.CloseLastPopup();
			Singleton<AdManager>.instance.ShowAd(benefitType_);
		};

		return true;
	}

}
