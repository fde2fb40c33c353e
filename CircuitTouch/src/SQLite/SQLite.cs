/*
 * A small object mapper over Microsoft.Data.Sqlite. SQLiteConnection builds SQL text from a row
 * type's public read-write properties, found by reflection, and passes every value as a numbered
 * parameter. ToDb and FromDb convert values going in and coming out. DateTime is held as ticks or
 * as round-trip text, depending on the flag given to the constructor. Table names are the type
 * names, so the CircuitFile type is stored in a CircuitFile table. The connection reads the
 * PrimaryKey, AutoIncrement, Indexed and Ignore attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SQLite
{
	class SQLiteConnectionString
	{
		public string ConnectionString { get; private set; }
		public string DatabasePath { get; private set; }
		public bool StoreDateTimeAsTicks { get; private set; }
		public SQLiteConnectionString (string databasePath, bool storeDateTimeAsTicks)
		{
			ConnectionString = databasePath;
			DatabasePath = databasePath;
			StoreDateTimeAsTicks = storeDateTimeAsTicks;
		}
	}

	[AttributeUsage (AttributeTargets.Class)]
	public class TableAttribute : Attribute
	{
		public string Name  { set { } }

		public TableAttribute(string name)
		{
		}		
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class ColumnAttribute : Attribute
	{
		public string Name { set { } }

		public ColumnAttribute (string name)
		{
		}
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class PrimaryKeyAttribute : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class AutoIncrementAttribute : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class IndexedAttribute : Attribute
	{
		public string Name { set { } }
		public int Order { set { } }
		public virtual bool Unique { set { } }

		public IndexedAttribute()
		{
		}
		public IndexedAttribute(string name, int order)
		{
		}
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class IgnoreAttribute : Attribute
	{
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class UniqueAttribute : IndexedAttribute
	{
		public override bool Unique { set {} }
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class MaxLengthAttribute : Attribute
	{
		public int Value { get; private set; }
		public MaxLengthAttribute (int length)
		{
		}
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class CollationAttribute: Attribute
	{
		public string Value { get; private set; }
		public CollationAttribute (string collation)
		{
		}
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class NotNullAttribute : Attribute
	{
	}

	/// <summary>
	/// A connection to one database file, handing on to Microsoft.Data.Sqlite. Rows are objects whose
	/// properties (get and set, not Ignore) are the columns; every value is passed as a parameter.
	/// </summary>
	public class SQLiteConnection : IDisposable
	{
		readonly SqliteConnection _conn;

		internal SQLiteConnectionString ConnectionString { get; private set; }

		public SQLiteConnection (string databasePath, bool storeDateTimeAsTicks = false)
		{
			ConnectionString = new SQLiteConnectionString (databasePath, storeDateTimeAsTicks);
			_conn = new SqliteConnection (new SqliteConnectionStringBuilder {
				DataSource = databasePath, Mode = SqliteOpenMode.ReadWriteCreate, Pooling = false }.ToString ());
			// The connection is opened here and stays open until Dispose. With pooling off,
			// Dispose closes the file. ReadWriteCreate creates the database file if it is missing.
			_conn.Open ();
		}

		class Column
		{
			public PropertyInfo Prop;
			public string Name;
			public bool PK, AutoInc;
		}

		static List<Column> Columns (Type t)
		{
			// Insert and Update take both column names and values from one list, so names and
			// parameters stay aligned whatever order reflection gives.
			return t.GetProperties (BindingFlags.Public | BindingFlags.Instance)
				.Where (p => p.CanRead && p.CanWrite && p.GetCustomAttribute<IgnoreAttribute> () == null)
				.Select (p => new Column {
					Prop = p,
					Name = p.Name,
					PK = p.GetCustomAttribute<PrimaryKeyAttribute> () != null,
					AutoInc = p.GetCustomAttribute<AutoIncrementAttribute> () != null,
				}).ToList ();
		}

		/// <summary>
		/// Creates the table of T when missing, and an index, named after its table and column, on each
		/// Indexed property. Strings are text columns, the others integer ones.
		/// </summary>
		public int CreateTable<T> ()
		{
			var table = typeof (T).Name;
			var cols = Columns (typeof (T)).Select (c => {
				// Every non-string type, int and DateTime alike, becomes an integer column.
				// CircuitRevision's Id becomes an integer primary key with autoincrement, which
				// SQLite makes the rowid.
				var s = "\"" + c.Name + "\" " + (c.Prop.PropertyType == typeof (string) ? "varchar" : "integer");
				if (c.PK)
					s += " primary key";
				if (c.AutoInc)
					s += " autoincrement";
				return s;
			});
			// "if not exists" makes the call at each Repo start harmless. A property added to the
			// type does not add a column to a table that already exists.
			var r = Execute ("create table if not exists \"" + table + "\" (" + string.Join (", ", cols) + ")");
			// Index names join table and column, for example "CircuitFile_Folder".
			foreach (var c in Columns (typeof (T)).Where (c => c.Prop.GetCustomAttribute<IndexedAttribute> () != null))
				Execute ("create index if not exists \"" + table + "_" + c.Name + "\" on \"" + table + "\" (\"" + c.Name + "\")");
			return r;
		}

		SqliteCommand Command (string sql, object[] args)
		{
			var cmd = _conn.CreateCommand ();
			cmd.CommandText = sql;
			for (int i = 0; i < args.Length; i++)
				cmd.Parameters.AddWithValue ("@p" + (i + 1), ToDb (args [i]));
			return cmd;
		}

		object ToDb (object v)
		{
			if (v == null)
				return DBNull.Value;
			if (v is DateTime)
				return ConnectionString.StoreDateTimeAsTicks ? (object)((DateTime)v).Ticks : ((DateTime)v).ToString ("o");
			return v;
		}

		object FromDb (object v, Type t)
		{
			if (v is DBNull)
				return null;
			if (t == typeof (DateTime))
				return v is long ? new DateTime ((long)v) : DateTime.Parse ((string)v, null, System.Globalization.DateTimeStyles.RoundtripKind);
			// SQLite hands back integers as long, so an int property such as CurrentRevisionId is
			// converted: 7L becomes 7.
			return t.IsInstanceOfType (v) ? v : Convert.ChangeType (v, t, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Runs SQL that returns no rows. Parameters are named @p1, @p2... in the order of args.
		/// </summary>
		public int Execute (string sql, params object[] args)
		{
			using (var cmd = Command (sql, args))
				return cmd.ExecuteNonQuery ();
		}

		/// <summary>
		/// Runs a query and fills one T per row from the columns whose names match T's columns.
		/// </summary>
		public List<T> Query<T> (string sql, params object[] args) where T : new()
		{
			var cols = Columns (typeof (T));
			var list = new List<T> ();
			using (var cmd = Command (sql, args))
			using (var r = cmd.ExecuteReader ()) {
				while (r.Read ()) {
					var row = new T ();
					for (int i = 0; i < r.FieldCount; i++) {
						// Result columns are matched to properties by name, ignoring case. A
						// result column with no matching property is skipped. "select distinct
						// Folder" fills only Folder and leaves the other properties at their
						// defaults.
						var c = cols.FirstOrDefault (x => string.Equals (x.Name, r.GetName (i), StringComparison.OrdinalIgnoreCase));
						if (c != null)
							c.Prop.SetValue (row, FromDb (r.GetValue (i), c.Prop.PropertyType));
					}
					list.Add (row);
				}
			}
			return list;
		}

		/// <summary>
		/// Inserts the row; an AutoIncrement key is set to the id the database gave it.
		/// </summary>
		public int Insert (object obj)
		{
			var t = obj.GetType ();
			// AutoIncrement columns are left out so the database assigns them. Every other column,
			// including a string key like CircuitFile.Id, is inserted as given.
			var cols = Columns (t).Where (c => !c.AutoInc).ToList ();
			var n = Execute ("insert into \"" + t.Name + "\" (" + string.Join (", ", cols.Select (c => "\"" + c.Name + "\"")) +
				") values (" + string.Join (", ", cols.Select ((c, i) => "@p" + (i + 1))) + ")",
				cols.Select (c => c.Prop.GetValue (obj)).ToArray ());
			var auto = Columns (t).FirstOrDefault (c => c.AutoInc);
			if (auto != null) {
				// last_insert_rowid on this connection returns the row just inserted. Repo's lock
				// keeps other inserts from coming between.
				using (var cmd = Command ("select last_insert_rowid()", new object[0]))
					auto.Prop.SetValue (obj, FromDb (cmd.ExecuteScalar (), auto.Prop.PropertyType));
			}
			return n;
		}

		/// <summary>
		/// Writes every column of the row whose primary key equals obj's.
		/// </summary>
		public int Update (object obj)
		{
			var t = obj.GetType ();
			var all = Columns (t);
			var pk = all.First (c => c.PK);
			var cols = all.Where (c => !c.PK).ToList ();
			var args = cols.Select (c => c.Prop.GetValue (obj)).Concat (new[] { pk.Prop.GetValue (obj) }).ToArray ();
			// A PrimaryKey column is required, or First throws. For CircuitFile, with eight
			// columns, the seven non-key columns are set from @p1 to @p7, and "Id" = @p8 because
			// args.Length is 8. If no row matches, the call returns 0.
			return Execute ("update \"" + t.Name + "\" set " + string.Join (", ", cols.Select ((c, i) => "\"" + c.Name + "\" = @p" + (i + 1))) +
				" where \"" + pk.Name + "\" = @p" + args.Length, args);
		}

		public int Delete (object obj)
		{
			var t = obj.GetType ();
			var pk = Columns (t).First (c => c.PK);
			// The row is found by primary key alone. If no row has that key, nothing is deleted
			// and 0 is returned.
			return Execute ("delete from \"" + t.Name + "\" where \"" + pk.Name + "\" = @p1", pk.Prop.GetValue (obj));
		}

		/// <summary>
		/// Runs action in one transaction: committed when it returns, rolled back when it throws.
		/// </summary>
		public void RunInTransaction (Action action)
		{
			// Plain statements run on the same connection. The commit runs only after action
			// returns. If action throws, rollback runs first and then the same exception reaches
			// the caller.
			Execute ("begin transaction");
			try {
				action ();
				Execute ("commit");
			} catch {
				Execute ("rollback");
				throw;
			}
		}

		public void Dispose ()
		{
			_conn.Dispose ();
		}
	}

	public class PreparedSqlLiteInsertCommand : IDisposable
	{
		public bool Initialized { set { } }

		protected SQLiteConnection Connection { set { } }

		public string CommandText { set { } }
		protected IntPtr Statement { set { } }
		internal static readonly IntPtr NullStatement = default (IntPtr);

		internal PreparedSqlLiteInsertCommand (SQLiteConnection conn)
		{
		}

		public void Dispose ()
		{
		}

		void Dispose (bool disposing)
		{
		}
	}

	public abstract class BaseTableQuery
	{
		protected class Ordering
		{
			public string ColumnName { set { } }
			public bool Ascending { set { } }
		}
	}
}
