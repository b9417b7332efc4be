/*
 * Builds the provider-specific database layer named by the DatabaseType app setting.
 */
using System;
using System.Configuration;

namespace DataAccess.RDBMS 
{
	/// <summary>
	///	Creates the database layer named by the DatabaseType setting.
	/// </summary>
	public class BaseClassHelper
	{
		public static BaseClassDB GetRDBMSLayer() 
		{			
			// For example, DatabaseType "SqlServer" gives DataAccess.RDBMS.SqlServerDB; GetType
			// with true throws if that type is not found.
			string databaseType = "DataAccess.RDBMS."+ ConfigurationManager.AppSettings["DatabaseType"] +"DB";
			Type dataAccessLayerType = System.Type.GetType(databaseType, true );
			// Only direct subclasses of BaseClassDB pass this check.
			if (dataAccessLayerType.BaseType != Type.GetType("DataAccess.RDBMS.BaseClassDB"))
				throw new Exception("Data Access Layer does not inherit DataAccessLayerBaseClass!");
			
			BaseClassDB dataAccessLayer = (BaseClassDB)Activator.CreateInstance(dataAccessLayerType);
			return dataAccessLayer;

		}
	}
}
