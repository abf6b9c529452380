/*
 * Server event names grouped by feature. Values starting with "on" mark success or progress, and
 * those starting with "error" mark failure. Most requests have one of each, but some, such as
 * onUserUpdate, onExecuteFunction and onLogoutComplete, have no matching error value.
 */
namespace Server
{
	// 이름이 곧 BroadcastMessage 로 불리는 핸들러 메소드 이름
	public enum Event
	{
		onServerInit,
		onCheckVersion, errorVersionCheck,
		onLoginBegin, onLoginComplete, onLoginFailed, errorLogin, errorLoginRequired, onLogoutComplete,
		onUserConnect, errorUserConnect, onUserUpdate,
		onLinkFacebook, errorLinkFacebook, onUnlinkFacebook, errorUnlinkFacebook,
		/// <summary>
		/// Friend sync reports begin, each next step and completion, with no error value of its
		/// own.
		/// </summary>
		onFriendSyncBegin, onFriendSyncNext, onFriendSyncComplete,
		onScoreSync, onCharacterSync, errorProgressSync,
		onStageInfo, onGameStartApproved, errorGameStart, onStageComplete, errorStageComplete, onStageFail, errorStageFail,
		onDifficultyGet, errorDifficultyGet,
		onMailGet, errorMailGet, onMailClaim, errorMailClaim,
		onRewardGet, errorRewardGet, onRewardClaim, errorRewardClaim,
		onNoticeGet, errorNoticeGet,
		onAchieveGet, errorAchieveGet, onAchieveComplete, errorAchieveComplete, onAchieveClaim, errorAchieveClaim,
		onPurchaseCash, errorPurchaseCash, onPurchase, errorPurchase, onExecuteFunction,
		onItemUse, errorItemUse, onHeartRequest, errorHeartRequest,
		onCheckAd, errorCheckAd, onPlayAd, errorPlayAd,
	}
}
