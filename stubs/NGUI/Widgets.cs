// Stand-in for NGUI 2.x widgets (UIWidget, UILabel, UISprite, UIFilledSprite, UITexture) and their
// assets (UIAtlas, UIFont): they keep their state; nothing is drawn. The inspector state lives in
// [SerializeField] fields so Instantiate copies it; scene files set it through the public properties
// (e.g. `| UILabel text="Play"`, `| UISprite spriteName=btn_play fillAmount=0.5`).
using System.Globalization;
using UnityEngine;

/// <summary>Base of everything NGUI draws: colour (alpha included), texture and material.</summary>
public class UIWidget : MonoBehaviour
{
    [SerializeField] Color m_color = Color.white;
    [SerializeField] Material m_material;
    [SerializeField] Texture m_mainTexture;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    /// <summary>The colour's alpha; all the game's fades go through it.</summary>
    public float alpha
    {
        get { return m_color.a; }
        set
        {
            Color c = m_color;
            c.a = value;
            m_color = c;
        }
    }

    /// <summary>Made on first use when none was given, so `material.mainTexture = ...` always works.</summary>
    public Material material
    {
        get
        {
            if (m_material == null)
            {
                m_material = new Material(Shader.Find("Unlit/Transparent Colored"));
                m_material.name = name;
            }
            return m_material;
        }
        set
        {
            // A new material brings its own texture.
            m_material = value;
            m_mainTexture = null;
        }
    }

    /// <summary>The texture given to this widget, else its material's.</summary>
    public Texture mainTexture
    {
        get
        {
            if (m_mainTexture != null)
                return m_mainTexture;
            return m_material != null ? m_material.mainTexture : null;
        }
        set { m_mainTexture = value; }
    }

    /// <summary>Nothing is drawn, so there are no pixels to match.</summary>
    public void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
    [SerializeField] string m_text = "";
    [SerializeField] UIFont m_font;

    public string text
    {
        get { return m_text; }
        set { m_text = value ?? ""; }
    }

    public UIFont font
    {
        get { return m_font; }
        set { m_font = value; }
    }
}

public class UISprite : UIWidget
{
    [SerializeField] string m_spriteName = "";
    [SerializeField] UIAtlas m_atlas;
    [SerializeField] float m_fillAmount = 1f;

    public string spriteName
    {
        get { return m_spriteName; }
        set { m_spriteName = value; }
    }

    public UIAtlas atlas
    {
        get { return m_atlas; }
        set { m_atlas = value; }
    }

    /// <summary>How much of the sprite shows, 0..1 (1 = all of it).</summary>
    public float fillAmount
    {
        get { return m_fillAmount; }
        set { m_fillAmount = Mathf.Clamp01(value); }
    }
}

/// <summary>NGUI 2.x's separate filled-sprite class; the fill lives in UISprite here.</summary>
public class UIFilledSprite : UISprite
{
}

public class UITexture : UIWidget
{
    [SerializeField] Rect m_uvRect = new Rect(0f, 0f, 1f, 1f);

    /// <summary>The part of the texture shown, in UV units.</summary>
    public Rect uvRect
    {
        get { return m_uvRect; }
        set { m_uvRect = value; }
    }
}

/// <summary>A sprite sheet: its texture and the sprites' rectangles in atlas pixels.</summary>
public class UIAtlas : MonoBehaviour
{
    /// <summary>One sprite of the sheet; inner and outer are the same rectangle here (no borders).</summary>
    public class Sprite
    {
        public string name;
        public Rect inner;
        public Rect outer;
    }

    /// <summary>Entries "name:x:y:width:height" in atlas pixels, y counted from the top.</summary>
    public string[] sprites = new string[0];

    [SerializeField] Texture m_texture;
    [SerializeField] Material m_spriteMaterial;

    public Texture texture
    {
        get
        {
            if (m_texture != null)
                return m_texture;
            return m_spriteMaterial != null ? m_spriteMaterial.mainTexture : null;
        }
        set { m_texture = value; }
    }

    /// <summary>Made on first use from the atlas texture when none was given.</summary>
    public Material spriteMaterial
    {
        get
        {
            if (m_spriteMaterial == null)
            {
                m_spriteMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
                m_spriteMaterial.name = name;
                m_spriteMaterial.mainTexture = m_texture;
            }
            return m_spriteMaterial;
        }
        set { m_spriteMaterial = value; }
    }

    /// <summary>The named sprite, or null when the atlas has none of that name.</summary>
    public Sprite GetSprite(string spriteName)
    {
        if (sprites == null || string.IsNullOrEmpty(spriteName))
            return null;
        foreach (string entry in sprites)
        {
            if (string.IsNullOrEmpty(entry))
                continue;
            string[] parts = entry.Split(':');
            if (parts[0].Trim() != spriteName)
                continue;
            Rect rect = new Rect(Number(parts, 1), Number(parts, 2), Number(parts, 3), Number(parts, 4));
            Sprite sprite = new Sprite();
            sprite.name = spriteName;
            sprite.inner = rect;
            sprite.outer = rect;
            return sprite;
        }
        return null;
    }

    static float Number(string[] parts, int index)
    {
        float value;
        if (index < parts.Length && float.TryParse(parts[index].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            return value;
        return 0f;
    }
}

/// <summary>A font asset: only the sizes the game compares when it swaps to a dynamic font (equal by
/// default, so an unset pair scales nothing).</summary>
public class UIFont : MonoBehaviour
{
    public int size = 16;
    public int dynamicFontSize = 16;
}
