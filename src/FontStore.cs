using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Very simple class that stores a SpriteFont and allows all other Parent/Child Sprites to access this instead
/// of having to load in each individual time.
/// 
/// Style taken from http://wiki.unity3d.com/index.php?title=TextureManager
/// </summary>

public static class FontStore
{
    /// <summary>
    /// This cache starts empty and grows by one per new font definition. Lookup is linear, by
    /// TextAsset reference.
    /// </summary>
    static SpriteFont[] fonts = new SpriteFont[0];

    /// <summary>
    /// Gets a font.  If the font is not loaded then it will create one.
    /// </summary>
    public static SpriteFont GetFont(TextAsset fontDef)
    {
        if (fontDef == null)
        {
            // A null definition returns null and adds nothing to the cache.
            return null;
        }
        for (int i = 0; i < fonts.Length; i++)
        {
            if (fonts[i].fontDef == fontDef)
            {
                //Only update when the game isn't playing
                if (!Application.isPlaying)
                    fonts[i] = new SpriteFont(fontDef);
                return fonts[i];
            }
        }
        //Font font not found so create it and add it
        SpriteFont f = new SpriteFont(fontDef);
        AddFont(f);
        return f;
    }

    static void AddFont(SpriteFont f)
    {
        SpriteFont[] tmp = new SpriteFont[fonts.Length + 1];
        fonts.CopyTo(tmp, 0);
        tmp[fonts.Length] = f;
        fonts = tmp;
    }
}
