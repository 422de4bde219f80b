/*
 * Turns an object into a byte array with BinaryFormatter and back again. The object's type must be
 * marked Serializable, as UserInfoModel is.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Solredex.CC.DigitalHelper
{
    /// <summary>
    /// 对象的二进制序列化
    /// </summary>
    public static class P2PHelper
    {
        public static byte[] GetBinaryFormatData(object obj)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public static object RetrieveObject(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
