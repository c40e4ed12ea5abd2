/*
 * Holds an inspector choice among seven LWF shader variants; Start does nothing.
 */
using UnityEngine;

public class LWFShader : MonoBehaviour
{
	public LWFShader.Type type;

	void Start ()
	{
	}
	
	public enum Type {
		LWFNormalAdditional,
		LWFNormalAdditive,
		LWFNormalAdditiveAdditional,
		LWFPreMultipliedAlpha,
		LWFPreMultipliedAlphaAdditional,
		LWFPreMultipliedAlphaAdditive,
		LWFPreMultipliedAlphaAdditiveAdditional
	}
}
