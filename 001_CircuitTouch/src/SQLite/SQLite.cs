using System;

namespace SQLite
{
	/// <summary>
	/// The database path itself serves as the connection string.
	/// </summary>
	class SQLiteConnectionString
	{
		public string ConnectionString { get; private set; }
		public string DatabasePath { get; private set; }
		/// <summary>
		/// When true, DateTime columns are stored as tick counts instead of text.
		/// </summary>
		public bool StoreDateTimeAsTicks { get; private set; }
		public SQLiteConnectionString (string databasePath, bool storeDateTimeAsTicks)
		{
			ConnectionString = databasePath;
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

	/// <summary>
	/// Marks the key column. Paired with AutoIncrement for integer ids, as in CircuitRevision.
	/// </summary>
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
		/// <summary>
		/// Properties sharing a name form one composite index. Order sets each column's position in
		/// it.
		/// </summary>
		public IndexedAttribute(string name, int order)
		{
		}
	}

	/// <summary>
	/// The property is not mapped to any column.
	/// </summary>
	[AttributeUsage (AttributeTargets.Property)]
	public class IgnoreAttribute : Attribute
	{
	}

	/// <summary>
	/// Derives from Indexed, so it is treated as an index whose entries must be unique.
	/// </summary>
	[AttributeUsage (AttributeTargets.Property)]
	public class UniqueAttribute : IndexedAttribute
	{
		public override bool Unique { set {} }
	}

	/// <summary>
	/// Limits the declared length of a text column.
	/// </summary>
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

	/// <summary>
	/// The column rejects null values.
	/// </summary>
	[AttributeUsage (AttributeTargets.Property)]
	public class NotNullAttribute : Attribute
	{
	}

	/// <summary>
	/// Holds one prepared insert statement so that repeated inserts skip recompiling the SQL.
	/// </summary>
	public class PreparedSqlLiteInsertCommand : IDisposable
	{
		public bool Initialized { set { } }

		protected SQLiteConnection Connection { set { } }

		public string CommandText { set { } }
		protected IntPtr Statement { set { } }
		/// <summary>
		/// Equals IntPtr.Zero and stands for no prepared statement.
		/// </summary>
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
		/// <summary>
		/// One ORDER BY column together with its direction.
		/// </summary>
		protected class Ordering
		{
			public string ColumnName { set { } }
			public bool Ascending { set { } }
		}
	}
}
