// Stand-in for the vendor's contact service, http://api.vendor.example/CRM/Contact: a small HTTP
// server on 127.0.0.1 that Debug Tools reaches through http_proxy=http://127.0.0.1:PORT/. It reads
// the posted payload in the order ContactForm writes it, stores the message and its attachments in
// a folder of their own under FOLDER, and answers "OK" with its quotes; a payload it can't read gets
// 400 and the reason. Usage: ContactService PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

static class Program
{
    static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("Contact service listening on 127.0.0.1:{0}, storing in {1}.", args[0], args[1]);
        while (true)
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
                Serve(stream, args[1]);
    }

    static void Serve(NetworkStream stream, string folder)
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
