/*
 * Destroys its GameObject half a second after RemoveOverlay is called, letting fades finish first.
 */
using UnityEngine;
using System.Collections;

public class removeOverlay : MonoBehaviour
{
	public void RemoveOverlay()
	{
		StartCoroutine( CoRemove() );
	}
	
	IEnumerator CoRemove()
	{
		yield return new WaitForSeconds( 0.5f );
		Destroy( this.gameObject );
	}
}
