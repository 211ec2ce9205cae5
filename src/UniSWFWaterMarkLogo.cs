using UnityEngine;

/// <summary>
/// This utility class simply draw a splash screen logo.
/// Useful when handling swf content
/// </summary>
public class UniSWFWaterMarkLogo : MonoBehaviour
{

	#region Inspector Follder
	
	/// <summary>
	/// The m_ splash logo.
	/// </summary>
	public Texture m_SplashLogo;

	#endregion
	
	
	#region Controling
	
	protected float m_LastLogoClick = 0;

	/// <summary>
	/// The padding.
	/// </summary>
	public float padding = 10f;
	
	
	#endregion
	
	#region Default Unity Workflow


	void OnGUI()
	{
		// Places the logo in the bottom-right corner, inset by padding. For example, 1024x768 with
		// a 100x50 logo and padding 10 gives x 914, y 708.
		Rect logoRect = new Rect(Screen.width - m_SplashLogo.width - padding, Screen.height - m_SplashLogo.height - padding, m_SplashLogo.width, m_SplashLogo.height);
		// Draws only on Repaint, tinted to a quarter alpha so it appears faint. m_SplashLogo must
		// be assigned.
		if (Event.current.type.Equals(EventType.Repaint))
		Graphics.DrawTexture(logoRect, m_SplashLogo, new Rect(0.0F, 0.0F, 1.0F, 1.0F), 0, 0, 0, 0, new Color(0.5f, 0.5f, 0.5f, 0.25f));
	}

	#endregion

}
