using MivaLia.Common;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace MivaLia.Database
{
    /// <summary>
    /// Access to Configuration/MivaLia.db; every call opens and closes its own connection, so any
    /// thread may call it.
    /// </summary>
    public static class SqliteHelper
    {
        private static SQLiteConnection Open()
        {
            string path = Path.Combine(ProjectManager.baseConfigPath, "Configuration", "MivaLia.db");
            SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path }.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Throws on SQL errors (UpdateDB keeps Update.sql when a statement fails).
        /// </summary>
        public static int ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection connection = Open())
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Filled by a data adapter, so column types follow the declared SQLite types; null on failure.
        /// </summary>
        public static DataTable GetDataTable(string sql)
        {
            try
            {
                using (SQLiteConnection connection = Open())
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, connection))
                {
                    DataTable table = new DataTable();
                    adapter.Fill(table);
                    return table;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static object ExecuteScalar(string sql)
        {
            using (SQLiteConnection connection = Open())
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// The text as an SQL string literal: quoted, with inner quotes doubled.
        /// </summary>
        public static string GetSingleQuotesString(string s)
        {
            return "'" + s.Replace("'", "''") + "'";
        }
    }
}
