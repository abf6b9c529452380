/*
 * Toggles a scroll panel that shows the data manager's key-value history and sizes the content to
 * fit that text. The button itself is active only when the game manager's visibleDummy is set.
 */
using UnityEngine;
using UnityEngine.UI;

//#ADD 2014.08.22 작성 : 키벨류 히스토리를 볼 수 있는 버튼을 UI 버튼으로 만들었다.

public class KVButton : MonoBehaviour
{
	public static KVButton SP = null;
	
	public ScrollRect scrollView;
	public Text contentText;
	
	private static bool shown = false;
	
	private float lineValue = 1.1f;
	
	void Awake()
	{
		KVButton.SP = this;
	}

	void Start()
	{
		gameObject.SetActive( Singleton<GameManager>.instance.visibleDummy );
	}

	public void ChangeTextToKeyword()
	{
		if( !shown ) {
			shown = true;
			this.contentText.text = Singleton<DataManager>.instance.KVHistory;
			// Content height is 1.1 × fontSize × line count, so 20 lines at size 24 gives 528.
			int lines = contentText.text.Split('\n').Length;
			
			( this.scrollView.content.transform as RectTransform ).SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, ( lineValue * this.contentText.fontSize ) * lines );
			
			this.scrollView.gameObject.SetActive(true);
		}
		else {
			shown = false;
			this.scrollView.gameObject.SetActive(false);
		}
	}
}
