#pragma warning disable 1591

namespace FBAAddOns.classes
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="ASPNetDbContext")]
	public class ASPNetDbContextDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new System.Data.Linq.Mapping.AttributeMappingSource();
		
		public ASPNetDbContextDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public ASPNetDbContextDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		public ASPNetDbContextDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public ASPNetDbContextDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
	}
}
#pragma warning restore 1591
