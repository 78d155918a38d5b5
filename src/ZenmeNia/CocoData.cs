namespace ZenmeNia
{
    /// <summary>The framework's shorthands on plain data.</summary>
    public static class CocoData
    {
        /// <summary>An array of the length with every element set to the value.</summary>
        public static T[] CreateArray<T>(int length, T value)
        {
            var array = new T[length];
            for (int i = 0; i < length; i++)
            {
                array[i] = value;
            }
            return array;
        }
    }
}
