/*
 * A single floating message tracked by FloatingTextManager. Destroy removes it from the manager's
 * list and destroys its object, and PauseAnimation slows its Animator almost to a stop.
 */
using TMPro;
using UnityEngine;

public class FloatingText : MonoBehaviour
{
	public TextMeshProUGUI text;
	public Animator animator;

	public void SetText(string message)
	{
		text.text = message;
	}
	
	public void SetColor(Color color)
	{
		text.color = color;
	}

	public void Destroy()
	{
		FloatingTextManager.SP.RemoveMessage(this);
	}

	public void PauseAnimation()
	{
		animator.speed = 0.001f;
	}

	public void ResumeAnimation()
	{
		animator.speed = 1;
	}

	private void Update()
	{
		Color originalColor = text.color;
		float myAlpha = originalColor.a;

		// Fades alpha toward 0 while the game timer is stopped and back toward 1 otherwise, at 5
		// per second, so a full fade takes 0.2 seconds.
		if (GameTimer.SP.cStopped) 
		{
			if (0 < myAlpha) 
			{
				myAlpha -= Time.deltaTime * 5.0f;
				if (myAlpha < 0)
				{
					myAlpha = 0;
				}
				text.color = new Color (originalColor.r, originalColor.g, originalColor.b, myAlpha);
			}
		}
		else 
		{
			if (myAlpha < 1) 
			{
				myAlpha += Time.deltaTime * 5.0f;
				if (1 < myAlpha) 
				{
					myAlpha = 1;
				}
				text.color = new Color (originalColor.r, originalColor.g, originalColor.b, myAlpha);
			}
		}
	}
}
