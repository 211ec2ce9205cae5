using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5f;
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	string fpsText = " ";
	
	void Start()
	{
		timeleft = updateInterval;
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Adds this frame's rate, scaled by timeScale. For example, 30 frames each at 60 fps
		// average to 60.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Every updateInterval seconds, the average is shown and the counters reset.
		if( timeleft <= 0.0 )
		{
			float fps = accum/frames;
			fpsText = fps.ToString() + " FPS";
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
	
	void OnGUI()
	{
		GUI.TextField(new Rect(0,Screen.height-20,100,20), fpsText);
	}
}
