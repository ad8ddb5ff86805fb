/*
 * Builds and edits a Face as a fluent builder. Replace or CreateFace sets the face, AddItem,
 * ChangeColor and ChangeBodyColor change it, and Finish fixes the parts' drawing order and returns
 * it. Body and parts are UI Image objects whose anchors come from sprite rects, so they scale with
 * the face's RectTransform. Save and Deserialize turn a face into a code of five numbers and back,
 * matching parts by their index in ItemManager's lists.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace LanneLin {
    public class FaceFactory {
        /// <summary>
        /// The face every call acts on. Replace or CreateFace must run first, because AddItem,
        /// ChangeBodyColor and Finish read it without a null check.
        /// </summary>
        private Face _face;

        public FaceFactory Replace(Face face) {
            _face = face;
            return this;
        }

        /// <summary>
        /// With the face flag set, the FaceItem's Face sprite is used and the pivot moves to bottom
        /// centre. Otherwise the Figure sprite is used. index becomes ItemIndex.
        /// </summary>
        public FaceFactory CreateFace(FaceItem faceItem, Boolean face, Int32 index) {
            _face = new GameObject("Face", typeof(Face), typeof(RectTransform), typeof(AspectRatioFitter))
                .GetComponent<Face>();

            if (face) {
                (_face.transform as RectTransform).pivot = new Vector2(0.5f, 0);
            }

            _face.ItemIndex = index;
            _face.Item = faceItem;
            _face.IsFace = face;

            CreateFaceSprite();
            return this;
        }

        /// <summary>
        /// Rebuilds the body Image under the face. Parts hang under Root, so destroying the old
        /// Root also removes them, and callers must add parts again afterwards, as ChangeBodyColor
        /// does.
        /// </summary>
        private void CreateFaceSprite() {
            if (_face.Root) {
                UnityEngine.Object.Destroy(_face.Root.gameObject);
            }

            FaceItem faceItem = _face.Item;
            ItemDesc itemDesc = _face.IsFace ? faceItem.Face : faceItem.Figure;
            _face.FaceRect = itemDesc.SpriteInfo.ItemRect;

            // The body is laid out against its own rect, so CreateItem gives it anchors (0,0) to
            // (1,1) and it fills the face.
            RectTransform faceItemRect = CreateItem(itemDesc.SpriteInfo.ItemRect, itemDesc.SpriteInfo);
            faceItemRect.SetParent(_face.transform, false);
            _face.Root = faceItemRect;
            AspectRatioFitter aspectRatioFitter = _face.GetComponent<AspectRatioFitter>();
            aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            // Keeps the body's proportions inside the parent; for example, a 400 by 600 rect gives
            // 0.667.
            aspectRatioFitter.aspectRatio = itemDesc.SpriteInfo.ItemRect.width / itemDesc.SpriteInfo.ItemRect.height;
        }

        /// <summary>
        /// Sorting is needed after every build because AddItem appends each new part as Root's last
        /// child.
        /// </summary>
        public Face Finish() {
            SortItems();
            return _face;
        }

        /// <summary>
        /// Each SetSiblingIndex moves one part and shifts the rest, so a later call can displace an
        /// earlier one and Eyes, set last, win any clash. All four slots must be filled, because
        /// SetIndex dereferences each one.
        /// </summary>
        private void SortItems() {
            SetIndex(_face.Eyebrows);
            SetIndex(_face.Nose);
            SetIndex(_face.Lips);
            SetIndex(_face.Eyes);
        }

        /// <summary>
        /// DrawOrder comes from the variant of the item that the face uses.
        /// </summary>
        private void SetIndex(Face.PartInfo partInfo) {
            partInfo.transform.SetSiblingIndex(partInfo.item.Items[_face.ItemIndex].SpriteInfo.DrawOrder);
        }

        /// <summary>
        /// Tints with a palette entry. An index past PossibleColors yields default(Color). Any
        /// existing mask child is replaced. Like the Color overload, it records the colour in
        /// partInfo.Color.
        /// </summary>
        public FaceFactory ChangeColor(FaceParts slot, Int32 colorIndex) {
            if (_face == null) {
                return this;
            }

            Face.PartInfo partInfo;
            switch (slot) {
                case FaceParts.Nose:
                    partInfo = _face.Nose;
                    break;
                case FaceParts.Eyes:
                    partInfo = _face.Eyes;
                    break;
                case FaceParts.Lips:
                    partInfo = _face.Lips;
                    break;
                case FaceParts.Eyebrows:
                    partInfo = _face.Eyebrows;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("slot", slot, null);
            }
            // A null slot is skipped.
            if (partInfo == null) {
                return this;
            }

            ItemDesc itemDesc = partInfo.item.Items[_face.ItemIndex];
            ItemMask itemMask = itemDesc.ItemMask;
            // Parts whose variant has no mask sprite cannot be tinted and are left unchanged.
            if (itemMask.SpriteInfo.Sprite == null) {
                return this;
            }

            // The mask is anchored against the part's rect, so a mask with the same rect covers
            // the whole part.
            RectTransform rt = CreateItem(itemDesc.SpriteInfo.ItemRect, itemMask.SpriteInfo);
            Image image = rt.GetComponent<Image>();
            // A negative index also gives default(Color).
            image.color = itemMask.PossibleColors.ElementAtOrDefault(colorIndex);
            partInfo.transform.transform.RemoveChildren();
            rt.SetParent(partInfo.transform.transform, false);
            partInfo.Color = image.color;
            return this;
        }

        /// <summary>
        /// Sets an exact colour. Unlike the palette overload, it keeps an existing first child and
        /// recolours it, creating a mask only for an untinted part, so repeated calls add no
        /// children.
        /// </summary>
        public FaceFactory ChangeColor(FaceParts slot, Color color) {
            if (_face == null) {
                return this;
            }

            Face.PartInfo partInfo;
            switch (slot) {
                case FaceParts.Nose:
                    partInfo = _face.Nose;
                    break;
                case FaceParts.Eyes:
                    partInfo = _face.Eyes;
                    break;
                case FaceParts.Lips:
                    partInfo = _face.Lips;
                    break;
                case FaceParts.Eyebrows:
                    partInfo = _face.Eyebrows;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("slot", slot, null);
            }
            if (partInfo == null) {
                return this;
            }

            ItemDesc itemDesc = partInfo.item.Items[_face.ItemIndex];
            ItemMask itemMask = itemDesc.ItemMask;
            if (itemMask.SpriteInfo.Sprite == null) {
                return this;
            }

            RectTransform rt;
            // Any first child is treated as the mask Image added by an earlier tint.
            if (partInfo.transform.childCount > 0) {
                rt = partInfo.transform.GetChild(0) as RectTransform;
            }
            else {
                rt = CreateItem(itemDesc.SpriteInfo.ItemRect, itemMask.SpriteInfo);
                rt.SetParent(partInfo.transform.transform, false);
            }

            Image image = rt.GetComponent<Image>();
            image.color = color;
            partInfo.Color = color;
            return this;
        }

        /// <summary>
        /// Switches the body to another FaceItem and variant. Rebuilding the body destroys the old
        /// parts along with the old Root, so the same four items are added again at the new
        /// variant, and AddItem carries the eye tint over. It does not call Finish.
        /// </summary>
        public FaceFactory ChangeBodyColor(FaceItem faceItem, Int32 newColor) {
            _face.Item = faceItem;
            _face.ItemIndex = newColor;
            CreateFaceSprite();
            return AddItem(_face.Eyes.item, FaceParts.Eyes)
                .AddItem(_face.Eyebrows.item, FaceParts.Eyebrows)
                .AddItem(_face.Nose.item, FaceParts.Nose)
                .AddItem(_face.Lips.item, FaceParts.Lips);
        }

        public FaceFactory AddItem(Item item, FaceParts slot) {
            // Parts are anchored against FaceRect, so the body must exist first, and the item
            // needs a variant at ItemIndex.
            RectTransform partRectTransform = CreateItem(_face.FaceRect, item.Items[_face.ItemIndex].SpriteInfo);
            var partInfo = new Face.PartInfo() {
                transform = partRectTransform,
                item = item,
            };

            // In a filled slot, the old object is destroyed and its PartInfo replaced. Slots other
            // than Eyes lose any tint.
            switch (slot) {
                case FaceParts.Nose:
                    if (_face.Nose != null) {
                        UnityEngine.Object.Destroy(_face.Nose.transform.gameObject);
                    }

                    _face.Nose = partInfo;
                    break;
                case FaceParts.Eyes:
                    if (_face.Eyes != null) {
                        UnityEngine.Object.Destroy(_face.Eyes.transform.gameObject);
                        // Only Eyes carry their previous colour into the new part.
                        if (_face.Eyes.Color.HasValue) {
                            partInfo.Color = _face.Eyes.Color;
                        }
                    }

                    _face.Eyes = partInfo;
                    break;
                case FaceParts.Lips:
                    if (_face.Lips != null) {
                        UnityEngine.Object.Destroy(_face.Lips.transform.gameObject);
                    }

                    _face.Lips = partInfo;
                    break;
                case FaceParts.Eyebrows:
                    if (_face.Eyebrows != null) {
                        UnityEngine.Object.Destroy(_face.Eyebrows.transform.gameObject);
                    }

                    _face.Eyebrows = partInfo;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("No slot" + slot);
            }

            partRectTransform.SetParent(_face.Root, false);
            // The tint is applied after parenting. The fresh part has no children, so the Color
            // overload creates a new mask for it.
            if (partInfo.Color != null) {
                ChangeColor(slot, partInfo.Color.Value);
            }

            return this;
        }

        /// <summary>
        /// Creates an Image stretched between its anchors with sizeDelta zero, so it scales with
        /// its parent. Rect y values are flipped to measure from the top: a parent of (0,0,100,200)
        /// and an item spanning x 20 to 60 and y 30 to 80 give anchorMin (0.2, 0.6) and anchorMax
        /// (0.6, 0.85). The sprite must be set, because its name is read.
        /// </summary>
        private RectTransform CreateItem(Rect parentRect, SpriteInfo spriteInfo) {
            RectTransform itemRectTransform = new GameObject("Items", typeof(RectTransform), typeof(Image))
                .GetComponent<RectTransform>();
            itemRectTransform.sizeDelta = Vector2.zero;
            itemRectTransform.localPosition = Vector3.zero;
            itemRectTransform.anchorMin = new Vector2((spriteInfo.ItemRect.xMin - parentRect.xMin) / parentRect.width,
                (parentRect.height - spriteInfo.ItemRect.yMax + parentRect.yMin) / parentRect.height);
            itemRectTransform.anchorMax = new Vector2((spriteInfo.ItemRect.xMax - parentRect.xMin) / parentRect.width,
                (parentRect.height - spriteInfo.ItemRect.yMin + parentRect.yMin) / parentRect.height);
            Image image = itemRectTransform.GetComponent<Image>();
            image.sprite = spriteInfo.Sprite;
            image.name = spriteInfo.Sprite.name;
            return itemRectTransform;
        }

        /// <summary>
        /// Identifies each part by comparing the sprite on its Image with every list item's sprite
        /// at variant i; a part with no match gives -1. Values are written as nose, eyebrows, eyes,
        /// lips, variant, each after a space, so nose 2, eyebrows 0, eyes 1 and lips 3 at variant 1
        /// give " 2 0 1 3 1".
        /// </summary>
        public static String Save(Face face, ItemManager itemManager) {
            Int32 i = face.ItemIndex;
            Int32 nose = itemManager.Nose.FindIndex(x => x.Items[i].SpriteInfo.Sprite == face.Nose.transform.GetComponent<Image>().sprite);
            Int32 eyebrows = itemManager.Eyebrows.FindIndex(x => x.Items[i].SpriteInfo.Sprite == face.Eyebrows.transform.GetComponent<Image>().sprite);
            Int32 eyes = itemManager.Eyes.FindIndex(x => x.Items[i].SpriteInfo.Sprite == face.Eyes.transform.GetComponent<Image>().sprite);
            Int32 lips = itemManager.Lips.FindIndex(x => x.Items[i].SpriteInfo.Sprite == face.Lips.transform.GetComponent<Image>().sprite);

            var values = new [] {nose, eyebrows, eyes, lips, i};
            return values.Aggregate(String.Empty, (s, value) => {
                s += " " + value;
                return s;
            });
        }

        public static Face Deserialize(String serialized, ItemManager itemManager, Boolean face) {
            // Empty entries from the leading space are dropped. A token that does not parse, or a
            // negative number, becomes -1 and is filtered out, so a -1 from Save leaves four
            // values and the string is rejected.
            Int32[] parts = serialized.Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => {
                    Int32 partIndex = 0;
                    if (Int32.TryParse(x, out partIndex)) {
                        return partIndex;
                    }

                    return -1;
                })
                .Where(x => x >= 0)
                .ToArray();

            // parts[4] serves as both the FaceItem index and the variant index. A part index past
            // its list, e.g. after the list shrank, rejects the string too, as no face can be
            // built without all four parts.
            if (parts.Length == 5 && parts[0] < itemManager.Nose.Count && parts[1] < itemManager.Eyebrows.Count
                && parts[2] < itemManager.Eyes.Count && parts[3] < itemManager.Lips.Count) {
                FaceFactory factory = new FaceFactory();
                Int32 index = parts[4];
                // The face flag passed in, not the string, decides between face and figure
                // sprites.
                factory.CreateFace(itemManager.Face[index], face, index);
                Int32 nose = parts[0];
                if (nose >= 0 && nose < itemManager.Nose.Count) {
                    factory.AddItem(itemManager.Nose[nose], FaceParts.Nose);
                }
                Int32 eyebrows = parts[1];
                if (eyebrows >= 0 && eyebrows < itemManager.Eyebrows.Count) {
                    factory.AddItem(itemManager.Eyebrows[eyebrows], FaceParts.Eyebrows);
                }
                Int32 eyes = parts[2];
                if (eyes >= 0 && eyes < itemManager.Eyes.Count) {
                    factory.AddItem(itemManager.Eyes[eyes], FaceParts.Eyes);
                }
                Int32 lips = parts[3];
                if (lips >= 0 && lips < itemManager.Lips.Count) {
                    factory.AddItem(itemManager.Lips[lips], FaceParts.Lips);
                }
                else {
                    Debug.LogWarningFormat("Incorrect lip index: {0} max is {1}", lips, itemManager.Lips.Count);
                }
                return factory.Finish();
            }

            Debug.LogWarning("Incorrect data for deserialization");
            return null;
        }
    }
}
