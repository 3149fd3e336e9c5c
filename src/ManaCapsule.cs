/*
 * Groups the transform and four sprites of one capsule that ManaBar looks up and drives; it has no
 * logic of its own.
 */
using UnityEngine;

public class ManaCapsule
{
	public Transform 		parent;	
	public UIFilledSprite	fill;
	public UISprite			background;
	public UISprite 		overlay;
	public UISprite 		redOverlay;

	public ManaCapsule(Transform parent, UIFilledSprite fill, UISprite background, UISprite overlay, UISprite redOverlay)
	{
		this.parent 		= parent;
		this.fill 			= fill;
		this.background 	= background;
		this.overlay 		= overlay;
		this.redOverlay 	= redOverlay;
	}
}
