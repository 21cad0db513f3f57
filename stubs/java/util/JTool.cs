// Stand-in for the framework's java.util.JTool: Java-style multi-dimensional array creation.
using System;

namespace java.util
{
    public static class JTool
    {
        // Like Java's `new X[d0][d1]...`: T is a jagged array type (e.g. int[][]) and every level
        // named in dims is allocated; deeper levels are left null. MakeArray<int[][][]>(5, 0)
        // gives five empty int[][] arrays.
        public static T MakeArray<T>(params int[] dims) where T : class
        {
            return (T)(object)Make(typeof(T), dims, 0);
        }

        private static Array Make(Type arrayType, int[] dims, int level)
        {
            Type elementType = arrayType.GetElementType();
            Array array = Array.CreateInstance(elementType, dims[level]);
            if (elementType.IsArray && level + 1 < dims.Length)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Make(elementType, dims, level + 1), i);
                }
            }
            return array;
        }
    }
}
