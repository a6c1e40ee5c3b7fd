// SQL Server stand-in (not SQL Server): one client connection, from PRELOGIN to its last request;
// the statements run on SQLite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    internal class Session
    {
        private const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        private const ushort SelectCommand = 0xC1;
        private const int PacketSize = 4096;
        // SQL_Latin1_General_CP1_CI_AS
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly TcpClient client;
        private readonly string connectionString;
        private NetworkStream stream;
        private SqliteConnection database;

        public Session(TcpClient client, string connectionString)
        {
            this.client = client;
            this.connectionString = connectionString;
        }

        public void Run()
        {
            using (client)
            using (database = new SqliteConnection(connectionString))
            {
                database.Open();
                // Stored procedures live in this table of the SQLite file, not in a system
                // catalog. Names compare case-insensitively, and creating an existing name fails
                // on the primary key instead of giving SQL Server's own error.
                Run("CREATE TABLE IF NOT EXISTS procedures (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT)");
                stream = client.GetStream();
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    TokenWriter response = new TokenWriter();
                    switch (type)
                    {
                        case 0x12: PreLogin(response); break;
                        case 0x10: Login(message, response); break;
                        case 0x01: Batch(message, response); break;
                        case 0x03: Rpc(message, response); break;
                        case 0x06: response.Done(Done, DoneAttention, 0, 0); break;
                        // An unknown packet type ends the session and closes the connection
                        // without any error token.
                        default: return;
                    }
                    Send(response.ToArray());
                }
            }
        }

        // Packets ------------------------------------------------------------

        private byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(header))
                    return null;
                type = header[0];
                byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(data))
                    return null;
                message.Write(data, 0, data.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private bool ReadFully(byte[] buffer)
        {
            for (int read = 0, count; read < buffer.Length; read += count)
            {
                count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0)
                    return false;
            }
            return true;
        }

        private void Send(byte[] message)
        {
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, message.Length - offset);
                bool last = offset + length == message.Length;
                byte[] header = { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 };
                stream.Write(header, 0, 8);
                stream.Write(message, offset, length);
                offset += length;
            } while (offset < message.Length);
        }

        // Login --------------------------------------------------------------

        private void PreLogin(TokenWriter response)
        {
            // Options: version, encryption (2: not supported), instance (0: matches), thread id, MARS.
            byte[][] options = { new byte[] { 14, 0, 0x0C, 0xA6, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                response.Write(new[] { (byte)i, (byte)(offset >> 8), (byte)offset, (byte)0, (byte)options[i].Length });
                offset += options[i].Length;
            }
            response.Write((byte)0xFF);
            foreach (byte[] option in options)
                response.Write(option);
        }

        private void Login(byte[] message, TokenWriter response)
        {
            string databaseName = Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, 68), 2 * BitConverter.ToUInt16(message, 70));
            // The database name from LOGIN7 is only echoed back; every database name runs against
            // the same SQLite file. No credentials are checked.
            response.EnvChange(1, UcsBytes(databaseName), UcsBytes("master"));
            response.EnvChange(7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
            // The packet size is always reported as 4096, whatever the client asked for.
            response.EnvChange(4, UcsBytes(PacketSize.ToString()), UcsBytes(PacketSize.ToString()));
            TokenWriter ack = new TokenWriter();
            ack.Write(new byte[] { 1, 0x74, 0x00, 0x00, 0x04 });
            ack.BVarChar("SQL Server stand-in");
            ack.Write(new byte[] { 14, 0, 0x0C, 0xA6 });
            response.Token(0xAD, ack.ToArray());
            // A client that asked for feature extensions gets an acknowledgement of none.
            if ((message[27] & 0x10) != 0)
                response.Write(new byte[] { 0xAE, 0xFF });
            response.Done(Done, 0, 0, 0);
        }

        private static byte[] UcsBytes(string value)
        {
            byte[] text = Encoding.Unicode.GetBytes(value);
            byte[] result = new byte[text.Length + 1];
            result[0] = (byte)value.Length;
            text.CopyTo(result, 1);
            return result;
        }

        // Requests -----------------------------------------------------------

        private void Batch(byte[] message, TokenWriter response)
        {
            int headers = BitConverter.ToInt32(message, 0);
            string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers);
            // Only a batch that is one whole CREATE PROCEDURE is recognised. The parameter
            // declarations are dropped, and only the body is stored.
            Match procedure = Regex.Match(sql, @"^\s*CREATE\s+PROC(EDURE)?\s+\[?(?:dbo\]?\.\[?)?(\w+)\]?(.*?)\bAS\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            if (procedure.Success)
            {
                sql = "INSERT INTO procedures (name, body) VALUES (@name, @body)";
                parameters.Add(new SqliteParameter("@name", procedure.Groups[2].Value));
                parameters.Add(new SqliteParameter("@body", procedure.Groups[4].Value));
            }
            Execute(sql, parameters, response, Done);
        }

        private void Rpc(byte[] message, TokenWriter response)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            reader.BaseStream.Position = reader.ReadInt32();
            ushort nameLength = reader.ReadUInt16();
            // A ProcID other than 10 is named "unknown" and then fails the lookup with error 2812,
            // where SQL Server would run that special procedure.
            string name = nameLength == 0xFFFF ? (reader.ReadUInt16() == 10 ? "sp_executesql" : "unknown") : new string(reader.ReadChars(nameLength));
            reader.ReadUInt16();
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                string parameterName = new string(reader.ReadChars(reader.ReadByte()));
                reader.ReadByte();
                parameters.Add(new SqliteParameter(parameterName, ReadValue(reader)));
            }

            string sql;
            if (name == "sp_executesql")
            {
                // @stmt, then the declaration of the parameters, then the parameters.
                sql = (string)parameters[0].Value;
                parameters.RemoveRange(0, 2);
            }
            else
            {
                sql = (string)Scalar("SELECT body FROM procedures WHERE name = @name", new SqliteParameter("@name", Regex.Replace(name, @"^(\[?dbo\]?\.)?\[?|\]$", "")));
                if (sql == null)
                {
                    response.Error(2812, "Could not find stored procedure '" + name + "'.");
                    response.Done(DoneProc, DoneError, 0, 0);
                    return;
                }
            }
            if (Execute(sql, parameters, response, DoneInProc))
            {
                response.Write((byte)0x79);
                // The return status is always 0, because the stored body cannot set one here.
                response.Write(0);
                response.Done(DoneProc, 0, 0, 0);
            }
        }

        /// <summary>
        /// Runs the statements and writes their result sets, then the closing done token of the
        /// request (or of the procedure, which closes with RETURNSTATUS and DONEPROC).
        /// </summary>
        private bool Execute(string sql, List<SqliteParameter> parameters, TokenWriter response, byte doneToken)
        {
            try
            {
                using (SqliteCommand command = new SqliteCommand(sql, database))
                {
                    command.Parameters.AddRange(parameters.ToArray());
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0)
                                ResultSet(reader, response, doneToken);
                        } while (reader.NextResult());
                        int affected = reader.RecordsAffected;
                        if (doneToken == Done)
                            response.Done(Done, affected < 0 ? (ushort)0 : DoneCount, 0, Math.Max(affected, 0));
                        else if (affected >= 0)
                            response.Done(DoneInProc, DoneCount | DoneMore, 0, affected);
                        return true;
                    }
                }
            }
            catch (Exception error)
            {
                // Every failure is reported as error 50000 with SQLite's message, not SQL Server's
                // error number for that failure.
                response.Error(50000, error.Message);
                response.Done(doneToken == Done ? Done : DoneProc, DoneError, 0, 0);
                return false;
            }
        }

        private void ResultSet(SqliteDataReader reader, TokenWriter response, byte doneToken)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            Column[] columns = new Column[reader.FieldCount];
            for (int i = 0; i < columns.Length; i++)
                columns[i] = new Column(reader.GetName(i), reader.GetDataTypeName(i), rows, i);

            response.Write((byte)0x81);
            response.Write((ushort)columns.Length);
            foreach (Column column in columns)
                column.WriteMetadata(response);
            foreach (object[] row in rows)
            {
                response.Write((byte)0xD1);
                for (int i = 0; i < columns.Length; i++)
                    columns[i].WriteValue(response, row[i]);
            }
            response.Done(doneToken, DoneCount | DoneMore, SelectCommand, rows.Count);
        }

        private object Scalar(string sql, SqliteParameter parameter)
        {
            using (SqliteCommand command = new SqliteCommand(sql, database))
            {
                command.Parameters.Add(parameter);
                return command.ExecuteScalar();
            }
        }

        private void Run(string sql)
        {
            using (SqliteCommand command = new SqliteCommand(sql, database))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// A parameter value of the types that the callers send: integers, bit, float,
        /// uniqueidentifier (kept as its text), character and binary data.
        /// </summary>
        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x24:
                    reader.ReadByte();
                    byte[] bytes = reader.ReadBytes(reader.ReadByte());
                    if (bytes.Length == 0)
                        return DBNull.Value;
                    if (type == 0x68)
                        return bytes[0] != 0;
                    if (type == 0x24)
                        return new Guid(bytes).ToString();
                    if (type == 0x6D)
                        return bytes.Length == 4 ? BitConverter.ToSingle(bytes, 0) : BitConverter.ToDouble(bytes, 0);
                    return bytes.Length == 1 ? bytes[0] : bytes.Length == 2 ? BitConverter.ToInt16(bytes, 0) : bytes.Length == 4 ? BitConverter.ToInt32(bytes, 0) : BitConverter.ToInt64(bytes, 0);
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    bool partLengthPrefixed = reader.ReadUInt16() == 0xFFFF;
                    if (type != 0xA5 && type != 0xAD)
                        reader.ReadBytes(5);
                    byte[] data = partLengthPrefixed ? ReadPartLengthPrefixed(reader) : ReadShortLengthPrefixed(reader);
                    if (data == null)
                        return DBNull.Value;
                    if (type == 0xE7 || type == 0xEF)
                        return Encoding.Unicode.GetString(data);
                    return type == 0xA7 || type == 0xAF ? (object)Encoding.GetEncoding(1252).GetString(data) : data;
                default:
                    throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
            }
        }

        private static byte[] ReadShortLengthPrefixed(BinaryReader reader)
        {
            ushort length = reader.ReadUInt16();
            return length == 0xFFFF ? null : reader.ReadBytes(length);
        }

        private static byte[] ReadPartLengthPrefixed(BinaryReader reader)
        {
            if (reader.ReadUInt64() == ulong.MaxValue)
                return null;
            MemoryStream data = new MemoryStream();
            for (int length = reader.ReadInt32(); length > 0; length = reader.ReadInt32())
                data.Write(reader.ReadBytes(length), 0, length);
            return data.ToArray();
        }
    }
}
