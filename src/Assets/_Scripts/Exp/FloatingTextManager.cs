/*
 * Spawns floating texts from a prefab and keeps every live one in a list, so pause and resume
 * reach all of them at once. Each text takes itself out through RemoveMessage.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FloatingTextManager : MonoBehaviour
{
	public Object floatingTextPrefab;

	private List<FloatingText> messageList = new List<FloatingText>();

	public static FloatingTextManager SP = null;
	private void Awake()
	{
		SP = this;
	}

	public void ShowFloatingText(Transform parent, Vector3 offset, string text, Color color)
	{
		GameObject floatingTextObj = (GameObject)Instantiate(floatingTextPrefab);
		floatingTextObj.transform.SetParent(parent);
        floatingTextObj.transform.localScale = Vector3.one;
		// Scale is reset after parenting so the text keeps unit size under any parent, and the
		// offset is local to that parent.
		floatingTextObj.transform.localPosition = offset;

		FloatingText floatingText = floatingTextObj.GetComponent<FloatingText>();
		messageList.Add(floatingText);
		floatingText.SetText(text);
		floatingText.SetColor(color);
	}

	public void ShowFloatingTextToWorld(Vector3 position, string text)
	{
		GameObject floatingTextObj = (GameObject)Instantiate(floatingTextPrefab);
		floatingTextObj.transform.SetParent(transform);
		floatingTextObj.transform.localScale = Vector3.one;
		// Places the text under this manager at the world position converted to canvas space. Its
		// color stays as set in the prefab.
		floatingTextObj.transform.localPosition = GaugeView.SP.WorldToCanvas(position, null, false);

		FloatingText floatingText = floatingTextObj.GetComponent<FloatingText>();
		messageList.Add(floatingText);
		floatingText.SetText(text);
	}

	public void PauseAllMessagesAnimation()
	{
		foreach (FloatingText text in messageList)
		{
			text.PauseAnimation();
		}
	}

	public void ResumeAllMessagesAnimation()
	{
		foreach (FloatingText text in messageList)
		{
			text.ResumeAnimation();
		}
	}


	public void RemoveMessage(FloatingText message)
	{
		if (messageList.Contains(message))
		{
			messageList.Remove(message);
		}
		
		// The object is destroyed even when the message was not in the list.
		Destroy(message.gameObject);
	}
}
