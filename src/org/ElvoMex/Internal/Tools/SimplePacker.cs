/*
 * Converts protobuf messages to and from binary wire bytes, with one reusable parser per unpacker.
 */
using Google.Protobuf;

namespace org.ElvoMex.Internal.Tools
{
    public class SimplePacker<T> where T : IMessage<T>
    {
        public byte[] Pack(T message)
        {
            return message.ToByteArray();
        }
    }

    public class SimpleUnPacker<T> where T : IMessage<T>, new()
    {
        private readonly MessageParser<T> _parser = new MessageParser<T>(() => new T());

        public T UnPack(byte[] data)
        {
            // Malformed bytes throw InvalidProtocolBufferException, which ClientRequester.OnData
            // catches.
            return _parser.ParseFrom(data);
        }
    }
}
