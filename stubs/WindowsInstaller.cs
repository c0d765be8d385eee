// Stand-in for Windows Installer's managed API (Microsoft.Deployment.WindowsInstaller, DTF), whose real
// assembly calls msi.dll, which these machines lack. It holds only what the custom actions and the example
// call: a session's properties and log, and the ComboBox table that the licence list is written to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    ///     Marks a method that the installer may call as a custom action
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    public enum ActionResult
    {
        Success
    }

    public enum ViewModifyMode
    {
        InsertTemporary
    }

    /// <summary>
    ///     The running installation: its properties, its log and its database
    /// </summary>
    public class Session
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        private readonly TextWriter log;

        public Session(TextWriter log)
        {
            this.log = log;
            Database = new Database();
        }

        /// <summary>
        ///     A property's value; an unset property reads as an empty string
        /// </summary>
        public string this[string property]
        {
            get
            {
                string value;
                return properties.TryGetValue(property, out value) ? value : string.Empty;
            }
            set
            {
                properties[property] = value ?? string.Empty;
            }
        }

        public IReadOnlyDictionary<string, string> Properties
        {
            get { return properties; }
        }

        public Database Database { get; private set; }

        public void Log(string msg)
        {
            log.WriteLine(msg);
        }

        public void Log(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }
    }

    /// <summary>
    ///     The installation database; only its ComboBox table is held
    /// </summary>
    public class Database
    {
        public Database()
        {
            ComboBox = new List<Record>();
        }

        /// <summary>
        ///     The rows of the ComboBox table: Property, Order, Value, Text
        /// </summary>
        public List<Record> ComboBox { get; private set; }

        public View OpenView(string sql)
        {
            return new View(this, sql);
        }

        public Record CreateRecord(int count)
        {
            return new Record(count);
        }
    }

    /// <summary>
    ///     A statement on the database; only deleting a property's ComboBox rows and selecting the ComboBox table run
    /// </summary>
    public class View
    {
        private static readonly Regex Delete = new Regex(@"^DELETE FROM ComboBox WHERE ComboBox\.Property='([^']*)'$");
        private readonly Database database;
        private readonly string sql;
        private bool selected;

        internal View(Database database, string sql)
        {
            this.database = database;
            this.sql = sql;
        }

        public void Execute()
        {
            Match delete = Delete.Match(sql);
            if (delete.Success)
            {
                database.ComboBox.RemoveAll(record => record.GetString(1) == delete.Groups[1].Value);
            }
            else if (sql == "SELECT * FROM ComboBox")
            {
                selected = true;
            }
            else
            {
                // Other statements throw here, unlike Windows Installer, which runs any valid SQL.
                throw new NotSupportedException(string.Format("The Windows Installer stand-in does not run: {0}", sql));
            }
        }

        public void Modify(ViewModifyMode mode, Record record)
        {
            if (!selected)
            {
                throw new InvalidOperationException("The view has not selected the ComboBox table");
            }
            // The row is appended with no key check. Windows Installer refuses a row whose
            // Property and Order already exist.
            database.ComboBox.Add(record);
        }

        public void Close()
        {
            selected = false;
        }
    }

    /// <summary>
    ///     A row of fields, numbered from 1
    /// </summary>
    public class Record
    {
        private readonly object[] fields;

        internal Record(int count)
        {
            fields = new object[count];
        }

        public void SetString(int field, string value)
        {
            // Field 0 throws here, while Windows Installer records also hold a field 0.
            fields[field - 1] = value;
        }

        public void SetInteger(int field, int value)
        {
            fields[field - 1] = value;
        }

        public string GetString(int field)
        {
            return Convert.ToString(fields[field - 1]);
        }
    }
}
