namespace PrineNex.Common.Utils
{
    /// <summary>
    /// Extension forms of the <see cref="BinaryUtils"/> serialization and compression methods.
    /// </summary>
    public static class BinaryUtilsExtension
    {
        public static byte[] SerializeObject(this object obj)
        {
            return BinaryUtils.SerializeObject(obj);
        }

        public static byte[] SerializeObject(this object obj, Serializer serializer)
        {
            return BinaryUtils.SerializeObject(obj, serializer);
        }

        public static T DeserializeObject<T>(this byte[] serializeData)
        {
            return BinaryUtils.DeserializeObject<T>(serializeData);
        }

        public static T DeserializeObject<T>(this byte[] serializeData, Serializer serializer)
        {
            return BinaryUtils.DeserializeObject<T>(serializeData, serializer);
        }

        public static byte[] CompressArray(this byte[] arr)
        {
            return BinaryUtils.CompressArray(arr);
        }

        public static byte[] DecompressArray(this byte[] arr)
        {
            return BinaryUtils.DecompressArray(arr);
        }
    }
}
