using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using Holoville.HOTween;

/// <summary>
/// One card of the shop's collection list (prefab "collectionItem", with a BoxCollider for the key
/// drop). It shows the ability card cardType, locked behind its "lock" child until entry cardId of
/// "specialCardUnlocked" is set.
/// </summary>
public class collectionItemController : MonoBehaviour
{
	public string cardType;
	public int cardId;
	
	/// <summary>
	/// Shows the card and whether it is unlocked; shopController calls it again after outside
	/// changes (UpdateAllItems).
	/// </summary>
	public void Setup()
	{
		string[] cardsUnlocked = ObscuredPrefs.GetString("specialCardUnlocked").Split(","[0]);
		// Anything but "0" counts as unlocked, as in shopController.
		bool isUnlocked = cardsUnlocked[cardId] != "0";
		
		tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
		sprite.SetSprite(cardType);
		
		// A locked card is greyed out under its lock.
		if (isUnlocked)
		{
			sprite.color = new Color(1, 1, 1, 1);
		}
		else
		{
			sprite.color = new Color(0.5f, 0.5f, 0.5f, 1);
		}
		
		gameObject.transform.FindChild("lock").gameObject.SetActive(!isUnlocked);
	}
	
	/// <summary>
	/// The key was used on this card: key particles burst where it was dropped, the lock fades away
	/// and the card lights up. shopController writes the unlock to the prefs itself.
	/// </summary>
	public void Unlock(Transform key)
	{
		StartCoroutine(CoUnlock(key.position));
	}
	
	IEnumerator CoUnlock(Vector3 keyPosition)
	{
		GameObject keyParticle = Instantiate(Resources.Load("keyParticleRetina")) as GameObject;
		keyParticle.transform.parent = GameObject.Find("Scaler").transform;
		keyParticle.transform.localScale = new Vector3(1,1,1);
		keyParticle.transform.position = keyPosition;
		
		GameObject.Find("Sound").GetComponent<audioController>().PlaySound("magic");
		
		GameObject lockObj = gameObject.transform.FindChild("lock").gameObject;
		tk2dSprite lockSprite = lockObj.GetComponent<tk2dSprite>();
		tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
		
		HOTween.To(lockSprite, 0.5f, new TweenParms().Prop("color", new Color(lockSprite.color.r, lockSprite.color.g, lockSprite.color.b, 0)));
		HOTween.To(sprite, 0.5f, new TweenParms().Prop("color", new Color(1, 1, 1, 1)));
		iTween.PunchScale(gameObject, iTween.Hash("x", 0.2f, "y", 0.2f, "time", 1f));
		
		// The lock is hidden once faded, and gets its alpha back for a later Setup.
		yield return new WaitForSeconds(0.5f);
		
		lockObj.SetActive(false);
		lockSprite.color = new Color(lockSprite.color.r, lockSprite.color.g, lockSprite.color.b, 1);
		
		yield return new WaitForSeconds(1.5f);
		
		Destroy(keyParticle);
	}
}
