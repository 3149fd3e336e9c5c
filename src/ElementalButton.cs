/*
 * Groups one button's parent transform, sprite and image button into a single object for callers.
 */
using UnityEngine;

public class ElementalButton {
	public Transform parent;
	public UISprite image;
	public UIImageButton button;

	public ElementalButton(Transform parent, UISprite image, UIImageButton button)
	{
		this.parent = parent;
		this.image = image;
		this.button = button;
	}
}
