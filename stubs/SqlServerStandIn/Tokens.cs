// SQL Server stand-in (not SQL Server): the TDS tokens of its answers, and the columns of a result
// set with the types that the stand-in sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    internal class TokenWriter : BinaryWriter
    {
        public TokenWriter() : base(new MemoryStream(), Encoding.Unicode)
        {
        }

        public byte[] ToArray()
        {
            return ((MemoryStream)BaseStream).ToArray();
        }

        public void BVarChar(string value)
        {
            Write((byte)value.Length);
            Write(Encoding.Unicode.GetBytes(value));
        }

        public void UsVarChar(string value)
        {
            Write((ushort)value.Length);
            Write(Encoding.Unicode.GetBytes(value));
        }

        /// <summary>
        /// A token whose body starts with its length.
        /// </summary>
        public void Token(byte token, byte[] body)
        {
            Write(token);
            Write((ushort)body.Length);
            Write(body);
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            TokenWriter body = new TokenWriter();
            body.Write(type);
            body.Write(newValue);
            body.Write(oldValue);
            Token(0xE3, body.ToArray());
        }

        public void Done(byte token, ushort status, ushort command, long count)
        {
            Write(token);
            Write(status);
            Write(command);
            Write(count);
        }

        public void Error(int number, string message)
        {
            TokenWriter body = new TokenWriter();
            body.Write(number);
            body.Write((byte)1);
            body.Write((byte)16);
            body.UsVarChar(message);
            body.BVarChar("stand-in");
            body.BVarChar("");
            body.Write(1);
            Token(0xAA, body.ToArray());
        }
    }

    /// <summary>
    /// A result column: bigint, float or bit when every value in it is one, varbinary for blobs,
    /// nvarchar otherwise; a column with no values takes its type from its declared type.
    /// </summary>
    internal class Column
    {
        private enum Kind { BigInt, Float, Bit, Binary, Text }

        private readonly string name;
        private readonly Kind kind;

        /// <summary>
        /// The type here comes from the row values, and the declared type counts only when every
        /// value is null; SQL Server describes a column by its declared type alone. In this stub a
        /// column holding 3 and 2.5 goes out as float, and one holding 3 and "x" as nvarchar.
        /// </summary>
        public Column(string name, string declaredType, List<object[]> rows, int index)
        {
            this.name = name;
            Kind? found = null;
            foreach (object[] row in rows)
            {
                object value = row[index];
                if (value == null || value is DBNull)
                    continue;
                Kind current = value is long || value is int ? Kind.BigInt : value is double ? Kind.Float : value is bool ? Kind.Bit : value is byte[] ? Kind.Binary : Kind.Text;
                found = found == null || found == current ? current : found == Kind.BigInt && current == Kind.Float || found == Kind.Float && current == Kind.BigInt ? Kind.Float : Kind.Text;
            }
            string declared = (declaredType ?? "").ToUpperInvariant();
            kind = found ?? (declared.Contains("INT") ? Kind.BigInt : declared.Contains("REAL") || declared.Contains("FLOA") || declared.Contains("DOUB") ? Kind.Float : Kind.Text);
        }

        public void WriteMetadata(TokenWriter writer)
        {
            writer.Write(0);
            writer.Write((ushort)0x0009);
            switch (kind)
            {
                case Kind.BigInt: writer.Write(new byte[] { 0x26, 8 }); break;
                case Kind.Float: writer.Write(new byte[] { 0x6D, 8 }); break;
                case Kind.Bit: writer.Write(new byte[] { 0x68, 1 }); break;
                case Kind.Binary: writer.Write((byte)0xA5); writer.Write((ushort)8000); break;
                default: writer.Write((byte)0xE7); writer.Write((ushort)8000); writer.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
            }
            writer.BVarChar(name);
        }

        public void WriteValue(TokenWriter writer, object value)
        {
            bool isNull = value == null || value is DBNull;
            switch (kind)
            {
                case Kind.BigInt:
                    writer.Write((byte)(isNull ? 0 : 8));
                    if (!isNull) writer.Write(Convert.ToInt64(value));
                    break;
                case Kind.Float:
                    writer.Write((byte)(isNull ? 0 : 8));
                    if (!isNull) writer.Write(Convert.ToDouble(value));
                    break;
                case Kind.Bit:
                    writer.Write((byte)(isNull ? 0 : 1));
                    if (!isNull) writer.Write((byte)((bool)value ? 1 : 0));
                    break;
                default:
                    byte[] data = isNull ? null : kind == Kind.Binary ? (byte[])value : Encoding.Unicode.GetBytes(Convert.ToString(value));
                    writer.Write((ushort)(isNull ? 0xFFFF : data.Length));
                    if (!isNull) writer.Write(data);
                    break;
            }
        }
    }
}
