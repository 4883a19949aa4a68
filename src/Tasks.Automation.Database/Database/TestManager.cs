using System;
using System.Collections.Generic;
using System.Collections;
using System.Configuration;
using System.Linq;
using PetaPoco;
using System.Runtime.Serialization;

namespace TestManager
{
	[DataContract]
	public class TestManager : Database, IExtensibleDataObject
	{
		private ExtensionDataObject extensionData_Value;
		public ExtensionDataObject ExtensionData
		{
			get { return extensionData_Value; }
			set { extensionData_Value = value; }
		}

		/// <summary>
		/// Each thread has its own copy, null at first. It holds the instance whose transaction is
		/// open on this thread, so Record&lt;T&gt; calls made during that transaction go through
		/// the same connection.
		/// </summary>
		[ThreadStatic] static TestManager _instance;

		// Constructor 1
		// New up the Database object using the default connection string ("TestManager" in the application configuration)
		// This constructor maintains backwards compatibility.
		public TestManager()
			: base(ConfigurationManager.ConnectionStrings["TestManager"]?.ConnectionString, "System.Data.SqlClient") { }

		// Constructor 2
		// New up the Database object using the given connection string and provider
		public TestManager(string connectionString, string provider)
			: base(connectionString, provider) { }


		public static IFactory Factory { get; set; }
		public interface IFactory
		{
			TestManager GetInstance();
		}

		/// <summary>
		/// Order of lookup: this thread's transaction instance, then Factory, then a new instance
		/// from the "TestManager" connection string. With no open transaction and no Factory, every
		/// call builds a new TestManager.
		/// </summary>
		public static TestManager GetInstance()
		{
			if (_instance != null)
				return _instance;

			if (Factory != null)
				return Factory.GetInstance();
			else
				return new TestManager();
		}

		// Optional: handle transaction start and end to allow for transaction sharing across multiple instances of the database object
		// override OnBeginTransaction()
		public override void OnBeginTransaction()
		{
			// Only the first instance to begin a transaction on this thread becomes the shared
			// one; a later begin on another instance does not replace it.
			if (_instance == null)
				_instance = this;
		}

		// override OnEndTransaction()
		public override void OnEndTransaction()
		{
			// Only the owner clears the slot, so ending a transaction on some other instance
			// leaves the shared one in place.
			if (_instance == this)
				_instance = null;
		}

		// Poco base class
		[DataContract]
		public class Record<T> where T : new()
		{
			/// <summary>
			/// Resolved again on every access, so each static or instance call below picks up
			/// whatever GetInstance returns at that moment.
			/// </summary>
			public static TestManager repo
			{
				get { return TestManager.GetInstance(); }
			}

			public bool IsNew() { return repo.IsNew(this); }
			public object Insert() { return repo.Insert(this); }

			public int Update(IEnumerable<string> columns) { return repo.Update(this, columns); }
			public static int Update(string sql, params object[] args) { return repo.Update<T>(sql, args); }
			public static int Update(Sql sql) { return repo.Update<T>(sql); }

			public int Delete() { return repo.Delete(this); }
			public static int Delete(string sql, params object[] args) { return repo.Delete<T>(sql, args); }
			public static int Delete(Sql sql) { return repo.Delete<T>(sql); }
			public static int Delete(object primaryKey) { return repo.Delete<T>(primaryKey); }

			public static bool Exists(object primaryKey) { return repo.Exists<T>(primaryKey); }
			public static bool Exists(string sql, params object[] args) { return repo.Exists<T>(sql, args); }

			public static T SingleOrDefault(object primaryKey) { return repo.SingleOrDefault<T>(primaryKey); }
			public static T SingleOrDefault(string sql, params object[] args) { return repo.SingleOrDefault<T>(sql, args); }
			public static T SingleOrDefault(Sql sql) { return repo.SingleOrDefault<T>(sql); }
			public static T FirstOrDefault(string sql, params object[] args) { return repo.FirstOrDefault<T>(sql, args); }
			public static T FirstOrDefault(Sql sql) { return repo.FirstOrDefault<T>(sql); }
			public static T Single(object primaryKey) { return repo.Single<T>(primaryKey); }
			public static T Single(string sql, params object[] args) { return repo.Single<T>(sql, args); }
			public static T Single(Sql sql) { return repo.Single<T>(sql); }
			public static T First(string sql, params object[] args) { return repo.First<T>(sql, args); }
			public static T First(Sql sql) { return repo.First<T>(sql); }

			public static List<T> Fetch(string sql, params object[] args) { return repo.Fetch<T>(sql, args); }
			public static List<T> Fetch(Sql sql) { return repo.Fetch<T>(sql); }
			public static List<T> Fetch(long page, long itemsPerPage, string sql, params object[] args) { return repo.Fetch<T>(page, itemsPerPage, sql, args); }
			public static List<T> Fetch(long page, long itemsPerPage, Sql sql) { return repo.Fetch<T>(page, itemsPerPage, sql); }
			public static List<T> SkipTake(long skip, long take, string sql, params object[] args) { return repo.SkipTake<T>(skip, take, sql, args); }
			public static List<T> SkipTake(long skip, long take, Sql sql) { return repo.SkipTake<T>(skip, take, sql); }

			public static Page<T> Page(long page, long itemsPerPage, string sql, params object[] args) { return repo.Page<T>(page, itemsPerPage, sql, args); }
			public static Page<T> Page(long page, long itemsPerPage, Sql sql) { return repo.Page<T>(page, itemsPerPage, sql); }

			public static IEnumerable<T> Query(string sql, params object[] args) { return repo.Query<T>(sql, args); }
			public static IEnumerable<T> Query(Sql sql) { return repo.Query<T>(sql); }

			Dictionary<string, bool> ModifiedColumns;
			/// <summary>
			/// Column tracking starts only once this runs; until then ModifiedColumns stays null
			/// and MarkColumnModified records nothing.
			/// </summary>
			void OnLoaded()
			{
				ModifiedColumns = new Dictionary<string, bool>();
			}
			protected void MarkColumnModified(string column_name)
			{
				if (ModifiedColumns != null)
				{
					ModifiedColumns[column_name] = true;
				}
			}

			/// <summary>
			/// Without tracking every column is written. With tracking only the marked columns are
			/// written, and the set is then emptied, so a second Update writes only columns marked
			/// after the first.
			/// </summary>
			public int Update()
			{
				if (ModifiedColumns == null)
				{
					return repo.Update(this);
				}
				else
				{
					int result = repo.Update(this, ModifiedColumns.Keys);
					ModifiedColumns.Clear();
					return result;
				}
			}

			/// <summary>
			/// IsNew decides between insert and update, so the same call serves new and loaded
			/// records.
			/// </summary>
			public void Save()
			{
				if (repo.IsNew(this))
				{
					repo.Insert(this);
				}
				else
				{
					this.Update();
				}
			}
		}
	}
}
