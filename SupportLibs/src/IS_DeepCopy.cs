/*
 * Global deep-copy helpers for arrays of data values (udsBool, udsIndVoltage, lr maps...): Repeat
 * builds an array of independent copies of one template, DeepCopy works like Array.Copy but stores
 * a deep copy (ObjectExtensions.Copy) of each element, so the source array stays untouched.
 */

/// <summary>
/// 生成 count 个模板值的深拷贝组成的数组
/// </summary>
public static class ClassDeepRepeat
{
    public static T[] Repeat<T>(T value, int count)
    {
        var array = new T[count];
        for (int i = 0; i < count; i++)
        {
            array[i] = value.Copy();
        }
        return array;
    }
}

/// <summary>
/// 同 Array.Copy，但每个元素保存为源元素的深拷贝
/// </summary>
public static class ClassArrayDeepCopy
{
    public static void DeepCopy<T>(T[] src, T[] dst, int length)
    {
        DeepCopy(src, 0, dst, 0, length);
    }

    public static void DeepCopy<T>(T[] src, int srcIndex, T[] dst, int dstIndex, int length)
    {
        for (int i = 0; i < length; i++)
        {
            dst[dstIndex + i] = src[srcIndex + i].Copy();
        }
    }
}
