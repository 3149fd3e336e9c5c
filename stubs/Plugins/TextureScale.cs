// Stand-in for the TextureScale community script (point resize of a texture): textures hold no
// pixels here, so only the size changes.
using UnityEngine;

public class TextureScale
{
    public static void Point(Texture2D tex, int newWidth, int newHeight)
    {
        tex.width = newWidth;
        tex.height = newHeight;
    }
}
