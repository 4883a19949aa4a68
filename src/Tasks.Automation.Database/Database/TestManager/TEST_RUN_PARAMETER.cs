namespace TestManager
{
	using System;
	using System.Data.Entity;
	using System.Data.SqlClient;
	using System.Runtime.Serialization;
	using static Tasks.Automation.Common.Enums;

	/// <summary>
	/// The table name is plural while the class is singular; the attribute, not the class name,
	/// decides the table. RUN_PARM_ID is not generated and must be set before insert.
	/// </summary>
	[PetaPoco.TableName("dbo.TEST_RUN_PARAMETERS")]
	[PetaPoco.PrimaryKey("RUN_PARM_ID", AutoIncrement = false)]
	[PetaPoco.ExplicitColumns]
	[DataContract]
	public class TEST_RUN_PARAMETER : TestManager.Record<TEST_RUN_PARAMETER>, IExtensibleDataObject
	{
		/// <summary>
		/// Keeps unrecognised serialized members so they survive deserializing and serializing
		/// again.
		/// </summary>
		ExtensionDataObject extensionData_Value;

		/// <summary>
		/// Gets or sets an <see cref="ExtensionDataObject"/> instance that contains data
		/// that was not recognized as belonging to the <see cref="TEST_RUN_PARAMETER"/> type.
		/// </summary>
		public ExtensionDataObject ExtensionData
		{
			get
			{
				return this.extensionData_Value;
			}
			set
			{
				this.extensionData_Value = value;
			}
		}

    int _RUN_PARM_ID;
		/// <summary>
		/// Database column RUN_PARM_ID</summary>
		[PetaPoco.Column]
		[DataMember]
		public int RUN_PARM_ID
		{
			get
			{
				return _RUN_PARM_ID;
			}
			set
			{
				_RUN_PARM_ID = value;
				// Must name the column exactly as mapped.
				MarkColumnModified("RUN_PARM_ID");
			}
		}

    int _RUN_ID;
		/// <summary>
		/// Database column RUN_ID</summary>
		[PetaPoco.Column]
		[DataMember]
		public int RUN_ID
		{
			get
			{
				return _RUN_ID;
			}
			set
			{
				_RUN_ID = value;
				MarkColumnModified("RUN_ID");
			}
		}

    string _PARAMETER_NAME;
		/// <summary>
		/// Database column PARAMETER_NAME</summary>
		[PetaPoco.Column]
		[DataMember]
		public string PARAMETER_NAME
		{
			get
			{
				return _PARAMETER_NAME;
			}
			set
			{
				_PARAMETER_NAME = value;
				MarkColumnModified("PARAMETER_NAME");
			}
		}

    string _PARAMETER_VALUE;
		/// <summary>
		/// Database column PARAMETER_VALUE</summary>
		[PetaPoco.Column]
		[DataMember]
		public string PARAMETER_VALUE
		{
			get
			{
				return _PARAMETER_VALUE;
			}
			set
			{
				_PARAMETER_VALUE = value;
				MarkColumnModified("PARAMETER_VALUE");
			}
		}

    string _LAST_EDITED_BY;
		/// <summary>
		/// Database column LAST_EDITED_BY</summary>
		[PetaPoco.Column]
		[DataMember]
		public string LAST_EDITED_BY
		{
			get
			{
				return _LAST_EDITED_BY;
			}
			set
			{
				_LAST_EDITED_BY = value;
				MarkColumnModified("LAST_EDITED_BY");
			}
		}

    /// <summary>
    /// Unset, this stays DateTime.MinValue, since DateTime is not nullable.
    /// </summary>
    DateTime _LAST_EDITED_WHEN;
		/// <summary>
		/// Database column LAST_EDITED_WHEN</summary>
		[PetaPoco.Column]
		[DataMember]
		public DateTime LAST_EDITED_WHEN
		{
			get
			{
				return _LAST_EDITED_WHEN;
			}
			set
			{
				_LAST_EDITED_WHEN = value;
				MarkColumnModified("LAST_EDITED_WHEN");
			}
		}

	}
}
