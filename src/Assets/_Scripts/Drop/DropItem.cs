/*
 * Drives one dropped item from landing to pickup or removal. StopCollision, started through
 * ReserveStopCollision, waits for the fall to settle, rights the item, then freezes it and makes
 * its collider a trigger. OnTriggerEnter then gives the item to a hero: potions apply every
 * effect, items for the hero's class are acquired, and others are flung away by ThrowAwayItem.
 * Each of these paths ends in the private Destroy, which lowers DropItemSpawner's count for the
 * line before destroying the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// DropItemSpawner에 의해 배치된다. 아이템의 이미지, 아이템 종류를 설정하고 아이템의 동작을 제어한다.
public class DropItem : MonoBehaviour
{
	public Item item { get; set; }

	public int lineIndex = 0;

	/// <summary>
	/// Set on the first Hero contact, so an item is handled only once, even when the collider has
	/// no GameHero component.
	/// </summary>
	private bool touched = false;

	[SerializeField]
	private SpriteRenderer spriteRenderer;
	
	/// <summary>
	/// Assigned only in StopCollision, and ThrowAwayItem skips the fling while it is still null.
	/// </summary>
	private Rigidbody body;

	void Update()
	{
		// An item more than 7 units left of its line's hero start position is removed.
		if (transform.position.x < PlayManager.SP.GetHeroStartPosition(lineIndex).x - 7.0f)
		{
			Destroy();
		}
	}

	public void SetVelocity(Vector3 velocity, bool rotate)
	{
		Rigidbody rigidbody = GetComponent<Rigidbody>();

		rigidbody.velocity = velocity;
        if (rotate) {
            rigidbody.angularVelocity = new Vector3(0, 0, Random.Range(10, 20));
        }
	}

	void OnTriggerEnter(Collider col)
	{
		if (touched)
		{
			return;
		}

		if (col.tag == "Hero")
		{
			touched = true;

			GameHero hero = col.GetComponent<GameHero>();

			if (hero == null)
			{
				return;
			}
			
			Hero clsHero = (Hero)hero.cModel;

			// 포션이면 포션처리
			if (item.cItemType == Item.ItemType.Posion)
			{
				Posion posion = item as Posion;
				List<PosionEffect> posionEffectList = posion.cPosionEffectList;
				
				for (int i=0; i<posionEffectList.Count; i++) {
					hero.cEffector.ActivatePosionEffect(posionEffectList[i]);
				}

				Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.stage_gotPotion, 1f, EnumClass.SoundChannel.System);

				Invoke("Destroy", 0.1f);
			}// 호환되는 직업이 맞는지 확인 후 획득
			else if (clsHero.cClassType.ToString() == item.cUsableClass.ToString())
			{
				hero.AcquireItem(item);
				Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.stage_gotItem, 1f, EnumClass.SoundChannel.System);
				Invoke ("Destroy", 0.1f);
				GameSceneUI.SP.OpenItemAcquirePopup(item);
			}
			else
			{
				// 못먹은 템 튜토리얼
				if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.MissItem) &&
						clsHero.cClassType.ToString() != item.cUsableClass.ToString()) {
					Vector3 tutorialPos = GaugeView.SP.WorldToCanvas(transform.position + new Vector3(0, 0.5f, 0), Camera.main, true);
					TutorialManager.ShowTutorial(TutorialManager.TutorialKind.MissItem, 0, tutorialPos, null);
				}

				StartCoroutine(ThrowAwayItem());
			}
		}
	}

	private IEnumerator ThrowAwayItem() {
		// 튜토리얼이 완료되기까지 기다린다.
		while (GameTutorial.SP.IsTutorialShown()) {
			yield return null;
		}

		// 아이템을 날려 보낸다.
		if (body != null) {
			body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | 
												RigidbodyConstraints.FreezeRotationY;
			SetVelocity(new Vector3(150, 140, 0), true);
		}

	    Invoke("Destroy", 1.0f);
	}

	private BoxCollider coll;
	public void ReserveStopCollision()
	{
		StartCoroutine(StopCollision());
	}

	private IEnumerator StopCollision()
	{
		yield return null;

		body = GetComponent<Rigidbody>();
		coll = GetComponent<BoxCollider>();

		// 떨어지는 속도가 줄어들 때까지 기다린다.
		while (0.5f < body.velocity.magnitude)
		{
			yield return null;
		}

		// rotation.z is a quaternion component, not an angle. Each frame the item is lifted and
		// spun until that component falls under 0.1, and then it is snapped upright with a slight
		// downward velocity.
		while (transform.rotation.z != 0)
		{
			body.velocity = new Vector3(0, 5, 0);
			body.angularVelocity = new Vector3(0, 0, 20);

			if (Mathf.Abs(transform.rotation.z) < 0.1f)
			{
				transform.rotation = Quaternion.Euler(Vector3.zero);
				body.velocity = new Vector3(0, -0.1f, 0);
				body.angularVelocity = Vector3.zero;
			}
			yield return null;
		}

		// Waits until the body has fully stopped before freezing every axis. The collider then
		// becomes a trigger, so a hero passing over it fires OnTriggerEnter.
		while(0 < body.velocity.magnitude)
		{
			yield return null;
		}

		Singleton<ParticleManager>.instance.ShowParticle(transform, Particle.ParticleType.ef_item_drop, 0f, 0f);
		body.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
		coll.isTrigger = true;

		// 포션 튜토리얼
		if (item.cItemType == Item.ItemType.Posion && 
				!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Posion)) {
			Vector3 tutorialPos = GaugeView.SP.WorldToCanvas(transform.position + new Vector3(0, 0.5f, 0), Camera.main, true);
			TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Posion, 3, tutorialPos, null);
		}
	}
	
	public void SetTexture(Sprite sprite)
	{
		if (sprite == null)
		{
			return;
		}

		spriteRenderer.sprite = sprite;
	}
	
	private void Destroy()
	{
		DropItemSpawner.ReduceDropItemCount(lineIndex);
		Destroy(gameObject);
	}
}
