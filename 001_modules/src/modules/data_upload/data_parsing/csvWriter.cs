/*
 * Writes objects as comma-separated rows into one CSV file per record type. The constructor names
 * the file and opens it. The first addObject call writes the header row and then its row, and each
 * later call writes only a row. Header cells are the names set with setUserHead, as given, or, if
 * none are set, the names from dataUploadRecordExportSupport, each passed through
 * ResourceCulture.GetString. Cell values come from parseObjectValue. Every cell goes through
 * write, which adds quotes where needed. Dispose flushes and closes the file.
 */
namespace modules.data_upload.data_parsing
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System;
    using System.IO;
    using System.Data;
    using System.Diagnostics;
    using System.ComponentModel;
    using DORVORIA.Common;

    public class csvWriter : IDisposable
    {
        private bool _disposed;

        protected const char Quote = '"';
        protected const string NewLine = "\r\n";

        /// <summary>
        /// Filled in the constructor. _delimiter's field initializer has already run by then, so
        /// the comma is in the set.
        /// </summary>
        protected readonly char[] _characters_the_require_value_to_be_quoted;
        protected readonly char _delimiter = ',';
        protected readonly string _file_description;
        protected dataUploadRecordExportSupport _export_support;
        protected List<object> _flatten_header_list;
        protected readonly TextWriter _writer;
        /// <summary>
        /// Stays false until the first addObject call writes the header, so the header is written
        /// once per writer.
        /// </summary>
        protected bool _header_write_flag;
        protected List<object> _user_header_list;


        public csvWriter(Type type, string csvFolderPath)
        {
            this._characters_the_require_value_to_be_quoted = new[] { this._delimiter, '\n', '\r', Quote };
            this._export_support = new dataUploadRecordExportSupport();
            // SingleOrDefault throws if the type or its base types carry more than one
            // DescriptionAttribute.
            DescriptionAttribute descriptionAttribute = type.GetCustomAttributes(typeof(DescriptionAttribute), true).SingleOrDefault() as DescriptionAttribute;
            this._file_description = descriptionAttribute == null || descriptionAttribute.Description.Trim().Length <= 0 ? type.Name : descriptionAttribute.Description.Trim();
            // The trimmed description, or type.Name when it is missing or blank, is passed through
            // ResourceCulture.GetString to make the file name, such as "<folder>\<result>.csv".
            string csvFilePath = string.Format("{0}\\{1}.csv", csvFolderPath, ResourceCulture.GetString(this._file_description));
            // Overwrites any existing file and writes in the system's default ANSI code page.
            this._writer = new StreamWriter(csvFilePath, false, Encoding.Default);
            this._flatten_header_list = new List<object>();
            this._header_write_flag = false;
            this._user_header_list = new List<object>();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Flushing before disposing makes sure buffered rows reach the file.
                    this._writer.Flush();
                    this._writer.Dispose();
                }
                this._disposed = true;
            }
        }

        ~csvWriter()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Only affects the output if called before the first addObject, since the header is
        /// written then. A null or empty list leaves the earlier names in place.
        /// </summary>
        public void setUserHead(List<string> heads)
        {
            if (this._user_header_list == null) { this._user_header_list = new List<object>(); }
            if (heads == null || heads.Count <= 0) { return; }
            this._user_header_list.Clear();
            foreach (string head in heads)
            {
                this._user_header_list.Add(head);
            }
        }

        public string recordDescription
        {
            get { return this._file_description; }
        }

        /// <summary>
        /// The header is taken from the first object passed in, so later objects are expected to
        /// parse into the same columns.
        /// </summary>
        public void addObject(object objToAdd)
        {
            if (this._header_write_flag)
            {
                this.write_object_line(objToAdd);
            }
            else
            {
                this._flatten_header_list = this.write_object_head(objToAdd);
                this.write_object_line(objToAdd);
                this._header_write_flag = true;
            }   
        }
        
        protected List<object> write_object_line(object objToAdd)
        {
            List<object> records = this._export_support.parseObjectValue(objToAdd);
            this.write_row(records);

            return records;
        }

        /// <summary>
        /// User names take priority and are written as given, being display text already (the
        /// alarm writer's are localised). Otherwise the names come from parseObjectOrderAttribName
        /// for this first object.
        /// </summary>
        protected List<object> write_object_head(object objToAdd)
        {
            if (this._user_header_list == null || this._user_header_list.Count <= 0)
            {
                List<object> headerNames = this._export_support.parseObjectOrderAttribName(objToAdd);
                this.write_head(headerNames);
                return headerNames;
            } 
            
            for (int i = 0; i < this._user_header_list.Count; i++)
            {
                if (i > 0) { this._writer.Write(this._delimiter); }
                this.write(this._user_header_list[i].ToString());
            }
            return this._user_header_list;
        }
        
        public bool quoteLeadingAndTrailingWhiteSpace { get; set; }
        
        public bool quoteEmptyValues { get; set; }

        /// <summary>
        /// Every row starts with CRLF and the header does not. Lines are therefore separated, and
        /// the file ends without a trailing line break. An empty list writes nothing, not even the
        /// line break.
        /// </summary>
        protected void write_row(List<object> valueList)
        {
            //  first none will not write pre-char
            if (valueList == null || valueList.Count <= 0) { return; }
            this._writer.Write(NewLine);
            this.write(valueList[0].ToString());
            for (int i = 1; i < valueList.Count; i++)
            {
                this._writer.Write(this._delimiter);
                this.write(valueList[i].ToString());
            }
        }

        protected void write_head(List<object> valueList)
        {
            //  first none will not write pre-char
            if (valueList == null || valueList.Count <= 0) { return; }

            string firstElement = valueList[0].ToString();
            // For "Weight<kg>", only "Weight" is passed to ResourceCulture.GetString. "<kg>" is
            // appended unchanged after the result.
            if (firstElement.Contains("<"))
            {
                firstElement = ResourceCulture.GetString(firstElement.Substring(0, firstElement.IndexOf('<')))
                    + firstElement.Substring(firstElement.IndexOf('<'));
            }
            else
            {
                firstElement = ResourceCulture.GetString(firstElement);
            }
            Trace.WriteLine("====> HEAD0 " + firstElement);
            this.write(firstElement);
            for (int i = 1; i < valueList.Count; i++)
            {
                string element = valueList[i].ToString();
                if (element.Contains("<"))
                {
                    element = ResourceCulture.GetString(element.Substring(0, element.IndexOf('<')))
                        + element.Substring(element.IndexOf('<'));
                }
                else
                {
                    element = ResourceCulture.GetString(element);
                }                
                // The delimiter goes before every cell but the first, so no cell ends up with a
                // trailing comma.
                this._writer.Write(this._delimiter);
                Trace.WriteLine("====> HEAD " + element);
                this.write(element);
            }
        }

        private void write(string value)
        {
            // Quote the value if required
            if (value == null)
            {
                return;
            }
            // An empty value writes nothing, which leaves adjacent delimiters, unless
            // quoteEmptyValues asks for "".
            if (value.Length == 0)
            {
                if (this.quoteEmptyValues)
                {
                    this._writer.Write("\"\"");
                }
                return;
            }
            // Any delimiter, CR, LF or quote forces quoting. Text before the first such character
            // has no quotes in it, so it can be copied as is.
            int indexOfSpecialChar = value.IndexOfAny(this._characters_the_require_value_to_be_quoted);
            if (indexOfSpecialChar != -1)
            {
                this._writer.Write(Quote);
                var indexOfQuote = value.IndexOf(Quote, indexOfSpecialChar);
                if (indexOfQuote == -1)
                {
                    this._writer.Write(value);
                }
                else
                {
                    this._writer.Write(value.Substring(0, indexOfSpecialChar));
                    // Each pass copies up to and including the next quote and then writes one
                    // extra quote, which doubles it. For a,b"c the output is "a,b""c".
                    do
                    {
                        this._writer.Write(value.Substring(indexOfSpecialChar, indexOfQuote - indexOfSpecialChar + 1));
                        this._writer.Write(Quote);
                        indexOfSpecialChar = indexOfQuote + 1;
                        indexOfQuote = value.IndexOf(Quote, indexOfSpecialChar);
                    }
                    while (indexOfQuote != -1);
                    this._writer.Write(value.Substring(indexOfSpecialChar));
                }
                this._writer.Write(Quote);
            }
            else if (this.quoteLeadingAndTrailingWhiteSpace && (value[0] == ' ' || value[0] == '\t' || value[value.Length - 1] == ' ' || value[value.Length - 1] == '\t'))
            {
                this._writer.Write(Quote);
                this._writer.Write(value);
                this._writer.Write(Quote);
            }
            else
            {
                this._writer.Write(value);
            }
        }


    }
}
