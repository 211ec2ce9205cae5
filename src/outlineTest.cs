/*
 * Swaps the renderer's shader to an outlined one while hovered, restoring Diffuse on exit.
 */
using UnityEngine;

public class outlineTest : MonoBehaviour
{
	void OnMouseOver()
	{
		GetComponent< Renderer >().material.shader = Shader.Find( "Self-Illumin/Outlined Diffuse" );
	}
	
	void OnMouseExit()
	{
        GetComponent< Renderer >().material.shader = Shader.Find( "Diffuse" ); 
	}
}
