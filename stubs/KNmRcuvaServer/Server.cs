// Stand-in for the Kactus application server: the net.tcp transport that NetTcpBinding(SecurityMode.None)
// speaks (.NET Message Framing records carrying binary-encoded SOAP messages), one session a connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using KNmRcuvaBD.ServiceReference;

namespace KNmRcuvaServer
{
    public class Server
    {
        const string Ns = "http://kactus";
        readonly TcpListener listener;
        readonly int idleSeconds;
        readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();

        Server(int port, int idleSeconds)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.idleSeconds = idleSeconds;
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public static Server Start(int port, int idleSeconds)
        {
            Server server = new Server(port, idleSeconds);
            server.listener.Start();
            new Thread(server.Accept) { IsBackground = true }.Start();
            return server;
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            MessageEncoder encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
            BufferManager buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
            Service service = new Service(providers);
            try
            {
                client.ReceiveTimeout = idleSeconds * 1000;
                NetworkStream stream = client.GetStream();
                while (true)
                {
                    switch (stream.ReadByte())
                    {
                        // A version record's two bytes are read and dropped, whereas a WCF
                        // listener checks them and answers an unsupported version with a fault
                        // record, which this stub never sends.
                        case 0x00: Read(stream, 2); break;
                        // Mode and known-encoding records are skipped without looking at their
                        // value, while a WCF listener rejects a mode or encoding it does not
                        // support.
                        case 0x01: case 0x03: Read(stream, 1); break;
                        // The via is read and ignored, so any path after host:port reaches this
                        // one service, unlike a WCF host, which faults a via that has no endpoint.
                        case 0x02: Read(stream, ReadSize(stream)); break;
                        case 0x0C: stream.WriteByte(0x0B); break;
                        case 0x06:
                            Message request = encoder.ReadMessage(new ArraySegment<byte>(Read(stream, ReadSize(stream))), buffers, "application/soap+msbinsession1");
                            ArraySegment<byte> reply = encoder.WriteMessage(Dispatch(service, request), int.MaxValue, buffers);
                            stream.WriteByte(0x06);
                            WriteSize(stream, reply.Count);
                            stream.Write(reply.Array, reply.Offset, reply.Count);
                            break;
                        case 0x07: stream.WriteByte(0x07); return;
                        default: return;
                    }
                }
            }
            catch (IOException) { }
            finally { client.Close(); }
        }

        static byte[] Read(Stream stream, int count)
        {
            byte[] bytes = new byte[count];
            stream.ReadExactly(bytes, 0, count);
            return bytes;
        }

        static int ReadSize(Stream stream)
        {
            int size = 0;
            for (int shift = 0; ; shift += 7)
            {
                int b = stream.ReadByte();
                if (b < 0) throw new EndOfStreamException();
                size |= (b & 0x7F) << shift;
                if (b < 0x80) return size;
            }
        }

        static void WriteSize(Stream stream, int size)
        {
            for (; size >= 0x80; size >>= 7) stream.WriteByte((byte)(size | 0x80));
            stream.WriteByte((byte)size);
        }

        static Message Dispatch(Service service, Message request)
        {
            string action = request.Headers.Action;
            MethodInfo method = typeof(IKNmRcuvaWCF).GetMethod(action.Substring(action.LastIndexOf('/') + 1));
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            Message reply;
            try
            {
                if (method.Name != "ProgramLogin" && !service.LoggedIn) throw new InvalidOperationException("Sesion no iniciada");
                XmlDictionaryReader reader = request.GetReaderAtBodyContents();
                reader.ReadStartElement(method.Name, Ns);
                foreach (ParameterInfo p in parameters)
                    if (!p.IsOut) args[p.Position] = Serializer(p.ParameterType, p.Name).ReadObject(reader);
                object result = method.Invoke(service, args);
                reply = Message.CreateMessage(request.Version, action + "Response", new Body(method, result, args));
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException) e = e.InnerException;
                // Every exception's own message goes into the fault, while a WCF service with
                // default settings hides the text of exceptions other than FaultException.
                reply = Message.CreateMessage(request.Version, new FaultCode("Sender"), e.Message, "http://www.w3.org/2005/08/addressing/soap/fault");
            }
            reply.Headers.RelatesTo = request.Headers.MessageId;
            return reply;
        }

        static DataContractSerializer Serializer(Type type, string name)
        {
            return new DataContractSerializer(type.IsByRef ? type.GetElementType() : type, name, Ns, new[] { typeof(object[]) });
        }

        // <OpResponse> holding <OpResult> (unless void), then each ref and out parameter in order.
        class Body : BodyWriter
        {
            readonly MethodInfo method;
            readonly object result;
            readonly object[] args;

            public Body(MethodInfo method, object result, object[] args) : base(true)
            {
                this.method = method;
                this.result = result;
                this.args = args;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(method.Name + "Response", Ns);
                if (method.ReturnType != typeof(void)) Serializer(method.ReturnType, method.Name + "Result").WriteObject(writer, result);
                foreach (ParameterInfo p in method.GetParameters())
                    if (p.ParameterType.IsByRef) Serializer(p.ParameterType, p.Name).WriteObject(writer, args[p.Position]);
                writer.WriteEndElement();
            }
        }
    }
}
