/*
 * Displays one promotion given through ApplyPromotion, which loads the button text by string ID
 * and puts the promotion's texture on the image's material. Accept runs the promotion's action,
 * while Close or Escape returns to the main menu.
 */
using UnityEngine;

public class ScreenPromotion : MenuScreen
{
	private Promotion m_activePromotion;
	
	private UITexture m_image;
	private UILabel m_buttonLabel;
	
	public override void Awake()
	{
		base.Awake();
		
		m_image = UnityEx.FindChild(transform, "PromotionImage", false).GetComponent<UITexture>();
		m_buttonLabel = UnityEx.FindChild(transform, "PromotionButtonText", false).GetComponent<UILabel>();
	}
	
	public override void Show(string param = null)
	{
		base.Show(param);
	}
	
	public override void Update()
	{
		base.Update();
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			MenuManager.instance.SetScreen("ScreenMainMenu", string.Empty, true);
		}
	}
	
	public override void OnClick(GameObject button)
	{
		base.OnClick(button);
		
		if (button.name == "PromotionButtonAccept")
		{
			m_activePromotion.PerformAction();
		}
		else if (button.name == "PromotionButtonClose")
		{
			MenuManager.instance.SetScreen("ScreenMainMenu", string.Empty, true);
		}
	}
	
	/// <summary>
	/// Must run before Accept is pressed, since OnClick calls m_activePromotion without a null
	/// check.
	/// </summary>
	public void ApplyPromotion(Promotion promotion)
	{
		m_activePromotion = promotion;
		m_buttonLabel.text = StringManager.Instance.GetString(m_activePromotion.buttonTextID);
		m_image.material.mainTexture = m_activePromotion.imageTexture;
	}
}
