/*
 * Builds the Facebook leaderboard for one battle as a grid of rows instantiated from a prefab.
 * Show merges the friends' scores with the player's own best score and sorts them from high to
 * low. It pads the list with placeholder entries up to three and trims the middle so a low-ranked
 * player still appears, then creates up to six rows. The rows are kept in a list so
 * GetVisualFriend can hand one to the trophy-lost panel and Clean can destroy them. Brag button
 * names are mapped to their rows so OnClick can post to the chosen friend.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FacebookFriendsView
{
    private Transform m_parent;

    private UIGrid m_grid;
    private UIDraggablePanel m_draggablePanel;

    private GameObject m_facebookFriendPrefab;

    /// <summary>
    /// Rows created by the last Show, in display order. The list is null after Clean until Show
    /// runs again while logged in.
    /// </summary>
    private List<FacebookVisualFriend> m_facebookFriends;

    private const int FRIENDS_LIMIT = 6;

    /// <summary>
    /// Rows with an index below this get the gold rank label, and the same bound decides whether a
    /// brag is reported to analytics.
    /// </summary>
    private const int FRIENDS_GOLD_INDEX = 3;

    /// <summary>
    /// Minimum list length: Show appends placeholder entries until the list reaches it.
    /// </summary>
    private const int MAX_DUMMY_FRIENDS = 3;

    private const string FRIEND_FRAME_ID = "fb_frame";
    private const string USER_FRAME_ID = "fb_frame_user";
    /// <summary>
    /// Placeholder ids are this tag plus a counter, and an entry counts as a placeholder when its
    /// id contains the tag.
    /// </summary>
    private const string DUMMY_FRIEND_TAG = "dummy";

    /// <summary>
    /// Sprite names in the prefab's atlas. One is picked at random for each placeholder, so the
    /// same picture can repeat.
    /// </summary>
    private static string[] DUMMY_FRIENDS = { "roman_fb_01", "roman_fb_02", "roman_fb_03", "roman_fb_04", "roman_fb_05" };

    public const string FACEBOOK_BRAG_TAG = "BragButton";

    /// <summary>
    /// Atlas of the prefab's frame sprite, reused for the placeholder pictures and their material.
    /// </summary>
    private UIAtlas m_leaderboardsAtlas;

    private int m_battleNumber = 1;

    /// <summary>
    /// A longer first name is cut to 10 characters and padded with dots up to this length.
    /// </summary>
    private const int MAX_NAME_LENGTH = 13;

    private const int DOTS_COUNT = 3;

    /// <summary>
    /// Zero-based row of the player in the grid built by Show. OnClick reads it for the brag
    /// analytics.
    /// </summary>
    private int m_rank;

    /// <summary>
    /// Small trophy sprites for grid rows 0 to 2, looked up as the row index plus one.
    /// </summary>
    private static readonly Dictionary<int, string> TROPHIES = new Dictionary<int, string>() 
    {
        { 1, "1_trophy_small" },
        { 2, "2_trophy_small" },
        { 3, "3_trophy_small" }
    };

    //############# CONSTRUCTOR
    public FacebookFriendsView(Transform parent, GameObject facebookFriendPrefab)
    {
        m_parent = parent;
        m_facebookFriendPrefab = facebookFriendPrefab;

        m_grid = parent.FindTransform("Grid", false).GetComponent<UIGrid>();
        m_draggablePanel = parent.FindTransform("DraggablePanel", false).GetComponent<UIDraggablePanel>();

        // The atlas is read from the prefab itself, so the prefab must carry a
        // FacebookVisualFriend with a frame sprite.
        m_leaderboardsAtlas = m_facebookFriendPrefab.GetComponent<FacebookVisualFriend>().m_frame.atlas;
    }

    //############# ON

    public void Show(int battleNumber, bool highestScore = false)
    {
        // When logged out, nothing is built, and the earlier rows and button map stay as they
        // were.
        m_battleNumber = battleNumber;
        if (GameManager.instance.m_facebook.IsLoggedIn())
        {
            // Start clean
            m_facebookFriends = new List<FacebookVisualFriend>();

            // Retrieve data from Facebook class
            List<FacebookFriendScore> friends = GameManager.instance.m_facebook.GetFriendsAtBattle(battleNumber);
            List<FacebookFriendScore> friendsList;
            if (friends == null)
            {
                friendsList = new List<FacebookFriendScore>();
            }
            else
            {
                // Sorting and trimming work on a copy, so the order and length of the list
                // returned by the Facebook object stay unchanged.
                friendsList = new List<FacebookFriendScore>(friends);
            }

            // m_battlesHistory is indexed from zero while battle numbers start at 1, so battle 1
            // reads entry 0. The player is listed only with a best score above zero.
            if (PlayerData.m_battlesHistory[battleNumber - 1].bestScore > 0)
            {
                // Player has beaten this battle at least with 1 score
                FacebookFriendScore score = new FacebookFriendScore();
                score.id = PlayerData.m_facebookID;
                score.name = PlayerData.m_facebookFirstName;

                // A 14-character name keeps its first 10 characters and gets three dots, which
                // brings it to 13 characters.
                if (score.name.Length > MAX_NAME_LENGTH)
                {
                    score.name = score.name.Substring(0, 10);
                    score.name = score.name.PadRight(MAX_NAME_LENGTH, '.');
                }

                score.scores = new Dictionary<int, int>();
                score.scores.Add(battleNumber, PlayerData.m_battlesHistory[battleNumber - 1].bestScore);
                score.texture = GameManager.instance.m_facebook.userTexture;
                // The player's picture uses the whole texture, while placeholders use a cropped
                // region of the atlas.
                score.uv = new Rect(0, 0, 1, 1);

                friendsList.Add(score);
                // Sorting ascending and then reversing puts the highest score first. Every entry
                // needs a score for this battle, since the comparison indexes
                // scores[battleNumber].
                friendsList.Sort(delegate (FacebookFriendScore ffs1, FacebookFriendScore ffs2)
                {
                    return ffs1.scores[battleNumber].CompareTo(ffs2.scores[battleNumber]);
                });

                friendsList.Reverse();
            }

            // Get more dummy friends to pass the threshold
            int dummyCount = 1;
            // Placeholders are appended after the sort, so they sit below all real scores. With
            // one real entry, two are added, with ids dummy1 and dummy2.
            while (friendsList.Count < MAX_DUMMY_FRIENDS)
            {
                FacebookFriendScore score = new FacebookFriendScore();
                score.id = string.Format("{0}{1}", DUMMY_FRIEND_TAG, dummyCount);
                score.name = string.Empty;
                string picture = DUMMY_FRIENDS[UnityEngine.Random.Range(0, DUMMY_FRIENDS.Length)];
                // The sprite's inner rect is in atlas pixels measured from the top and is
                // converted to a normalised uvRect measured from the bottom. A 512 by 512 atlas
                // with an inner rect at x 64, y 128, size 64 by 64 gives x 0.125, y 1 − 0.25 −
                // 0.125 = 0.625, and width and height 0.125.
                Rect textureRect = m_leaderboardsAtlas.GetSprite(picture).inner;
                score.uv = new Rect(textureRect.x / m_leaderboardsAtlas.texture.width, 
                                    1 - textureRect.y / m_leaderboardsAtlas.texture.height - textureRect.height / m_leaderboardsAtlas.texture.height, 
                                    textureRect.width / m_leaderboardsAtlas.texture.width, 
                                    textureRect.height / m_leaderboardsAtlas.texture.height);
                friendsList.Add(score);

                ++dummyCount;
            }

            // Calculate rank before buttons
            int playerRank = -1;
            // Rank is stored on each entry before trimming, so rows keep their true place.
            // playerRank is the player's zero-based index, or -1 when the player is not in the
            // list.
            for (int i = 0; i < friendsList.Count; i++)
            {
                friendsList[i].rank = i + 1;
                if (friendsList[i].id == PlayerData.m_facebookID)
                {
                    playerRank = i;
                }
            }

            // When the player is fifth or lower, playerRank − 3 entries are removed starting at
            // index 2. The player then lands on row 3, after the top two and the entry ranked just
            // above. For playerRank 7, indices 2 to 5 go, and the six rows shown read ranks 1, 2,
            // 7, 8, 9, 10.
            if (playerRank > 3)
            {
                for (int i = 2; i < playerRank - 1; i++)
                {
                    friendsList.RemoveAt(2);
                }
            }

            // Proceed with buttons
            m_friendsButtonsMap = new Dictionary<string, FacebookVisualFriend>();
            // Turns true once the player's row is built, so only real friends ranked below the
            // player get a visible brag button.
            bool isAllTranslucid = false;
            // At most FRIENDS_LIMIT rows are created, even if more entries remain.
            for (int i = 0; i < FRIENDS_LIMIT && friendsList != null && i < friendsList.Count; ++i)
            {
                if (GameManager.DEBUG_ENABLED) Debug.Log(string.Format("ScreenMap :: Showing visual FB friends :: Count = {0} :: Friend name = {1}", friendsList.Count, friendsList[i].name));

                GameObject friend = NGUITools.AddChild(m_grid.gameObject, m_facebookFriendPrefab);

                // Adding friend to our list so it can be deleted afterwards...
                FacebookVisualFriend visualFriend = friend.GetComponent<FacebookVisualFriend>();
                m_facebookFriends.Add(visualFriend);

                visualFriend.m_id = friendsList[i].id;
                // Appending the row index gives each brag button a unique name, which is the key
                // OnClick receives.
                visualFriend.m_bragButton.name += i.ToString();
                m_friendsButtonsMap.Add(visualFriend.m_bragButton.name, visualFriend);
                visualFriend.m_bragButton.gameObject.SetActive(false);
                visualFriend.m_bragLabel.gameObject.SetActive(false);
                visualFriend.m_highScoreImage.gameObject.SetActive(false);
                visualFriend.m_highScoreLabel.gameObject.SetActive(false);

                // Entries are told apart by id: the player's id matches PlayerData, and
                // placeholder ids contain the tag.
                if (friendsList[i].id != PlayerData.m_facebookID && (!friendsList[i].id.Contains(DUMMY_FRIEND_TAG)))
                {
                    visualFriend.m_image.material = GameManager.instance.m_facebook.friendsMaterial;
                    if (isAllTranslucid)
                    {
                        visualFriend.m_bragButton.gameObject.SetActive(true);
                        visualFriend.m_bragLabel.gameObject.SetActive(true);
                    }
                }
                else if (friendsList[i].id.Contains(DUMMY_FRIEND_TAG))
                {
                    visualFriend.m_image.material = m_leaderboardsAtlas.spriteMaterial;
                }
                else
                {
                    // m_rank is the row index after trimming, so a player moved to row 3 stores 3
                    // even when the true rank is higher.
                    isAllTranslucid = true;
                    m_rank = i;
                    visualFriend.m_image.mainTexture = friendsList[i].texture;
                    if (highestScore)
                    {
                        visualFriend.m_highScoreImage.gameObject.SetActive(true);
                        visualFriend.m_highScoreLabel.gameObject.SetActive(true);
                    }
                }

                // This is the full texture for the player and an atlas crop for placeholders.
                visualFriend.m_image.uvRect = friendsList[i].uv;
                visualFriend.m_name.text = friendsList[i].name;

                // Placeholders have no scores, so their score text stays empty. Other scores get
                // group separators for the current culture, so 12345 shows as 12,345 under a
                // culture that groups with commas.
                visualFriend.m_score.text = friendsList[i].scores != null ? String.Format("{0:n0}", friendsList[i].scores[battleNumber]) : string.Empty;

                visualFriend.m_frame.spriteName = friendsList[i].id == PlayerData.m_facebookID ? USER_FRAME_ID : FRIEND_FRAME_ID;

                visualFriend.m_line.gameObject.SetActive(true);

                // From 1 to 3, gold text for rank. From 4+, white text.
                if (i < FRIENDS_GOLD_INDEX)
                {
                    // Gold or white is chosen by row position, while the number shown is the
                    // stored rank.
                    visualFriend.m_rank.gameObject.SetActive(false);
                    visualFriend.m_rankGold.gameObject.SetActive(true);
                    visualFriend.m_rankGold.text = friendsList[i].rank.ToString();
                }
                // From 4+ (this is the else)
                else
                {
                    visualFriend.m_rank.gameObject.SetActive(true);
                    visualFriend.m_rankGold.gameObject.SetActive(false);
                    visualFriend.m_rank.text = friendsList[i].rank.ToString();
                }

                // Friend trophies
                if (i < TROPHIES.Count)
                {
                    // Rows 0 to 2 show trophies 1 to 3, and later rows hide the trophy.
                    visualFriend.m_trophy.spriteName = TROPHIES[i + 1];
                    visualFriend.m_trophy.gameObject.SetActive(true);
                    visualFriend.m_trophy.MakePixelPerfect();
                }
                else
                {
                    visualFriend.m_trophy.gameObject.SetActive(false);
                }
            }

            // Last friend shows no line
            if (m_facebookFriends != null && m_facebookFriends.Count > 0)
            {
                // Only the final row hides its separator line.
                m_facebookFriends[m_facebookFriends.Count - 1].m_line.gameObject.SetActive(false);
            }

            // The grid lays out the new children, and the panel's scroll position is reset.
            m_grid.Reposition();
            m_draggablePanel.ResetPosition();
        }
    }

    public void Hide()
    {
        // This is the same parent that BattleStartView uses as its root. The rows are destroyed
        // afterwards.
        m_parent.gameObject.SetActive(false);
        Clean();
    }

    /// <summary>
    /// Keeps the rows, so ShowPreviousData can bring back the same grid without rebuilding it.
    /// </summary>
    public void HideWithoutCleaning()
    {
        m_parent.gameObject.SetActive(false);
    }

    public void ShowPreviousData()
    {
        m_parent.gameObject.SetActive(true);
    }

    public void Clean()
    {
        if (m_facebookFriends != null)
        {
            foreach (FacebookVisualFriend friend in m_facebookFriends)
            {
                // Rows are destroyed at once rather than at the end of the frame.
                GameObject.DestroyImmediate(friend.gameObject);
            }
            m_facebookFriends.Clear();
            // With the list null, GetVisualFriend returns null until Show rebuilds the rows.
            m_facebookFriends = null;
        }
    }

    #region Clicks this script manages
    private Dictionary<string, FacebookVisualFriend> m_friendsButtonsMap = new Dictionary<string, FacebookVisualFriend>();

    /// <summary>
    /// Only names from the last Show are known; until Show has run while logged in, none is.
    /// </summary>
    public void OnClick(string name)
    {
        // Names not in the map are ignored, which lets BattleStartView forward every click it does
        // not handle.
        if (m_friendsButtonsMap.ContainsKey(name))
        {
            // Brag friend scores
            string title = StringManager.Instance.GetString("FACEBOOK_MESSAGE_BRAG_TITLE");
            string body = StringManager.Instance.GetString("FACEBOOK_MESSAGE_BRAG_BODY");
            string link = StringManager.Instance.GetString("FACEBOOK_MESSAGE_BRAG_LINK");
            string image = StringManager.Instance.GetString("FACEBOOK_MESSAGE_BRAG_IMAGE");

            body = body.Replace("{battle_num}", m_battleNumber.ToString());

            // The post goes to the friend whose row's button was clicked, using the id copied into
            // that row.
            GameManager.instance.m_facebook.PostFeedToFriend(m_friendsButtonsMap[name].m_id,
                                                                link,
                                                                title,
                                                                image,
                                                                body
                                                            );


            // Analytics: Facebook brag
            if (m_rank < FRIENDS_GOLD_INDEX)
            {
                // m_rank is the zero-based row, so its trophy is m_rank + 1, as in TROPHIES.
                string trophyNameID = string.Format("MAP_TROPHY_{0}_NAME", m_rank + 1);
                string trophy = StringManager.Instance.GetString(trophyNameID);

                // This is reported only when the player's row in the last grid was 0 to 2, and the
                // event gets the localized trophy name rather than its number.
                EventManager.RaiseOnFacebookBrag(trophy, m_battleNumber);
            }
        }
    }
    #endregion

    #region Public methods
    public FacebookVisualFriend GetVisualFriend(int index)
    {
        // Returns null when there are no rows or when the index is past the last row. Rows are in
        // display order, so index 0 is the top row.
        if (m_facebookFriends != null && m_facebookFriends.Count > index)
        {
            return m_facebookFriends[index];
        }
        else
        {
            return null;
        }
    }
    #endregion

    #region GETTERS
    /// <summary>
    /// Gets the parent <see cref="Transform"/> of the view.
    /// </summary>
    /// <value>The parent <see cref="Transform"/> of the view.</value>
    public Transform parent
    {
        // This is the Transform given to the constructor, which Hide, HideWithoutCleaning and
        // ShowPreviousData toggle.
        get { return m_parent; }
    }
    #endregion
}
