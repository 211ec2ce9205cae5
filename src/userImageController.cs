/*
 * Builds a sliced sprite from the player's small photo and adds it as a 150 by 150 child anchored
 * top-left at this object's origin.
 */
using UnityEngine;

public class userImageController : MonoBehaviour
{
	Texture2D image;
	
	
	public void ShowImage(GK_Player player)
	{
		image = player.SmallPhoto;
		// The photo must be loaded before this call, since its width and height size the source
		// rectangle covering the whole texture.
		GameObject photoPic = tk2dSprite.CreateFromTexture<tk2dSlicedSprite>(image, tk2dSpriteCollectionSize.ForTk2dCamera(), new Rect(0, 0, image.width, image.height), new Vector2(0, 0));
		photoPic.transform.parent = gameObject.transform;
		photoPic.transform.localScale = new Vector3(1, 1, 1);
		photoPic.transform.localPosition = new Vector3(0, 0, 0);
		photoPic.GetComponent<tk2dSlicedSprite>().anchor = tk2dBaseSprite.Anchor.UpperLeft;
		photoPic.GetComponent<tk2dSlicedSprite>().SortingOrder = 4;
		photoPic.GetComponent<tk2dSlicedSprite>().SetBorder(0,0,0,0);
		// With zero borders the whole image stretches to this fixed size whatever its pixel
		// dimensions.
		photoPic.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(150,150);
	}
}
