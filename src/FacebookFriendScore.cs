/*
 * A plain data holder: id, name, int-keyed scores, a texture with its uv rectangle, and a rank.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook;

public class FacebookFriendScore
{
    public string id;
    public string name;
    public Dictionary<int, int> scores;
    public Texture2D texture;
    public Rect uv;
    public int rank;
}
