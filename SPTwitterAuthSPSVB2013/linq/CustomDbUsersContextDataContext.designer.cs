#pragma warning disable 1591

namespace SPTwitterAuthSPSVB2013.linq
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="CustomDbUsers")]
	public class CustomDbUsersContextDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new System.Data.Linq.Mapping.AttributeMappingSource();
		
		/// <summary>
		/// Opens over the connection string "CustomDbUsers", through the ADO.NET provider that its providerName names.
		/// </summary>
		public CustomDbUsersContextDataContext() : 
				this(CreateConnection(global::System.Configuration.ConfigurationManager.ConnectionStrings["CustomDbUsers"]))
		{
		}
		
		public CustomDbUsersContextDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public CustomDbUsersContextDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		public CustomDbUsersContextDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public CustomDbUsersContextDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public System.Data.Linq.Table<CustomDbUsersList> CustomDbUsersLists
		{
			get
			{
				return this.GetTable<CustomDbUsersList>();
			}
		}
		
		private static System.Data.IDbConnection CreateConnection(global::System.Configuration.ConnectionStringSettings settings)
		{
			System.Data.Common.DbConnection connection = System.Data.Common.DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
			connection.ConnectionString = settings.ConnectionString;
			return connection;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="CustomDbUsersList")]
	public class CustomDbUsersList
	{
		
		private string _username;
		
		private int _isadmin;
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_username", DbType="NVarChar(256) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string username
		{
			get
			{
				return this._username;
			}
			set
			{
				this._username = value;
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isadmin", DbType="Int NOT NULL")]
		public int isadmin
		{
			get
			{
				return this._isadmin;
			}
			set
			{
				this._isadmin = value;
			}
		}
	}
}
#pragma warning restore 1591
