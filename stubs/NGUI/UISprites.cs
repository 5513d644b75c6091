// Stand-in for NGUI's UIBasicSprite, UISprite, UITexture, UIAtlas and UISpriteData (NGUI is not
// available here): image widgets keep what the code sets (sprite name, atlas, texture, fill, flip);
// nothing is drawn. The atlas art is not here, so an atlas hands out a blank (0x0) sprite entry for
// any name asked for.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    public Type type = Type.Simple;
    public FillDirection fillDirection = FillDirection.Radial360;
    public Flip flip = Flip.Nothing;
    public bool invert;
    [SerializeField] float mFillAmount = 1f;

    public float fillAmount { get => mFillAmount; set => mFillAmount = Mathf.Clamp01(value); }
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;

    public UISpriteData GetAtlasSprite() => atlas == null || string.IsNullOrEmpty(spriteName) ? null : atlas.GetSprite(spriteName);
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public UIAtlas replacement;

    public UISpriteData GetSprite(string name)
    {
        if (replacement != null) return replacement.GetSprite(name);
        if (string.IsNullOrEmpty(name)) return null;
        var d = spriteList.Find(s => s.name == name);
        if (d == null) spriteList.Add(d = new UISpriteData { name = name });
        return d;
    }
}
