namespace TestManager
{
	using System;
	using System.Data.Entity;
	using System.Data.SqlClient;
	using System.Runtime.Serialization;
	using static Tasks.Automation.Common.Enums;

	/// <summary>
	/// Maps to the plural TEST_RUN_RESULTS table. RUN_RESULTS_ID is not generated on insert, so
	/// callers supply it; left unset it is 0.
	/// </summary>
	[PetaPoco.TableName("dbo.TEST_RUN_RESULTS")]
	[PetaPoco.PrimaryKey("RUN_RESULTS_ID", AutoIncrement = false)]
	[PetaPoco.ExplicitColumns]
	[DataContract]
	public class TEST_RUN_RESULT : TestManager.Record<TEST_RUN_RESULT>, IExtensibleDataObject
	{
		/// <summary>
		/// Filled during DataContract deserialization with members this type does not declare, so
		/// they are written back on serialization.
		/// </summary>
		ExtensionDataObject extensionData_Value;

		/// <summary>
		/// Gets or sets an <see cref="ExtensionDataObject"/> instance that contains data
		/// that was not recognized as belonging to the <see cref="TEST_RUN_RESULT"/> type.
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

    int _RUN_RESULTS_ID;
		/// <summary>
		/// Database column RUN_RESULTS_ID</summary>
		[PetaPoco.Column]
		[DataMember]
		public int RUN_RESULTS_ID
		{
			get
			{
				return _RUN_RESULTS_ID;
			}
			set
			{
				_RUN_RESULTS_ID = value;
				// The column name is passed as a literal, so it must be kept in step with the
				// property if either is renamed.
				MarkColumnModified("RUN_RESULTS_ID");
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

    string _RUN_RESULTS;
		/// <summary>
		/// Database column RUN_RESULTS</summary>
		[PetaPoco.Column]
		[DataMember]
		public string RUN_RESULTS
		{
			get
			{
				return _RUN_RESULTS;
			}
			set
			{
				_RUN_RESULTS = value;
				MarkColumnModified("RUN_RESULTS");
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
