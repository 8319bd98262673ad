/*
 * Serializes a DataTable as delimiter-separated text, either to any TextWriter or, through a
 * StringWriter, to a string. WriteToStream writes the optional header line and then every row, and
 * WriteItem formats each cell, quoting it when needed. The shared static delimiter is read anew on
 * every write.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

namespace De.BradeFen.CommonLib
{
    public class CSVWriter
    {

        /// <summary>
        /// Public and static, so a change affects every later call in the process; a null or empty
        /// delimiter writes nothing between cells and skips the delimiter test when quoting.
        /// </summary>
        public static string delimiter = ";";

        public static string WriteToString(DataTable table, bool header, bool quoteall)
        {
            StringWriter sw = new StringWriter();
            WriteToStream(sw, table, header, quoteall);
            return sw.ToString();
        }

        public static void WriteToStream(TextWriter stream, DataTable table, bool header, bool quoteall)
        {
            if (header)
            {
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    CSVWriter.WriteItem(stream, table.Columns[i].Caption, quoteall);
                    // Every line, header included, ends with a bare LF rather than CRLF; a table
                    // with zero columns produces no output at all.
                    if (i < table.Columns.Count - 1)
                        stream.Write(CSVWriter.delimiter);
                    else
                        stream.Write('\n');
                }
            }
            foreach (DataRow row in table.Rows)
            {
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    CSVWriter.WriteItem(stream, row[i], quoteall);
                    if (i < table.Columns.Count - 1)
                        stream.Write(CSVWriter.delimiter);
                    else
                        stream.Write('\n');
                }
            }
        }

        /// <summary>
        /// A null item writes nothing. Byte arrays are recognised by their ToString text and
        /// decoded with the system default encoding. A value is quoted, with inner quotes doubled,
        /// when quoteall is set or when it contains a quote, comma, CR, LF or the delimiter: a"b
        /// becomes "a""b".
        /// </summary>
        private static void WriteItem(TextWriter stream, object item, bool quoteall)
        {
            if (item == null)
                return;
            string text = item.ToString();
            if (text == "System.Byte[]")
            {
                byte[] bytes = (byte[])item;
                text = Encoding.Default.GetString(bytes, 0, bytes.Length);
            }
            if (quoteall || text.IndexOfAny("\",\n\r".ToCharArray()) > -1 || (!string.IsNullOrEmpty(CSVWriter.delimiter) && text.Contains(CSVWriter.delimiter)))
                stream.Write("\"" + text.Replace("\"", "\"\"") + "\"");
            else
                stream.Write(text);
        }
    }
}
