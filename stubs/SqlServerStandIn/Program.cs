// SQL Server stand-in (not SQL Server): a small TDS 7.4 server on 127.0.0.1 for the tests and for
// trying the data access code here, where SQL Server can't be had. It speaks the part of TDS that
// Mono's SqlClient uses: PRELOGIN (no encryption), LOGIN7, SQL batches and RPC requests
// (sp_executesql and named stored procedures), and hands every statement to SQLite through
// Mono.Data.Sqlite on the database file it is given. CREATE PROCEDURE is kept by the stand-in
// itself (in a table of that file), and a call runs the procedure's body with its named parameters.
//   mono SqlServerStandIn.exe <port> <database-file>
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string connectionString = "Data Source=" + args[1];
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1,{0}", port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread session = new Thread(() => new Session(client, connectionString).Run());
                session.IsBackground = true;
                session.Start();
            }
        }
    }
}
