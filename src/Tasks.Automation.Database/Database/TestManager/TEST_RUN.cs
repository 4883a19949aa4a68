namespace TestManager
{
	using System;
	using System.Data.Entity;
	using System.Data.SqlClient;
	using System.Runtime.Serialization;
	using static Tasks.Automation.Common.Enums;

	/// <summary>
	/// AutoIncrement is false, so RUN_ID is not generated on insert and must be assigned first.
	/// Left unset it is 0, and a second unset record would clash on the key.
	/// </summary>
	[PetaPoco.TableName("dbo.TEST_RUN")]
	[PetaPoco.PrimaryKey("RUN_ID", AutoIncrement = false)]
	[PetaPoco.ExplicitColumns]
	[DataContract]
	public class TEST_RUN : TestManager.Record<TEST_RUN>, IExtensibleDataObject
	{
		/// <summary>
		/// Holds members of incoming serialized data that this contract does not declare, so a
		/// round trip keeps them.
		/// </summary>
		ExtensionDataObject extensionData_Value;

		/// <summary>
		/// Gets or sets an <see cref="ExtensionDataObject"/> instance that contains data
		/// that was not recognized as belonging to the <see cref="TEST_RUN"/> type.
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
				// The column name is a literal that the compiler does not check, so a rename must
				// update both.
				MarkColumnModified("RUN_ID");
			}
		}

    int _GROUP_ID;
		/// <summary>
		/// Database column GROUP_ID</summary>
		[PetaPoco.Column]
		[DataMember]
		public int GROUP_ID
		{
			get
			{
				return _GROUP_ID;
			}
			set
			{
				_GROUP_ID = value;
				MarkColumnModified("GROUP_ID");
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

    string _RUN_IDENTIFIER;
		/// <summary>
		/// Database column RUN_IDENTIFIER</summary>
		[PetaPoco.Column]
		[DataMember]
		public string RUN_IDENTIFIER
		{
			get
			{
				return _RUN_IDENTIFIER;
			}
			set
			{
				_RUN_IDENTIFIER = value;
				MarkColumnModified("RUN_IDENTIFIER");
			}
		}

    string _RUN_STATUS;
		/// <summary>
		/// Database column RUN_STATUS</summary>
		[PetaPoco.Column]
		[DataMember]
		public string RUN_STATUS
		{
			get
			{
				return _RUN_STATUS;
			}
			set
			{
				_RUN_STATUS = value;
				MarkColumnModified("RUN_STATUS");
			}
		}

    string _RUN_NOTES;
		/// <summary>
		/// Database column RUN_NOTES</summary>
		[PetaPoco.Column]
		[DataMember]
		public string RUN_NOTES
		{
			get
			{
				return _RUN_NOTES;
			}
			set
			{
				_RUN_NOTES = value;
				MarkColumnModified("RUN_NOTES");
			}
		}

    DateTime _RUN_TIME;
		/// <summary>
		/// Database column RUN_TIME</summary>
		[PetaPoco.Column]
		[DataMember]
		public DateTime RUN_TIME
		{
			get
			{
				return _RUN_TIME;
			}
			set
			{
				// DateTime cannot be null, so an unset RUN_TIME stays DateTime.MinValue.
				_RUN_TIME = value;
				MarkColumnModified("RUN_TIME");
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
