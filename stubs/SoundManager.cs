// Stands in for the SoundManager plugin's component: it keeps the master volume the scripts set.
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public float masterVolume = 1f;
}
