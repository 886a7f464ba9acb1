using System.Text;

namespace WorldBuilder.AssetManagment
{
    public static class AssetFileHandler
    {
        // The bytes as UTF-8 text, without a byte-order mark.
        public static string DecodeString(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        }
    }
}
