/*
 * Drives the pre-battle popup, which shows one of three panels under the same parent: a presale
 * panel for the battle, a trophy-won panel, or a trophy-lost panel naming the friend who took the
 * trophy. Each Show method activates the root and records the battle number. It enables its own
 * panel and disables the other two, refreshes the Facebook connect and invite buttons, and has
 * FacebookFriendsView rebuild the friends leaderboard for that battle. UI clicks arrive through
 * OnClick, which handles the invite and trophy-share buttons and passes every other name on to the
 * friends view. The share message reads the battle and trophy numbers stored by the most recent
 * trophy Show call.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleStartView
{
    /// <summary>
    /// Localisation key for the word placed before the battle number in the battle labels.
    /// </summary>
    private const string BATTLE_LABEL_ID = "MAP_BATTLE";

    /// <summary>
    /// The invite button stays visible while fewer friends than this have a score for the battle.
    /// </summary>
    private const int MAX_FRIENDS_INVITE = 3;

    private Transform m_parent;

    private Transform m_presaleParent;
    private UILabel m_upgradeMessageLabel;
    private UILabel m_battleNumberLabel;

    private UISprite m_presaleCastleImage;
    private UISprite m_presaleElementalImage;
    private UISprite m_presalePickupImage;

    private UIImageButton m_facebookConnectButton;
    private UILabel m_facebookLoadingLabel;
    private UILabel m_facebookConnectLabel;

    private UIImageButton m_inviteButton;

    private BattlePreSaleManager m_battlePreSaleManager;
    private FacebookFriendsView m_facebookFriendsView;

    // TROPHY WON
    private Transform m_trophyWonParent;
    private UILabel m_trophyWonBattleNumberLabel;
    private UILabel m_trophyWonTitleLabel;
    private UILabel m_trophyWonDescriptionLabel;

    private UISprite m_trophyWonIcon;

    // TROPHY LOST
    private Transform m_trophyLostParent;
    private UILabel m_trophyLostBattleNumberLabel;
    private UILabel m_trophyLostFriendLabel;

    private UISprite m_trophyLostIcon;
    private UITexture m_trophyLostFriendTexture;

    /// <summary>
    /// Sprite names for the large trophy icons, keyed 1 to 3. Any other trophyIndex passed to
    /// ShowTrophyWon or ShowTrophyLost makes the dictionary lookup throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<int, string> TROPHIES = new Dictionary<int, string>() 
    {
        { 1, "1_trophy" },
        { 2, "2_trophy" },
        { 3, "3_trophy" }
    };

    #region Private variables
    /// <summary>
    /// Battle and trophy from the most recent Show call, which OnClick reads when building the
    /// share message. ShowPresale updates only the battle number and leaves the trophy index as it
    /// was.
    /// </summary>
    private int m_battleNumber;
    private int m_trophyIndex;
    #endregion

    //############# CONSTRUCTOR
    public BattleStartView(Transform parent, GameObject facebookFriendPrefab)
    {
        // Each widget is looked up once by its object name, under parent or under its own trophy
        // panel, so the scene hierarchy must keep these names. The friends view is built on the
        // same parent and finds its grid there.
        m_parent = parent;
        m_facebookFriendsView = new FacebookFriendsView(parent, facebookFriendPrefab);

        m_presaleParent = parent.FindTransform("BattleStartView", false);
        m_upgradeMessageLabel = parent.FindTransform("UpgradeMessageLabel", false).GetComponent<UILabel>();
        m_battleNumberLabel = parent.FindTransform("BattleNumberLabel", false).GetComponent<UILabel>();

        // The presale buttons carry their icon on a child sprite, so the sprite is taken from the
        // button's children rather than from the button itself.
        m_presaleCastleImage = parent.FindTransform("ButtonPreSaleCastle", false).GetComponent<UIButton>().GetComponentInChildren<UISprite>();
        m_presaleElementalImage = parent.FindTransform("ButtonPreSaleElemental", false).GetComponent<UIButton>().GetComponentInChildren<UISprite>();
        m_presalePickupImage = parent.FindTransform("ButtonPreSalePickup", false).GetComponent<UIButton>().GetComponentInChildren<UISprite>();

        m_facebookConnectLabel = parent.FindTransform("ConnectToFBLabel", false).GetComponent<UILabel>();
        m_facebookLoadingLabel = parent.FindTransform("FBLoadingLabel", false).GetComponent<UILabel>();
        m_facebookConnectButton = parent.FindTransform("ButtonFacebookLogin", false).GetComponent<UIImageButton>();
        m_inviteButton = parent.FindTransform("InviteButton", false).GetComponent<UIImageButton>();

        m_trophyWonParent = parent.FindTransform("TrophyWonView", false);
        m_trophyWonIcon = m_trophyWonParent.FindTransform("WonViewIcon", false).GetComponent<UISprite>();
        m_trophyWonTitleLabel = m_trophyWonParent.FindTransform("WonViewTitleLabel", false).GetComponent<UILabel>();
        m_trophyWonBattleNumberLabel = m_trophyWonParent.FindTransform("WonViewBattleNumberLabel", false).GetComponent<UILabel>();
        m_trophyWonDescriptionLabel = m_trophyWonParent.FindTransform("WonViewDescriptionLabel", false).GetComponent<UILabel>();

        m_trophyLostParent = parent.FindTransform("TrophyLostView", false);
        m_trophyLostBattleNumberLabel = m_trophyLostParent.FindTransform("LostViewBattleNumberLabel", false).GetComponent<UILabel>();
        m_trophyLostIcon = m_trophyLostParent.FindTransform("LostViewIcon", false).GetComponent<UISprite>();
        m_trophyLostFriendTexture = m_trophyLostParent.FindTransform("LostViewFriendImage", false).GetComponent<UITexture>();
        m_trophyLostFriendLabel = m_trophyLostParent.FindTransform("LostViewTitleLabel", false).GetComponent<UILabel>();

        // Presale data comes from a scene-wide lookup for a BattlePreSaleManager, which
        // ShowPresale relies on having been found when this view was built.
        m_battlePreSaleManager = Object.FindObjectOfType(typeof(BattlePreSaleManager)) as BattlePreSaleManager;
    }

    public void ShowPresale(int battleNumber)
    {
        m_parent.gameObject.SetActive(true);

        m_battleNumber = battleNumber;

        // Exactly one of the three panels is active after any Show call: each one enables its own
        // panel and disables the other two.
        m_presaleParent.gameObject.SetActive(true);
        m_trophyWonParent.gameObject.SetActive(false);
        m_trophyLostParent.gameObject.SetActive(false);
        ShowFacebookButtons(battleNumber);

        // Pre Sale
        BattlePreSaleProperties properties = m_battlePreSaleManager.GetProperties(battleNumber);

        // The title and all three icons come from the presale properties for this battle number.
        m_upgradeMessageLabel.text = StringManager.Instance.GetString(properties.titleId);
        // For battle 12 this gives the localized battle word, a space, then 12.
        m_battleNumberLabel.text = string.Format("{0} {1}", StringManager.Instance.GetString(BATTLE_LABEL_ID), battleNumber);

        m_presaleCastleImage.spriteName = properties.castleIcon;
        m_presaleElementalImage.spriteName = properties.elementalIcon;
        m_presalePickupImage.spriteName = properties.pickupIcon;

        // Trophies
        m_facebookFriendsView.Show(battleNumber);
    }

    public void ShowTrophyWon(int battleNumber, int trophyIndex)
    {
        m_parent.gameObject.SetActive(true);

        m_battleNumber = battleNumber;
        m_trophyIndex = trophyIndex;

        m_trophyWonParent.gameObject.SetActive(true);
        m_presaleParent.gameObject.SetActive(false);
        m_trophyLostParent.gameObject.SetActive(false);
        ShowFacebookButtons(battleNumber);

        // The icon is resized after the sprite is swapped, so its size follows the newly chosen
        // sprite.
        m_trophyWonIcon.spriteName = TROPHIES[trophyIndex];
        m_trophyWonIcon.MakePixelPerfect();

        // Text keys are built from the index, so trophy 2 reads MAP_TROPHY_2_NAME and
        // MAP_TROPHY_2_DESC.
        string trophyNameID = string.Format("MAP_TROPHY_{0}_NAME", trophyIndex);
        string trophyDescID = string.Format("MAP_TROPHY_{0}_DESC", trophyIndex);
        m_trophyWonBattleNumberLabel.text = string.Format("{0} {1}: {2}", 
                                                                StringManager.Instance.GetString(BATTLE_LABEL_ID), 
                                                                battleNumber,
                                                                StringManager.Instance.GetString("MAP_TROPHY_WON"));
        // The localized title template holds a {trophy_name} placeholder, which receives the
        // trophy's localized name.
        m_trophyWonTitleLabel.text = StringManager.Instance.GetString("MAP_TROPHY_NAME").Replace("{trophy_name}", StringManager.Instance.GetString(trophyNameID));
        m_trophyWonDescriptionLabel.text = StringManager.Instance.GetString(trophyDescID);

        // Trophies
        m_facebookFriendsView.Show(battleNumber);
    }

    /// <summary>
    /// Shows the trophy loss panel with Facebook friends.
    /// </summary>
    /// <param name="battleNumber">Battle number.</param>
    /// <param name="trophyIndex">Trophy index.</param>
    public void ShowTrophyLost(int battleNumber, int trophyIndex)
    {
        // Analytics: Trophy lost
        EventManager.RaiseOnFacebookTrophyLost(trophyIndex, battleNumber);

        m_parent.gameObject.SetActive(true);

        m_battleNumber = battleNumber;
        m_trophyIndex = trophyIndex;

        m_trophyLostParent.gameObject.SetActive(true);
        m_presaleParent.gameObject.SetActive(false);
        m_trophyWonParent.gameObject.SetActive(false);
        ShowFacebookButtons(battleNumber);

        m_trophyLostIcon.spriteName = TROPHIES[trophyIndex];
        m_trophyLostIcon.MakePixelPerfect();

        // Trophies
        m_facebookFriendsView.Show(battleNumber);

        // Proceed with the rest.
        FacebookVisualFriend friend = m_facebookFriendsView.GetVisualFriend(trophyIndex - 1);

        // The friend shown is the leaderboard row one below the trophy number, so trophy 1 takes
        // row 0. That row only exists after the friends view Show call above has rebuilt the list,
        // so the two calls must stay in this order.
        if (GameManager.DEBUG_ENABLED) Debug.Log(string.Format("FacebookFriendsView :: Getting visual friend at index = {0} :: Friend exists = {1}", trophyIndex - 1, friend != null));

        m_trophyLostBattleNumberLabel.text = string.Format("{0} {1}: {2}",
                                                            StringManager.Instance.GetString(BATTLE_LABEL_ID),
                                                            battleNumber,
                                                            StringManager.Instance.GetString("MAP_TROPHY_LOST"));
        // Name, texture and uvRect are copied from that row's widgets, so the panel shows the same
        // picture region the row shows, including an atlas crop for placeholder rows.
        m_trophyLostFriendLabel.text = StringManager.Instance.GetString("MAP_TROPHY_LOST_LOOTED").Replace("{friend_name}", friend.m_name.text);
        m_trophyLostFriendTexture.mainTexture = friend.m_image.mainTexture;
        m_trophyLostFriendTexture.uvRect = friend.m_image.uvRect;
    }

    /// <summary>
    /// Sets the connect, loading and invite widgets from the login state. When logged in and not
    /// connecting, two friends scored at the battle shows the invite button, three hides it, and no
    /// list at all shows it. Passing connecting as true while logged in hides invite and shows the
    /// loading label instead.
    /// </summary>
    public void ShowFacebookButtons(int battleNumber, bool connecting = false)
    {
        if (GameManager.instance.m_facebook.IsLoggedIn())
        {
            m_facebookConnectButton.gameObject.SetActive(false);
            m_facebookConnectLabel.gameObject.SetActive(false);
            m_facebookLoadingLabel.gameObject.SetActive(false);

            if (!connecting)
            {
                // Buttons
                List<FacebookFriendScore> friends = GameManager.instance.m_facebook.GetFriendsAtBattle(battleNumber);
                if (friends != null)
                {
                    m_inviteButton.gameObject.SetActive(friends.Count < MAX_FRIENDS_INVITE);
                }
                else
                {
                    // If is logged in but no friends yet, set it to true, to show the invite button
                    m_inviteButton.gameObject.SetActive(true);
                }
            } 
            else // Connecting :: Avoid flickering when connecting
            {
                m_inviteButton.gameObject.SetActive(false);
                m_facebookLoadingLabel.gameObject.SetActive(true);
            }
        }
        else
        {
            // When logged out, only the connect button and its label are shown.
            m_facebookConnectButton.gameObject.SetActive(true);
            m_facebookConnectLabel.gameObject.SetActive(true);
            m_facebookLoadingLabel.gameObject.SetActive(false);

            // Buttons
            m_inviteButton.gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        // The friends view then disables its parent, which is this same root, and destroys its
        // rows, so the next Show rebuilds them from scratch.
        m_parent.gameObject.SetActive(false);
        m_facebookFriendsView.Hide();
    }

    #region Clicks this script manages
    /// <summary>
    /// Buttons are matched by GameObject name. The invite button is compared with its actual name
    /// and the share button with a fixed name. Anything else goes to the friends view, which
    /// ignores names it does not know.
    /// </summary>
    public void OnClick(string name)
    {
        if (name == m_inviteButton.name)
        {
            Invite();
        }
        else if (name == "WonViewButtonFacebookShare")
        {
            // Share won trophy on Facebook feed
            string title = StringManager.Instance.GetString("FACEBOOK_MESSAGE_TITLE");

            string message = StringManager.Instance.GetString("FACEBOOK_MESSAGE_TROPHY");
            // Battle and trophy come from the fields set by the last Show call, so the message
            // reflects whichever trophy panel was shown most recently.
            message = message.Replace("{battle_num}", m_battleNumber.ToString());
            string name_id = string.Format("MAP_TROPHY_{0}_NAME", m_trophyIndex);
            message = message.Replace("{trophy_name}", StringManager.Instance.GetString(name_id));

            // The link and image are read from the string table just like the text.
            string link = StringManager.Instance.GetString("FACEBOOK_MESSAGE_LINK");
            string image = StringManager.Instance.GetString("FACEBOOK_MESSAGE_IMAGE");

            GameManager.instance.m_facebook.PostMessage(link, title, image, message);
        }
        else
        {
            m_facebookFriendsView.OnClick(name);
        }
    }
    #endregion

    #region Private methods
    private void Invite()
    {
        // Does nothing when logged out; ShowFacebookButtons hides the invite button in that state.
        if (GameManager.instance.m_facebook.IsLoggedIn())
        {
            string message = StringManager.Instance.GetString("FACEBOOK_INVITE");
            GameManager.instance.m_facebook.InviteFriends(message);
        }
    }
    #endregion
}
