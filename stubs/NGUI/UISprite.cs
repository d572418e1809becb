// Stand-in for NGUI: UIBasicSprite (flip, fill), UISprite (a sprite of an atlas), UIAtlas and UISpriteData.
// There is no art here: a sprite keeps its atlas and sprite name, and an atlas without a sprite list
// answers every name.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Flip
    {
        Nothing,
        Horizontally,
        Vertically,
        Both,
    }

    [SerializeField] protected Flip mFlip = Flip.Nothing;
    [SerializeField] protected float mFillAmount = 1f;

    public Flip flip
    {
        get { return mFlip; }
        set { mFlip = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UISprite : UIBasicSprite
{
    // Typed Object so that the prefab fill leaves it empty: a blank sprite has no atlas, as there is no art.
    [SerializeField] private UnityEngine.Object mAtlas;
    [SerializeField] private string mSpriteName = "";

    public UIAtlas atlas
    {
        get { return mAtlas as UIAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value ?? ""; }
    }

    // Takes the size of the sprite in its atlas, when the atlas knows it.
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UIAtlas a = atlas;
        UISpriteData sp = a == null ? null : a.GetSprite(mSpriteName);
        if (sp != null && sp.width > 0 && sp.height > 0)
        {
            SetDimensions(sp.width, sp.height);
        }
    }
}

[Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x = 0;
    public int y = 0;
    public int width = 0;
    public int height = 0;
}

public class UIAtlas : MonoBehaviour
{
    [SerializeField] private List<UISpriteData> mSprites = new List<UISpriteData>();

    public Material spriteMaterial { get; set; }

    public List<UISpriteData> spriteList
    {
        get { return mSprites; }
        set { mSprites = value ?? new List<UISpriteData>(); }
    }

    // The sprite of that name; an atlas with no sprite list (no art) answers a blank sprite of any name.
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        if (mSprites.Count == 0)
        {
            return new UISpriteData { name = name };
        }
        foreach (UISpriteData sp in mSprites)
        {
            if (sp != null && sp.name == name)
            {
                return sp;
            }
        }
        return null;
    }
}
