// Stand-in for SQL Server, handing on to MariaDB: listens for TDS clients on 127.0.0.1.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Defaults to port 14330, not SQL Server's usual 1433, and binds to loopback only.
            int port = 14330;
            string mysql = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--mysql") mysql = args[i + 1];
            }
            if (mysql == null)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn --port 14330 --mysql \"Server=127.0.0.1;Port=3307;User ID=root;Password=\"");
                return 2;
            }
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start(512);
            Console.WriteLine($"listening on 127.0.0.1:{port}");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(() => new Session(client, mysql).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
