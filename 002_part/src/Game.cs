/*
 * Holds game-wide constants (the frame rate and its per-frame time in seconds, object tags and
 * physics layer numbers) and a helper that ORs layer numbers into a LayerMask.
 */
using UnityEngine;

public static class Game {
	public const int	FPS		= 30;					// ゲーム全体のFPS
	public const float	FPS_F	= (float)Game.FPS;
	public const float	SPF		= 1.0f / Game.FPS_F;	// 1フレーム当たりの時間[s]
	
	public const string	TAG_BUILDING			= "Building";
	public const string	TAG_AIOBJECT			= "AIObject";
	
	public const int	LAYER_BUILDING				= 8;
	public const int	LAYER_AIOBJECT				= 9;
	public const int	LAYER_PUZZLEPIECE			= 10;
	public const int	LAYER_UI					= 11;
	public const int   LAYER_UI_BLOCK_LAYCAST		= 12;
	public const int	LAYER_GROUND				= 13;
	public const int	LAYER_UI_MASK				= 14;
	public const int	LAYER_AREA_PURCHASE_WINDOW	= 15;
	
	public const int	DUMMY			= 1;
	
	public static LayerMask GetLayerMask(params int[] iLayers) {
		LayerMask lMask = (LayerMask)0;
		
		foreach(int lLayer in iLayers){
			// lLayer & 0x1f keeps the shift within 0..31. For example, layers 8 and 11 give 256 |
			// 2048 = 2304.
			lMask |= (LayerMask)(1 << (lLayer & 0x1f));
		}
		
		return lMask;
	}
}
