// Stand-in for the uTools tween package: uTweener plays over the player loop's unscaled time
// (uTools ignores the time scale, so popups still close while the game is paused) and fires onFinished; uTweenScale tweens localScale.
using UnityEngine;
using UnityEngine.Events;

namespace uTools
{
	public enum PlayDirection { Reverse = -1 }

	public abstract partial class uTweener : MonoBehaviour
	{
		public float delay;
		public float duration = 1f;
		public UnityEvent onFinished = new UnityEvent();
		float factor_, wait_ = -1f;
		int direction_ = 1;

		protected abstract void OnUpdate(float factor);

		protected void Update()
		{
			if (wait_ < 0f) wait_ = delay;
			if (wait_ > 0f) { wait_ -= Time.unscaledDeltaTime; return; }
			factor_ = Mathf.Clamp01(factor_ + direction_ * (duration > 0f ? Time.unscaledDeltaTime / duration : 1f));
			OnUpdate(factor_);
			if (factor_ == (direction_ > 0 ? 1f : 0f))
			{
				enabled = false;
				onFinished.Invoke();
			}
		}

		// Plays on from where the tween stands, back towards `from` (Reverse, the direction the scripts ask for).
		public void Play(PlayDirection dir)
		{
			direction_ = (int)dir;
			wait_ = -1f;
			enabled = true;
		}
	}

	public partial class uTweenScale : uTweener
	{
		public Vector3 from = Vector3.zero, to = Vector3.one;
		protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
	}
}
