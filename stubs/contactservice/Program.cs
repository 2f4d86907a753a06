// Stand-in for the vendor's contact service, https://api.vendor.example/CRM/Contact: a small HTTPS
// server on 127.0.0.1 that Debug Tools reaches through http_proxy=http://127.0.0.1:PORT/, which
// opens each connection with CONNECT; it answers as api.vendor.example with its own self-signed
// certificate (ContactService.pfx beside it, ContactService.crt to trust) and refuses plain http.
// It reads the posted payload in the order ContactForm writes it, stores the message and its
// attachments in a folder of their own under FOLDER, and answers "OK" with its quotes; a payload it
// can't read gets 400 and the reason. Usage: ContactService PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;

static class Program
{
    static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        var certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ContactService.pfx"), "");
        listener.Start();
        Console.WriteLine("Contact service listening on 127.0.0.1:{0}, storing in {1}.", args[0], args[1]);
        while (true)
            using (TcpClient client = listener.AcceptTcpClient())
                try
                {
                    using (Stream stream = Tunnel(client.GetStream(), certificate))
                        if (stream != null)
                            Serve(stream, args[1]);
                }
                catch (IOException ex)
                {
                    // A client that refuses the certificate or drops the connection.
                    Console.WriteLine("Connection failed: " + ex.Message);
                }
    }

    // Answers the proxy's CONNECT and speaks TLS on the tunnel; any other request gets 403 and null.
    static Stream Tunnel(NetworkStream stream, X509Certificate certificate)
    {
        bool connect = ReadLine(stream).StartsWith("CONNECT ");
        while (ReadLine(stream).Length > 0) { }
        Write(stream, connect ? "HTTP/1.1 200 Connection established\r\n\r\n"
            : "HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
        if (!connect)
            return null;
        var tls = new SslStream(stream);
        tls.AuthenticateAsServer(certificate);
        return tls;
    }

    static void Serve(Stream stream, string folder)
    {
        int length = 0;
        string line;
        while ((line = ReadLine(stream)).Length > 0)
        {
            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                length = int.Parse(line.Substring(15).Trim());
            else if (line.StartsWith("Expect: 100-continue", StringComparison.OrdinalIgnoreCase))
                Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
        }
        var body = new byte[length];
        for (int read = 0; read < length; )
            read += stream.Read(body, read, length - read);
        string status = "200 OK", reply = "\"OK\"";
        try
        {
            Store(body, folder);
        }
        catch (Exception ex)
        {
            status = "400 Bad Request";
            reply = "Can not read the message: " + ex.Message;
        }
        Write(stream, string.Format("HTTP/1.1 {0}\r\nContent-Type: application/json\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n{2}",
            status, Encoding.UTF8.GetByteCount(reply), reply));
    }

    static void Store(byte[] body, string folder)
    {
        var reader = new BinaryReader(new MemoryStream(body));
        if (reader.ReadInt32() != 1)
            throw new InvalidDataException("unknown payload version");
        var message = new StringBuilder();
        foreach (string field in new[] { "Email", "Subject", "Name", "Phone", "Order", "Message" })
            message.AppendFormat("{0}: {1}\n", field, reader.ReadString());
        int count = reader.ReadInt32();
        var files = new string[count];
        var data = new byte[count][];
        for (int i = 0; i < count; i++)
        {
            files[i] = Path.GetFileName(reader.ReadString());
            int size = reader.ReadInt32();
            data[i] = reader.ReadBytes(size);
            if (data[i].Length != size)
                throw new EndOfStreamException();
        }
        if (reader.BaseStream.Position != body.Length)
            throw new InvalidDataException("unexpected data after the attachments");
        string dir = Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "message.txt"), message.ToString());
        for (int i = 0; i < count; i++)
            File.WriteAllBytes(Path.Combine(dir, files[i]), data[i]);
        Console.WriteLine("Stored a message with {0} attachment(s) in {1}.", count, dir);
    }

    static string ReadLine(Stream stream)
    {
        var line = new StringBuilder();
        for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
            if (b != '\r')
                line.Append((char)b);
        return line.ToString();
    }

    static void Write(Stream stream, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
    }
}
