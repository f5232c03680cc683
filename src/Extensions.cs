using UnityEngine;
using System.Globalization;

public static class Extensions
{
    #region Invoke And Parsing Extensions
    /// <summary>
    /// Schedules the method only when no call to it is already pending, so repeated calls never
    /// stack invocations. A null behaviour does nothing.
    /// </summary>
    public static void CheckInvokeAndInvoke(this MonoBehaviour invoke, string InvokeName, float TimeToInvoke)
    {
        if (invoke != null)
        {
            if (!invoke.IsInvoking(InvokeName))
            {
                invoke.Invoke(InvokeName, TimeToInvoke);
            }
        }
    }

    /// <summary>
    /// Cancels only when a call to the method is pending.
    /// </summary>
    public static void CheckInvokeAndCancel(this MonoBehaviour invoke, string InvokeName)
    {
        if (invoke.IsInvoking(InvokeName))
        {
            invoke.CancelInvoke(InvokeName);
        }
    }

    /// <summary>
    /// Joins every digit anywhere in the phrase, so "a1b2" gives 12. Signs and separators are
    /// dropped. No digits gives 0, and too many digits make int.Parse throw an OverflowException.
    /// </summary>
    public static int GetIntFromString(this int myInt, string phrase)
    {
        string phraseInt = phrase;
        string fullInt = string.Empty;

        for (int i = 0; i < phraseInt.Length; i++)
        {
            if (char.IsDigit(phraseInt[i]))
                fullInt += phraseInt[i];
        }

        if (fullInt.Length > 0)
            return int.Parse(fullInt);
        else
            return 0;
    }

    /// <summary>
    /// Keeps digits, and keeps a '.' only after the first digit, so "v.1.5" gives 1.5. A phrase
    /// with two kept dots, such as "1.2.3", makes float.Parse throw a FormatException. No digits
    /// gives 0.
    /// </summary>
    public static float GetFloatFromString(this float myFloat, string phrase)
    {
        string phraseFloat = phrase;
        string fullFloat = string.Empty;
        bool isDecimalPresent = false;

        for (int i = 0; i < phraseFloat.Length; i++)
        {
            if (char.IsDigit(phraseFloat[i]))
            {
                fullFloat += phraseFloat[i];
                // This flag is never cleared, so every dot after the first digit is kept.
                isDecimalPresent = true;
            }

            if (isDecimalPresent)
            {
                if (phraseFloat[i] == '.')
                    fullFloat += phraseFloat[i];
            }
        }

        if (fullFloat.Length > 0)
            return float.Parse(fullFloat, CultureInfo.InvariantCulture);
        else
            return 0;
    }
    #endregion

    #region Extensions For EZGUI (Work now for when EZScreenPlacement is on same GameObject)
    #region Resizing Extensions

    public static void ResizeByScreenPercentage(this SpriteRoot sR, Camera renderCam, Vector2 screenPercentageSize)
    {
        // Percentages run 0-100 of the camera's pixel size, and each axis is scaled on its own, so
        // aspect is not kept. For example, 1280x720 at (25, 10) gives 320x72.
        sR.PixelSize = new Vector2(renderCam.pixelWidth * (screenPercentageSize.x/100), renderCam.pixelHeight * (screenPercentageSize.y/100));
    }

    /// <summary>
    /// Method is used when you want to scale the sprite by only the screen percentage x
    /// This method relies on the old pixel width and height you want to change
    /// This method has no limits on how much you can scale the height or width
    /// Note the oldSpriteSize.x is mack sure not to be divided by 0 to avoid a Nan resize which EZGUI doesn't like
    /// </summary>
    /// <param name="sR">SpriteRoot to manipulate</param>
    /// <param name="renderCam">Render camera to base manipulations on</param>
    /// <param name="screenPercentageSize">The percentage we're scaling by</param>
    /// <param name="oldSpriteSize">The pixel width and height the sprite was before scaling to maintain its aspect</param>
    public static void ResizeByScreenPercentage(this SpriteRoot sR, Camera renderCam, Vector2 screenPercentageSize,
                                            Vector2 oldSpriteSize)
    {
        float newWidth = renderCam.pixelWidth * (screenPercentageSize.x/100f);
        // Height follows the width's scale factor. For example, a 1000 px camera at 20% gives a
        // width of 200; an old size of 100x50 gives aspect 2 and a height of 100.
        float aspect = newWidth/oldSpriteSize.x;
        float newHeight = oldSpriteSize.y * aspect;
        // When the size is not set, the sprite keeps its previous size.
        if(!float.IsNaN(newWidth) && !float.IsNaN(newHeight) && !float.IsInfinity(newHeight))
            sR.PixelSize = new Vector2(newWidth,newHeight);
    }

    public static void ResizeBySpritePercentage(this SpriteRoot sR, SpriteRoot parentSprite, Vector2 spritePercentageSize)
    {
        // The sprite is parented first, and the size comes from the parent's width and height
        // fields, not its pixel size.
        sR.transform.parent = parentSprite.transform;
        sR.SetSize(parentSprite.width * (spritePercentageSize.x / 100), parentSprite.height * (spritePercentageSize.y / 100));
    }
    #endregion

    #region Positioning Extensions
    public static void PositionByScreenPercentage(this SpriteRoot sR, Camera renderCam, Vector2 screenPercentagePosition)
    {
        if(!renderCam)
        {
            Log.E("ERROR. No Render Camera Set On " + sR.gameObject.name + ". Set And Try Again");
            return;
        }

        // Any existing EZScreenPlacement is replaced with a fresh one, and only its z is carried
        // over. Without one, z defaults to -1.
        EZScreenPlacement ezSP = sR.gameObject.GetComponent<EZScreenPlacement>();
        float oldScreenPosZ = -1;
        if (ezSP)
        {
            oldScreenPosZ = ezSP.screenPos.z;
            Object.DestroyImmediate(ezSP);
        }

        ezSP = sR.gameObject.AddComponent<EZScreenPlacement>();
        // z is set first so that the new vector on the next line carries it through.
        ezSP.screenPos.z = oldScreenPosZ;
        // y is negated. For example, 720 px at 25% gives y = -180.
        ezSP.screenPos = new Vector3(renderCam.pixelWidth * (screenPercentagePosition.x / 100), - renderCam.pixelHeight * (screenPercentagePosition.y / 100),ezSP.screenPos.z);
        
        // Run it once immeadiately, to take advantage of the script
        ezSP.PositionOnScreenRecursively();
    }

    /// <summary>
    /// Position By Sprite Percentage. Based On Anchor Method
    /// Uses Current Transform Values - SpriteRoot must already have dimensions before using extension and would change values radically if not EditMode
    /// Equivalent To EZPositioner.PositionByPercentage
    /// </summary>
    /// <param name="sR">SpriteRoot object to manipulate - CHILD</param>
    /// <param name="parentSprite">SpriteRoot object to use as a base for manipulation - PARENT</param>
    /// <param name="spritePercentagePosition">Percentage position based on parenting anchor method</param>
    public static void PositionBySpritePercentage(this SpriteRoot sR, SpriteRoot parentSprite, Vector2 spritePercentagePosition)
    {
        // The sprite is parented first, because the position computed below is local to the
        // parent.
        sR.transform.parent = parentSprite.transform;
        EZScreenPlacement ezSP = sR.gameObject.GetComponent<EZScreenPlacement>();
        // Screen placement is removed so that it no longer drives this transform and the local
        // position set below holds.
        if (ezSP)
            Object.DestroyImmediate(ezSP);

        sR.transform.localPosition = GetLocalPosFromParentAnchor(parentSprite, spritePercentagePosition);
    }
    #endregion

    #region Text Manipulation

    public static void PositionByScreenPercentage(this SpriteText sT, Camera renderCam, Vector2 screenPercentagePosition)
    {
        if (!renderCam)
        {
            Log.E("ERROR. No Render Camera Set On " + sT.gameObject.name + ". Set And Try Again");
            return;
        }

        EZScreenPlacement ezSP = sT.gameObject.GetComponent<EZScreenPlacement>();
        // For text, z defaults to 1 when no placement exists yet, unlike -1 for sprites.
        float oldScreenPosZ = 1;

        if (ezSP)
        {
            oldScreenPosZ = ezSP.screenPos.z;
            Object.DestroyImmediate(ezSP);
        }

        ezSP = sT.gameObject.AddComponent<EZScreenPlacement>();
        ezSP.screenPos.z = oldScreenPosZ;
        ezSP.screenPos = new Vector3(renderCam.pixelWidth * (screenPercentagePosition.x / 100), - renderCam.pixelHeight * (screenPercentagePosition.y / 100), ezSP.screenPos.z);

        // Run it once immeadiately, to take advantage of the script
        ezSP.PositionOnScreenRecursively();
    }

    /// <summary>
    /// Position By Sprite Percentage. Based On Anchor Method
    /// Uses Current Transform Values - SpriteRoot must already have dimensions before using extension and would change values radically if not EditMode
    /// Equivalent To EZPositioner.PositionByPercentage
    /// </summary>
    /// <param name="sT">SpriteText object to manipulate - CHILD</param>
    /// <param name="parentSprite">SpriteRoot object to use as a base for manipulation - PARENT</param>
    /// <param name="screenPercentagePosition">Percentage position based on parenting anchor method</param>
    public static void PositionBySpritePercentage(this SpriteText sT, SpriteRoot parentSprite, Vector2 screenPercentagePosition)
    {
        // The text is parented first, because the position is local to the parent sprite.
        sT.transform.parent = parentSprite.transform;
        EZScreenPlacement ezSP = sT.gameObject.GetComponent<EZScreenPlacement>();
        if (ezSP)
            Object.DestroyImmediate(ezSP);
        sT.transform.localPosition = GetLocalPosFromParentAnchor(parentSprite, screenPercentagePosition);
    }

    #endregion

    #region Extension Helpers
    /// <summary>
    /// x is measured rightward from the parent's left edge and y downward from its top edge, then
    /// shifted by the parent's anchor. For example, a 200x100 MIDDLE_CENTER parent at (25, 75)
    /// gives x = 50 - 100 = -50 and y = -75 + 50 = -25. z is always -0.5. An anchor not listed
    /// leaves (1, 1).
    /// </summary>
    static Vector3 GetLocalPosFromParentAnchor(SpriteRoot parentSprite, Vector2 spritePercentage)
    {
        Vector3 localPosition = new Vector3(1, 1, -0.5f);
        switch (parentSprite.Anchor)
        {
            case SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER:
                localPosition.x = (parentSprite.width*(spritePercentage.x/100f)) - (parentSprite.width/2);
                // Bottom anchors add the full height, because the parent's origin sits on its
                // bottom edge.
                localPosition.y = -(parentSprite.height*(spritePercentage.y/100f)) + parentSprite.height;
                break;
            case SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT:
                localPosition.x = (parentSprite.width*(spritePercentage.x/100f));
                localPosition.y = -(parentSprite.height*(spritePercentage.y/100f)) + parentSprite.height;
                break;
            case SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT:
                localPosition.x = (parentSprite.width*(spritePercentage.x/100f)) - parentSprite.width;
                localPosition.y = - (parentSprite.height*(spritePercentage.y/100f)) + parentSprite.height;
                break;
            case SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER:
                localPosition.x = (parentSprite.width * (spritePercentage.x / 100f)) - (parentSprite.width / 2);
                localPosition.y = -(parentSprite.height*(spritePercentage.y/100f)) + (parentSprite.height/2);
                break;
            case SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT:
                localPosition.x = parentSprite.width * (spritePercentage.x / 100f);
                localPosition.y = -(parentSprite.height*(spritePercentage.y/100f)) + (parentSprite.height/2);
                break;
            case SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT:
                localPosition.x = (parentSprite.width*(spritePercentage.x/100f)) - parentSprite.width;
                localPosition.y = -(parentSprite.height*(spritePercentage.y/100f)) + (parentSprite.height/2);
                break;
            case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER:
                localPosition.x = (parentSprite.width * (spritePercentage.x / 100f)) - (parentSprite.width / 2);
                localPosition.y = -(parentSprite.height*(spritePercentage.y/100f));
                break;
            case SpriteRoot.ANCHOR_METHOD.UPPER_LEFT:
                localPosition.x = parentSprite.width * (spritePercentage.x / 100f);
                localPosition.y = -(parentSprite.height*(spritePercentage.y/100f));
                break;
            case SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT:
                localPosition.x = (parentSprite.width*(spritePercentage.x/100f)) - parentSprite.width;
                localPosition.y = -(parentSprite.height*(spritePercentage.y/100f));
                break;
            // TEXTURE_OFFSET is handled the same as MIDDLE_CENTER.
            case SpriteRoot.ANCHOR_METHOD.TEXTURE_OFFSET:
                localPosition.x = (parentSprite.width * (spritePercentage.x / 100f)) - (parentSprite.width / 2);
                localPosition.y = -(parentSprite.height * (spritePercentage.y / 100f)) + (parentSprite.height / 2);
                break;
        }
        return localPosition;
    }
    #endregion
    #endregion
}
