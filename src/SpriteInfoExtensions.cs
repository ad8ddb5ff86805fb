/*
 * Builds UI GameObjects from SpriteInfoData. The first overload nests the referenced sprite's
 * image under an empty RectTransform holder. The second creates an Image whose anchors place the
 * sprite's pixel rectangle inside a parent pixel rectangle. CalculateRelativeRect converts that
 * rectangle from top-down pixel coordinates into Unity's bottom-up 0–1 anchor space.
 */
using UnityEngine;
using UnityEngine.UI;

public static class SpriteInfoExtensions
{
    public static GameObject CreateGameObject(this SpriteInfoData spriteInfo)
    {
        if (spriteInfo == null)
        {
            Debug.LogError("Try create gameobject from spriteInfo == null");
            return new GameObject("Fake error");
        }

        GameObject obj = new GameObject("Sprite");
        obj.GetOrAddRectTransform();
        // A null Sprite is handled by CreateImage, which returns a placeholder object.
        GameObject imageobj = spriteInfo.Sprite.CreateImage();
        imageobj.transform.SetParent(obj.transform, false);
        return obj;
    }

    public static GameObject CreateGameObject(this SpriteInfoData spriteInfo, Rect parentPixelSize)
    {
        if (spriteInfo == null)
            return new GameObject("Mock gameobject. SpriteInfoData is null");

        Image image = new GameObject(spriteInfo.Id, typeof(Image)).GetComponent<Image>();
        image.gameObject.GetOrAddRectTransform();
        var sprite = spriteInfo.Sprite.CreateSprite();
        // When no sprite could be created, the image is hidden but is still anchored and returned.
        image.gameObject.SetActive(sprite != null);
        image.sprite = sprite;
        
        Rect pixelSpriteRect = new Rect(spriteInfo.Offset.x, spriteInfo.Offset.y, spriteInfo.Size.x, spriteInfo.Size.y);

        // A width or height under 0.001 counts as unset, so the parent's dimension is used
        // instead.
        if (pixelSpriteRect.width < 0.001f)
        {
            Debug.LogWarningFormat("Relative rect has no width - use parent width as width. Id:{0}", spriteInfo.Id);
            pixelSpriteRect.width = parentPixelSize.width;
        }

        if (pixelSpriteRect.height < 0.001f)
        {
            Debug.LogWarningFormat("Relative rect has zero height - use parent height instead. Id:{0}", spriteInfo.Id);
            pixelSpriteRect.height = parentPixelSize.height;

        }

        Rect relativeRect = CalculateRelativeRect(parentPixelSize, pixelSpriteRect);
        RectTransform rt = image.GetComponent<RectTransform>();
        rt.anchorMin = relativeRect.min;
        rt.anchorMax = relativeRect.max;
        return image.gameObject;
    }

    /// <summary>
    /// Return relative rect of childRect using parentRect and coordinates like Unity layout
    /// </summary>
    public static Rect CalculateRelativeRect(Rect parentRect, Rect childRect)
    {
        Rect relativeRect = new Rect();
        relativeRect.x = (childRect.x - parentRect.x)/parentRect.width;
        relativeRect.width = childRect.width/parentRect.width;
        relativeRect.height = childRect.height/parentRect.height;
        float childOffsetFromTop = childRect.y - parentRect.y;
        // For example, parent (0,0,200,100) and child (50,20,100,40) give x 0.25, width 0.5,
        // height 0.4 and y 1 - 0.2 - 0.4 = 0.4. The anchors then span (0.25,0.4) to (0.75,0.8).
        relativeRect.y = 1F - childOffsetFromTop / parentRect.height - relativeRect.height;

        return relativeRect;
    }
    
}
