// Stand-in for SQL Server, handing on to MariaDB: the TDS column type for each MariaDB result column.
using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;

namespace SqlServerStandIn
{
    static class ResultColumns
    {
        /// <summary>Column types for a result set; string and binary widths also look at the rows that will be sent.</summary>
        public static TypeInfo[] Types(MySqlDataReader rdr, List<object[]> rows)
        {
            var schema = rdr.GetColumnSchema();
            var types = new TypeInfo[schema.Count];
            for (int i = 0; i < types.Length; i++)
            {
                var c = (MySqlDbColumn)schema[i];
                int size = c.ColumnSize ?? 0;
                switch (c.ProviderType)
                {
                    case MySqlDbType.Int32: case MySqlDbType.Int24: case MySqlDbType.UInt24: case MySqlDbType.UInt16: case MySqlDbType.Year:
                        types[i] = TypeInfo.Make(TypeInfo.IntN, 4); break;
                    case MySqlDbType.Int16: case MySqlDbType.Byte:
                        types[i] = TypeInfo.Make(TypeInfo.IntN, 2); break;
                    case MySqlDbType.UByte:
                        types[i] = TypeInfo.Make(TypeInfo.IntN, 1); break;
                    case MySqlDbType.Int64: case MySqlDbType.UInt32:
                        types[i] = TypeInfo.Make(TypeInfo.IntN, 8); break;
                    case MySqlDbType.UInt64:
                        types[i] = Decimal(20, 0); break;
                    case MySqlDbType.Decimal: case MySqlDbType.NewDecimal:
                        types[i] = Decimal(Math.Clamp(c.NumericPrecision ?? 18, 1, 38), Math.Min(c.NumericScale ?? 0, 38)); break;
                    case MySqlDbType.Double:
                        types[i] = TypeInfo.Make(TypeInfo.FltN, 8); break;
                    case MySqlDbType.Float:
                        types[i] = TypeInfo.Make(TypeInfo.FltN, 4); break;
                    case MySqlDbType.Bool:
                        types[i] = TypeInfo.Make(TypeInfo.BitN, 1); break;
                    case MySqlDbType.Bit:
                        types[i] = size <= 1 ? TypeInfo.Make(TypeInfo.BitN, 1) : TypeInfo.Make(TypeInfo.IntN, 8); break;
                    // Date columns are sent here with the datetime type, whereas SQL Server
                    // describes a date column with its own date type.
                    case MySqlDbType.DateTime: case MySqlDbType.Timestamp: case MySqlDbType.Date: case MySqlDbType.Newdate:
                        types[i] = TypeInfo.Make(TypeInfo.DateTimN, 8); break;
                    case MySqlDbType.Guid:
                        types[i] = TypeInfo.Make(TypeInfo.Guid, 16); break;
                    case MySqlDbType.Blob: case MySqlDbType.TinyBlob: case MySqlDbType.MediumBlob: case MySqlDbType.LongBlob:
                    case MySqlDbType.Binary: case MySqlDbType.VarBinary:
                        int bytes = Math.Max(size, rows.Select(r => r[i] is byte[] b ? b.Length : 0).DefaultIfEmpty(0).Max());
                        types[i] = TypeInfo.Make(TypeInfo.BigVarBin, bytes <= 8000 ? Math.Max(bytes, 1) : 0xFFFF); break;
                    // TIME is sent as nvarchar text here, whereas SQL Server sends time columns
                    // with its time type.
                    default: // strings, TIME, ENUM, SET, JSON and the rest: nvarchar text
                        int chars = Math.Max(size, rows.Select(r => r[i] is DBNull ? 0 : TdsWriter.Text(r[i]).Length).DefaultIfEmpty(0).Max());
                        types[i] = TypeInfo.Make(TypeInfo.NVarChar, chars <= 4000 ? Math.Max(chars, 1) * 2 : 0xFFFF); break;
                }
            }
            return types;
        }

        static TypeInfo Decimal(int precision, int scale) =>
            TypeInfo.Make(TypeInfo.DecimalN, precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17,
                (byte)precision, (byte)Math.Min(scale, precision));
    }
}
