/*
 * Downloads the player's avatar from its URL in a coroutine and, on success, adds it as a 150 by
 * 150 child sprite anchored top-left at this object's origin.
 */
using System;
using UnityEngine;
using System.Collections;

public class userImageControllerAmazon : MonoBehaviour
{
	
	public void ShowImage(AGSPlayer player)
	{
		StartCoroutine(CoRequestUserImg(player));
	}

	private IEnumerator CoRequestUserImg(AGSPlayer player)
	{
		string url = player.avatarUrl;
		WWW www = new WWW(url);
		yield return www;
		// A null or empty error means the download succeeded; on failure no sprite is created and
		// nothing is reported.
		if (String.IsNullOrEmpty(www.error)) 
		{
			GameObject pictureSprite = tk2dSprite.CreateFromTexture<tk2dSlicedSprite>(www.texture, tk2dSpriteCollectionSize.ForTk2dCamera(), new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
			pictureSprite.transform.parent = gameObject.transform;
			pictureSprite.transform.localScale = new Vector3(1, 1, 1);
			pictureSprite.transform.localPosition = new Vector3(0, 0, 0);
			pictureSprite.GetComponent<tk2dSlicedSprite>().anchor = tk2dBaseSprite.Anchor.UpperLeft;
			pictureSprite.GetComponent<tk2dSlicedSprite>().SortingOrder = 4;
			pictureSprite.GetComponent<tk2dSlicedSprite>().SetBorder(0,0,0,0);
			pictureSprite.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(150,150);
		}
		// Disposal runs on both paths, after any sprite has already been built from the texture.
		www.Dispose();
		
	}
}
