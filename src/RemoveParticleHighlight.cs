/*
 * Shows and hides a particle highlight. Awake caches the ParticleSystem, Remove stops it and
 * deactivates the object, and StartParticle reactivates the object and turns emission back on.
 */
using UnityEngine;
using System.Collections;

public class RemoveParticleHighlight : MonoBehaviour {
	
	private ParticleSystem ps;
		
	private void Awake () {
		ps = gameObject.GetComponent<ParticleSystem>();
	}
	
	
	
	public void Remove () {
		ps.Stop();
		gameObject.SetActive(false);
	}
	
	
	private IEnumerator CoRemove () {
		while(ps.IsAlive()){
			yield return null;
		}
	}
	
	
	
	public void StartParticle () {
		gameObject.SetActive(true);
		ps.enableEmission = true;
	}
}
