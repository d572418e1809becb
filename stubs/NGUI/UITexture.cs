// Stand-in for NGUI: UITexture, a widget that shows a whole texture (or a material's). Nothing is drawn;
// the texture and material are kept and MakePixelPerfect takes the texture's size.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] private Texture mTexture;
    [SerializeField] private Material mMat;

    public Texture mainTexture
    {
        get
        {
            if (mTexture != null)
            {
                return mTexture;
            }
            return mMat != null ? mMat.mainTexture : null;
        }
        set { mTexture = value; }
    }

    public Material material
    {
        get { return mMat; }
        set { mMat = value; }
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex != null && tex.width > 0 && tex.height > 0)
        {
            int w = tex.width;
            int h = tex.height;
            if ((w & 1) == 1)
            {
                ++w;
            }
            if ((h & 1) == 1)
            {
                ++h;
            }
            SetDimensions(w, h);
        }
    }
}
