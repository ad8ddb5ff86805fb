/*
 * Turns SpriteData into Unity sprites and UI images. CreateSprite loads the atlas texture through
 * AssetService, flips the stored rectangle into Unity's bottom-up texture coordinates with
 * SpriteRect, and caches the result by data Id. CreateImage wraps that sprite in an Image sized by
 * an AspectRatioFitter. The string overload instead loads a ready-made sprite asset by path.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public static class SpriteDataExtensions
{
    /// <summary>
    /// Static, so it is shared by all calls; keyed by SpriteData.Id, so data objects with the same
    /// Id share one sprite.
    /// </summary>
    private static Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();

    public static string Path(this SpriteData spriteData)
    {
        if (spriteData == null)
            return string.Empty;

        return spriteData.Atlas;
    }

    public static Rect SpriteRect(this SpriteData spriteData,float atlasHeight)
    {
        Rect rect = new Rect(spriteData.Rect);
        // Flips y from a top-left origin. For example, atlas height 512, y 10 and height 50 give
        // 512 - 10 - 50 = 452.
        rect.y = atlasHeight - rect.y - rect.height;
        return rect;
    }

    public static Sprite CreateSprite(this SpriteData spriteData)
    {
        if (spriteData == null)
        {
            Debug.LogWarningFormat("Sprite data is null");
            return null;
        }

        Sprite sprite = null;

        // A cache hit skips the atlas lookup.
        if (spriteCache.TryGetValue(spriteData.Id, out sprite))
            return sprite;

        string atlas = spriteData.Path();
        AssetService assetService = Registry.GetService<AssetService>();
        Texture2D atlasTexture = assetService.ResolveAsset<Texture2D>(atlas);

        if (atlasTexture == null) // Every SpriteData must use texture atlas
        {
            Debug.LogError("No atlas at " + atlas + ". SpriteDataId = " + spriteData.Id);
            return null;
        }

        var unityRect = spriteData.SpriteRect(atlasTexture.height);
        // The pivot is at the centre (0.5, 0.5), with 100 pixels per unit.
        sprite = Sprite.Create(atlasTexture, unityRect, Vector2.one / 2, 100);
        spriteCache.Add(spriteData.Id, sprite);
        return sprite;
    }

    public static GameObject CreateImage(this SpriteData spriteData)
    {
        if (spriteData == null)
        {
            // Null data still yields an object, so callers can parent it without a null check.
            return new GameObject("No sprite data");
        }

        Sprite sprite = CreateSprite(spriteData);
        GameObject obj = new GameObject("Sprite");
        obj.GetOrAddRectTransform();
        Image image = obj.GetOrAddComponent<Image>();
        image.sprite = sprite;
        AspectRatioFitter fitter = obj.GetOrAddComponent<AspectRatioFitter>();
        // A zero-sized rect gives 0/0 = NaN, which is replaced by 1 below.
        float aspect = spriteData.Rect.width / spriteData.Rect.height;

        if (float.IsNaN(aspect))
        {
            aspect = 1;
            Debug.LogError("Aspect is Nan");
        }

        fitter.aspectRatio = aspect;
        fitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;

        return obj;
    }

    public static Sprite CreateSprite(this string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError("Sprite Data is null");
            return null;
        }

        AssetService assetService = Registry.GetService<AssetService>();
        return assetService.ResolveAsset<Sprite>(path);
    }
}
