using System;
using PetaPoco;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace TestManager
{
	/// <summary>
	/// Row of dbo.TEST_CATEGORIES. With AutoIncrement=false, PetaPoco inserts CATEGORY_ID as set
	/// instead of reading back a generated key, so assign it before inserting; left unset it goes
	/// in as 0. ExplicitColumns maps only members that carry [Column], which keeps ExtensionData
	/// out of the table.
	/// </summary>
	[TableName("dbo.TEST_CATEGORIES"), PrimaryKey("CATEGORY_ID", AutoIncrement=false), ExplicitColumns]
	[DataContract]
	public class TEST_CATEGORY : TestManager.Record<TEST_CATEGORY>, IExtensibleDataObject
	{
		/// <summary>
		/// Holds members the DataContractSerializer read but this contract does not declare, and
		/// writes them back on serialization, so a round trip keeps fields from a wider contract.
		/// It has no [Column], so it is never stored.
		/// </summary>
		private ExtensionDataObject extensionData_Value;
		public ExtensionDataObject ExtensionData
		{
			get {  return extensionData_Value; }
			set { extensionData_Value = value; }
		}

		private int		_CATEGORY_ID;
		private int	_TEST_ID;
		private string	_CATEGORY_TYPE;
		private string	_CATEGORY_NAME;
		private string	_LAST_EDITED_BY;
		private DateTime	_LAST_EDITED_WHEN;

		[Column]
		[DataMember]
		public int CATEGORY_ID {
			get {
				return _CATEGORY_ID;
			}
			// The column is marked even when the new value equals the old one, since nothing here
			// compares them. The string passed is the column name, so a rename must change both
			// together.
			set {
				_CATEGORY_ID = value;
				MarkColumnModified("CATEGORY_ID");
			}
		}

		/// <summary>
		/// TEST_ID is a plain int, and nothing here checks that it names an existing TEST_DETAILS
		/// row.
		/// </summary>
		[Column]
		[DataMember]
		public int TEST_ID {
			get {
				return _TEST_ID;
			}
			set {
				_TEST_ID = value;
				MarkColumnModified("TEST_ID");
			}
		}

		[Column]
		[DataMember]
		public string CATEGORY_TYPE {
			get {
				return _CATEGORY_TYPE;
			}
			set {
				_CATEGORY_TYPE = value;
				MarkColumnModified("CATEGORY_TYPE");
			}
		}

		[Column]
		[DataMember]
		public string CATEGORY_NAME {
			get {
				return _CATEGORY_NAME;
			}
			set {
				_CATEGORY_NAME = value;
				MarkColumnModified("CATEGORY_NAME");
			}
		}

		[Column]
		[DataMember]
		public string LAST_EDITED_BY {
			get {
				return _LAST_EDITED_BY;
			}
			set {
				_LAST_EDITED_BY = value;
				MarkColumnModified("LAST_EDITED_BY");
			}
		}

		/// <summary>
		/// This is a non-nullable DateTime, so it holds DateTime.MinValue until set. Neither this
		/// field nor LAST_EDITED_BY is filled in automatically on save.
		/// </summary>
		[Column]
		[DataMember]
		public DateTime LAST_EDITED_WHEN {
			get {
				return _LAST_EDITED_WHEN;
			}
			set {
				_LAST_EDITED_WHEN = value;
				MarkColumnModified("LAST_EDITED_WHEN");
			}
		}

	}
	
	/// <summary>
	/// Row of dbo.TEST_DETAILS, keyed by TEST_ID, the same value the category, link and parameter
	/// records carry. The key is not generated on insert, so the caller supplies it.
	/// </summary>
	[TableName("dbo.TEST_DETAILS"), PrimaryKey("TEST_ID", AutoIncrement=false), ExplicitColumns]
	[DataContract]
	public class TEST_DETAIL : TestManager.Record<TEST_DETAIL>, IExtensibleDataObject
	{
		private ExtensionDataObject extensionData_Value;
		public ExtensionDataObject ExtensionData
		{
			get {  return extensionData_Value; }
			set { extensionData_Value = value; }
		}

		private int		_TEST_ID;
		private string	_TEST_NAME;
		private string	_TEST_TYPE;
		private string	_TEST_NOTES;
		private string	_LAST_EDITED_BY;
		private DateTime	_LAST_EDITED_WHEN;

		[Column]
		[DataMember]
		public int TEST_ID {
			get {
				return _TEST_ID;
			}
			set {
				_TEST_ID = value;
				MarkColumnModified("TEST_ID");
			}
		}

		[Column]
		[DataMember]
		public string TEST_NAME {
			get {
				return _TEST_NAME;
			}
			set {
				_TEST_NAME = value;
				MarkColumnModified("TEST_NAME");
			}
		}

		[Column]
		[DataMember]
		public string TEST_TYPE {
			get {
				return _TEST_TYPE;
			}
			set {
				_TEST_TYPE = value;
				MarkColumnModified("TEST_TYPE");
			}
		}

		[Column]
		[DataMember]
		public string TEST_NOTES {
			get {
				return _TEST_NOTES;
			}
			set {
				_TEST_NOTES = value;
				MarkColumnModified("TEST_NOTES");
			}
		}

		[Column]
		[DataMember]
		public string LAST_EDITED_BY {
			get {
				return _LAST_EDITED_BY;
			}
			set {
				_LAST_EDITED_BY = value;
				MarkColumnModified("LAST_EDITED_BY");
			}
		}

		[Column]
		[DataMember]
		public DateTime LAST_EDITED_WHEN {
			get {
				return _LAST_EDITED_WHEN;
			}
			set {
				_LAST_EDITED_WHEN = value;
				MarkColumnModified("LAST_EDITED_WHEN");
			}
		}

	}
	
	/// <summary>
	/// Row of dbo.TEST_GROUP. GROUP_ID is supplied by the caller and is not generated on insert.
	/// </summary>
	[TableName("dbo.TEST_GROUP"), PrimaryKey("GROUP_ID", AutoIncrement=false), ExplicitColumns]
	[DataContract]
	public class TEST_GROUP : TestManager.Record<TEST_GROUP>, IExtensibleDataObject
	{
		private ExtensionDataObject extensionData_Value;
		public ExtensionDataObject ExtensionData
		{
			get {  return extensionData_Value; }
			set { extensionData_Value = value; }
		}

		private int		_GROUP_ID;
		private string	_GROUP_NAME;
		private string	_GROUP_NOTES;
		private string	_LAST_EDITED_BY;
		private DateTime	_LAST_EDITED_WHEN;

		[Column]
		[DataMember]
		public int GROUP_ID {
			get {
				return _GROUP_ID;
			}
			set {
				_GROUP_ID = value;
				MarkColumnModified("GROUP_ID");
			}
		}

		[Column]
		[DataMember]
		public string GROUP_NAME {
			get {
				return _GROUP_NAME;
			}
			set {
				_GROUP_NAME = value;
				MarkColumnModified("GROUP_NAME");
			}
		}

		[Column]
		[DataMember]
		public string GROUP_NOTES {
			get {
				return _GROUP_NOTES;
			}
			set {
				_GROUP_NOTES = value;
				MarkColumnModified("GROUP_NOTES");
			}
		}

		[Column]
		[DataMember]
		public string LAST_EDITED_BY {
			get {
				return _LAST_EDITED_BY;
			}
			set {
				_LAST_EDITED_BY = value;
				MarkColumnModified("LAST_EDITED_BY");
			}
		}

		[Column]
		[DataMember]
		public DateTime LAST_EDITED_WHEN {
			get {
				return _LAST_EDITED_WHEN;
			}
			set {
				_LAST_EDITED_WHEN = value;
				MarkColumnModified("LAST_EDITED_WHEN");
			}
		}

	}
	
	/// <summary>
	/// Row of dbo.TEST_GROUP_PARAMETERS, keyed by GROUP_PARM_ID, which the caller must set before
	/// inserting.
	/// </summary>
	[TableName("dbo.TEST_GROUP_PARAMETERS"), PrimaryKey("GROUP_PARM_ID", AutoIncrement=false), ExplicitColumns]
	[DataContract]
	public class TEST_GROUP_PARAMETER : TestManager.Record<TEST_GROUP_PARAMETER>, IExtensibleDataObject
	{
		private ExtensionDataObject extensionData_Value;
		public ExtensionDataObject ExtensionData
		{
			get {  return extensionData_Value; }
			set { extensionData_Value = value; }
		}

		private int		_GROUP_PARM_ID;
		private string	_PARAMETER_NAME;
		/// <summary>
		/// This is text, not a bool, so no conversion is applied on read or write.
		/// </summary>
		private string	_PARAMETER_NULLABLE;
		private string	_LAST_EDITED_BY;
		private DateTime	_LAST_EDITED_WHEN;

		[Column]
		[DataMember]
		public int GROUP_PARM_ID {
			get {
				return _GROUP_PARM_ID;
			}
			set {
				_GROUP_PARM_ID = value;
				MarkColumnModified("GROUP_PARM_ID");
			}
		}

		[Column]
		[DataMember]
		public string PARAMETER_NAME {
			get {
				return _PARAMETER_NAME;
			}
			set {
				_PARAMETER_NAME = value;
				MarkColumnModified("PARAMETER_NAME");
			}
		}

		[Column]
		[DataMember]
		public string PARAMETER_NULLABLE {
			get {
				return _PARAMETER_NULLABLE;
			}
			set {
				_PARAMETER_NULLABLE = value;
				MarkColumnModified("PARAMETER_NULLABLE");
			}
		}

		[Column]
		[DataMember]
		public string LAST_EDITED_BY {
			get {
				return _LAST_EDITED_BY;
			}
			set {
				_LAST_EDITED_BY = value;
				MarkColumnModified("LAST_EDITED_BY");
			}
		}

		[Column]
		[DataMember]
		public DateTime LAST_EDITED_WHEN {
			get {
				return _LAST_EDITED_WHEN;
			}
			set {
				_LAST_EDITED_WHEN = value;
				MarkColumnModified("LAST_EDITED_WHEN");
			}
		}

	}
	
	/// <summary>
	/// Row of dbo.TEST_GROUP_TESTS, pairing a GROUP_ID with a TEST_ID under its own key
	/// GROUP_TEST_ID. Nothing in this class stops the same pair from being stored twice under
	/// different keys.
	/// </summary>
	[TableName("dbo.TEST_GROUP_TESTS"), PrimaryKey("GROUP_TEST_ID", AutoIncrement=false), ExplicitColumns]
	[DataContract]
	public class TEST_GROUP_TEST : TestManager.Record<TEST_GROUP_TEST>, IExtensibleDataObject
	{
		private ExtensionDataObject extensionData_Value;
		public ExtensionDataObject ExtensionData
		{
			get {  return extensionData_Value; }
			set { extensionData_Value = value; }
		}

		private int		_GROUP_TEST_ID;
		private int	_GROUP_ID;
		private int	_TEST_ID;
		private string	_LAST_EDITED_BY;
		private DateTime	_LAST_EDITED_WHEN;

		[Column]
		[DataMember]
		public int GROUP_TEST_ID {
			get {
				return _GROUP_TEST_ID;
			}
			set {
				_GROUP_TEST_ID = value;
				MarkColumnModified("GROUP_TEST_ID");
			}
		}

		[Column]
		[DataMember]
		public int GROUP_ID {
			get {
				return _GROUP_ID;
			}
			set {
				_GROUP_ID = value;
				MarkColumnModified("GROUP_ID");
			}
		}

		[Column]
		[DataMember]
		public int TEST_ID {
			get {
				return _TEST_ID;
			}
			set {
				_TEST_ID = value;
				MarkColumnModified("TEST_ID");
			}
		}

		[Column]
		[DataMember]
		public string LAST_EDITED_BY {
			get {
				return _LAST_EDITED_BY;
			}
			set {
				_LAST_EDITED_BY = value;
				MarkColumnModified("LAST_EDITED_BY");
			}
		}

		[Column]
		[DataMember]
		public DateTime LAST_EDITED_WHEN {
			get {
				return _LAST_EDITED_WHEN;
			}
			set {
				_LAST_EDITED_WHEN = value;
				MarkColumnModified("LAST_EDITED_WHEN");
			}
		}

	}
	
	/// <summary>
	/// Row of dbo.TEST_LINKS, tied to a test by TEST_ID and VERSION_ID. LINK_URL is stored exactly
	/// as given and is not parsed or checked here.
	/// </summary>
	[TableName("dbo.TEST_LINKS"), PrimaryKey("LINK_ID", AutoIncrement=false), ExplicitColumns]
	[DataContract]
	public class TEST_LINK : TestManager.Record<TEST_LINK>, IExtensibleDataObject
	{
		private ExtensionDataObject extensionData_Value;
		public ExtensionDataObject ExtensionData
		{
			get {  return extensionData_Value; }
			set { extensionData_Value = value; }
		}

		private int		_LINK_ID;
		private int	_TEST_ID;
		private int	_VERSION_ID;
		private string	_LINK_TYPE;
		private string	_LINK_URL;
		private string	_LINK_NOTES;
		private string	_LAST_EDITED_BY;
		private DateTime	_LAST_EDITED_WHEN;

		[Column]
		[DataMember]
		public int LINK_ID {
			get {
				return _LINK_ID;
			}
			set {
				_LINK_ID = value;
				MarkColumnModified("LINK_ID");
			}
		}

		[Column]
		[DataMember]
		public int TEST_ID {
			get {
				return _TEST_ID;
			}
			set {
				_TEST_ID = value;
				MarkColumnModified("TEST_ID");
			}
		}

		[Column]
		[DataMember]
		public int VERSION_ID {
			get {
				return _VERSION_ID;
			}
			set {
				_VERSION_ID = value;
				MarkColumnModified("VERSION_ID");
			}
		}

		[Column]
		[DataMember]
		public string LINK_TYPE {
			get {
				return _LINK_TYPE;
			}
			set {
				_LINK_TYPE = value;
				MarkColumnModified("LINK_TYPE");
			}
		}

		[Column]
		[DataMember]
		public string LINK_URL {
			get {
				return _LINK_URL;
			}
			set {
				_LINK_URL = value;
				MarkColumnModified("LINK_URL");
			}
		}

		[Column]
		[DataMember]
		public string LINK_NOTES {
			get {
				return _LINK_NOTES;
			}
			set {
				_LINK_NOTES = value;
				MarkColumnModified("LINK_NOTES");
			}
		}

		[Column]
		[DataMember]
		public string LAST_EDITED_BY {
			get {
				return _LAST_EDITED_BY;
			}
			set {
				_LAST_EDITED_BY = value;
				MarkColumnModified("LAST_EDITED_BY");
			}
		}

		[Column]
		[DataMember]
		public DateTime LAST_EDITED_WHEN {
			get {
				return _LAST_EDITED_WHEN;
			}
			set {
				_LAST_EDITED_WHEN = value;
				MarkColumnModified("LAST_EDITED_WHEN");
			}
		}

	}
	
	/// <summary>
	/// Row of dbo.TEST_PARAMETER_CONSTRAINTS. PARM_ID holds the key of a TEST_PARAMETER row.
	/// CONSTRAINT_TYPE and CONSTRAINT_DETAILS are free text with no format enforced by this class.
	/// </summary>
	[TableName("dbo.TEST_PARAMETER_CONSTRAINTS"), PrimaryKey("CONSTR_ID", AutoIncrement=false), ExplicitColumns]
	[DataContract]
	public class TEST_PARAMETER_CONSTRAINT : TestManager.Record<TEST_PARAMETER_CONSTRAINT>, IExtensibleDataObject
	{
		private ExtensionDataObject extensionData_Value;
		public ExtensionDataObject ExtensionData
		{
			get {  return extensionData_Value; }
			set { extensionData_Value = value; }
		}

		private int		_CONSTR_ID;
		private int	_PARM_ID;
		private string	_CONSTRAINT_TYPE;
		private string	_CONSTRAINT_DETAILS;
		private string	_LAST_EDITED_BY;
		private DateTime	_LAST_EDITED_WHEN;

		[Column]
		[DataMember]
		public int CONSTR_ID {
			get {
				return _CONSTR_ID;
			}
			set {
				_CONSTR_ID = value;
				MarkColumnModified("CONSTR_ID");
			}
		}

		[Column]
		[DataMember]
		public int PARM_ID {
			get {
				return _PARM_ID;
			}
			set {
				_PARM_ID = value;
				MarkColumnModified("PARM_ID");
			}
		}

		[Column]
		[DataMember]
		public string CONSTRAINT_TYPE {
			get {
				return _CONSTRAINT_TYPE;
			}
			set {
				_CONSTRAINT_TYPE = value;
				MarkColumnModified("CONSTRAINT_TYPE");
			}
		}

		[Column]
		[DataMember]
		public string CONSTRAINT_DETAILS {
			get {
				return _CONSTRAINT_DETAILS;
			}
			set {
				_CONSTRAINT_DETAILS = value;
				MarkColumnModified("CONSTRAINT_DETAILS");
			}
		}

		[Column]
		[DataMember]
		public string LAST_EDITED_BY {
			get {
				return _LAST_EDITED_BY;
			}
			set {
				_LAST_EDITED_BY = value;
				MarkColumnModified("LAST_EDITED_BY");
			}
		}

		[Column]
		[DataMember]
		public DateTime LAST_EDITED_WHEN {
			get {
				return _LAST_EDITED_WHEN;
			}
			set {
				_LAST_EDITED_WHEN = value;
				MarkColumnModified("LAST_EDITED_WHEN");
			}
		}

	}
	
	/// <summary>
	/// Row of dbo.TEST_PARAMETERS, keyed by PARM_ID and tied to a test by TEST_ID. As with the
	/// other records, the key comes from the caller rather than the database.
	/// </summary>
	[TableName("dbo.TEST_PARAMETERS"), PrimaryKey("PARM_ID", AutoIncrement=false), ExplicitColumns]
	[DataContract]
	public class TEST_PARAMETER : TestManager.Record<TEST_PARAMETER>, IExtensibleDataObject
	{
		private ExtensionDataObject extensionData_Value;
		public ExtensionDataObject ExtensionData
		{
			get {  return extensionData_Value; }
			set { extensionData_Value = value; }
		}

		private int		_PARM_ID;
		private int	_TEST_ID;
		private string	_PARAMETER_NAME;
		private string	_PARAMETER_NULLABLE;
		private string	_LAST_EDITED_BY;
		private DateTime	_LAST_EDITED_WHEN;

		[Column]
		[DataMember]
		public int PARM_ID {
			get {
				return _PARM_ID;
			}
			set {
				_PARM_ID = value;
				MarkColumnModified("PARM_ID");
			}
		}

		[Column]
		[DataMember]
		public int TEST_ID {
			get {
				return _TEST_ID;
			}
			set {
				_TEST_ID = value;
				MarkColumnModified("TEST_ID");
			}
		}

		[Column]
		[DataMember]
		public string PARAMETER_NAME {
			get {
				return _PARAMETER_NAME;
			}
			set {
				_PARAMETER_NAME = value;
				MarkColumnModified("PARAMETER_NAME");
			}
		}

		[Column]
		[DataMember]
		public string PARAMETER_NULLABLE {
			get {
				return _PARAMETER_NULLABLE;
			}
			set {
				_PARAMETER_NULLABLE = value;
				MarkColumnModified("PARAMETER_NULLABLE");
			}
		}

		[Column]
		[DataMember]
		public string LAST_EDITED_BY {
			get {
				return _LAST_EDITED_BY;
			}
			set {
				_LAST_EDITED_BY = value;
				MarkColumnModified("LAST_EDITED_BY");
			}
		}

		[Column]
		[DataMember]
		public DateTime LAST_EDITED_WHEN {
			get {
				return _LAST_EDITED_WHEN;
			}
			set {
				_LAST_EDITED_WHEN = value;
				MarkColumnModified("LAST_EDITED_WHEN");
			}
		}

	}
	
}
