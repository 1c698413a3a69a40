using System.IO;
using System.Text;

namespace Welderix.Util
{
    /// <summary>
    /// Writes the save string to a stream and reads it back: a length-prefixed UTF-8 string. The
    /// stream is left open for the caller to close.
    /// </summary>
    public class GameFormatter
    {
        public void Serialize(Stream stream, object graph)
        {
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true);
            writer.Write((string)graph);
            writer.Flush();
        }

        public object Deserialize(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true);
            return reader.ReadString();
        }
    }
}
