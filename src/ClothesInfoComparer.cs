/*
 * Treats two ClothesInfo values as equal when their DataId matches, so garments with different ids
 * but the same data count as duplicates.
 */
using System.Collections.Generic;
using Protocol;

public class ClothesInfoComparer : IEqualityComparer<ClothesInfo>
{
    public bool Equals(ClothesInfo x, ClothesInfo y)
    {
        return x.DataId.Equals(y.DataId);
    }

    public int GetHashCode(ClothesInfo obj)
    {
        return obj.DataId.GetHashCode();
    }
}
