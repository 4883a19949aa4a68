namespace TestManager
{
	using System;
	using System.Data.Entity;
	using System.Data.SqlClient;
	using System.Runtime.Serialization;
	using static Tasks.Automation.Common.Enums;

	/// <summary>
	/// VERSION_ID is not generated on insert, so assign it first. An unassigned int key is 0, so
	/// two unset inserts would clash on the primary key.
	/// </summary>
	[PetaPoco.TableName("dbo.TEST_VERSION")]
	[PetaPoco.PrimaryKey("VERSION_ID", AutoIncrement = false)]
	[PetaPoco.ExplicitColumns]
	[DataContract]
	public class TEST_VERSION : TestManager.Record<TEST_VERSION>, IExtensibleDataObject
	{
		/// <summary>
		/// Unknown members from incoming serialized data are kept here so a round trip does not
		/// lose them.
		/// </summary>
		ExtensionDataObject extensionData_Value;

		/// <summary>
		/// Gets or sets an <see cref="ExtensionDataObject"/> instance that contains data
		/// that was not recognized as belonging to the <see cref="TEST_VERSION"/> type.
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

    int _VERSION_ID;
		/// <summary>
		/// Database column VERSION_ID</summary>
		[PetaPoco.Column]
		[DataMember]
		public int VERSION_ID
		{
			get
			{
				return _VERSION_ID;
			}
			set
			{
				_VERSION_ID = value;
				MarkColumnModified("VERSION_ID");
			}
		}

    int _TEST_ID;
		/// <summary>
		/// Database column TEST_ID</summary>
		[PetaPoco.Column]
		[DataMember]
		public int TEST_ID
		{
			get
			{
				return _TEST_ID;
			}
			set
			{
				_TEST_ID = value;
				MarkColumnModified("TEST_ID");
			}
		}

    string _VERSION_NAME;
		/// <summary>
		/// Database column VERSION_NAME</summary>
		[PetaPoco.Column]
		[DataMember]
		public string VERSION_NAME
		{
			get
			{
				return _VERSION_NAME;
			}
			set
			{
				_VERSION_NAME = value;
				MarkColumnModified("VERSION_NAME");
			}
		}

    string _VERSION_NOTES;
		/// <summary>
		/// Database column VERSION_NOTES</summary>
		[PetaPoco.Column]
		[DataMember]
		public string VERSION_NOTES
		{
			get
			{
				return _VERSION_NOTES;
			}
			set
			{
				_VERSION_NOTES = value;
				MarkColumnModified("VERSION_NOTES");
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
    /// Not nullable; an unassigned value is DateTime.MinValue.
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
