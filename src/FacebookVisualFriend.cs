/*
 * Holds public references to the sprites, labels, texture and button of one displayed entry, plus
 * an id string; it has no logic of its own.
 */
using UnityEngine;

public class FacebookVisualFriend : MonoBehaviour {
	
	public UISprite m_line;
	public UISprite m_frame;
	
	public UILabel m_name;
	public UITexture m_image;
	public UILabel m_rankGold;
	public UILabel m_rank;
	public UILabel m_score;
	public UIImageButton m_bragButton;
	public UILabel m_bragLabel;
	public UISprite m_trophy;
	public UILabel m_highScoreLabel;
	public UISprite m_highScoreImage;
	public string m_id;	
}
