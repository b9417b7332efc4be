/*
 * Read-only lookups for permission data: name-sorted lists of AcAct, Account, Rolemast and AppUser
 * rows, single names fetched by id, and AcPermission rows for one FactTableId. Each query keeps
 * only rows whose R and T columns are 0. Every method creates its own DataBase and connection and
 * runs one text query, so no state carries over between calls. Id values are placed inside single
 * quotes after quote doubles any apostrophes. getAcPermissionAct, by contrast, inserts its table
 * name and condition into the SQL exactly as given.
 */
namespace DataAccess {
    using System;
    using System.Data;
    using Common;

    public class AcPermissionDB {
        /// <summary>
        /// Returning from inside the using block still disposes the connection. The DataSet is
        /// already filled by then, so it stays usable.
        /// </summary>
        public DataSet getAcAct() {
            DataBase db = new DataBase();
            DataSet ds;
            string actSql = "SELECT AcActId,Name FROM AcAct  " + Settings.dbNoLockString + "  WHERE R=0 AND T=0 ORDER BY Name Asc";
            using (IDbConnection connection = db.GetConnection()) {
                ds = db.ExecuteDataset(connection, CommandType.Text, actSql);
                return ds;
            }
        }

        public DataSet getAccount() {
            DataBase db = new DataBase();
            DataSet ds;
            string accSql = "SELECT AcMastId,Account FROM Account  " + Settings.dbNoLockString + "  WHERE R=0 AND T=0 ORDER BY Account";
            using (IDbConnection connection = db.GetConnection()) {
                ds = db.ExecuteDataset(connection, CommandType.Text, accSql);
                return ds;
            }
        }

        public DataSet getRolemast() {
            DataBase db = new DataBase();
            DataSet ds;
            string roleSql = "SELECT RolemastID,RoleName FROM Rolemast  " + Settings.dbNoLockString + "  WHERE R=0 AND T=0 ORDER BY RoleName Asc";
            using (IDbConnection connection = db.GetConnection()) {
                ds = db.ExecuteDataset(connection, CommandType.Text, roleSql);
                return ds;
            }
        }

        public DataSet getAppUser() {
            DataBase db = new DataBase();
            DataSet ds;
            string userSql = "SELECT AppUserID,AppUserName FROM AppUser  " + Settings.dbNoLockString + "  WHERE R=0 AND T=0 ORDER BY AppUserName Asc";
            using (IDbConnection connection = db.GetConnection()) {
                ds = db.ExecuteDataset(connection, CommandType.Text, userSql);
                return ds;
            }
        }

        public string getNameByRolemastId(string rolemastId) {
            DataBase db = new DataBase();
            string name;
            // ExecuteScalar yields the first column, RoleName; the RolemastID column is ignored.
            // When no row matches, the cast of null leaves name null.
            string sql = "SELECT RoleName,RolemastID FROM Rolemast  " + Settings.dbNoLockString + "  WHERE R=0 AND T=0 AND RolemastID='" + quote(rolemastId) + "' ";
            using (IDbConnection connection = db.GetConnection()) {
                name = (string)db.ExecuteScalar(connection, CommandType.Text, sql);
            }
            return name;
        }

        public string getNameByAppUserId(string appUserId) {
            DataBase db = new DataBase();
            string name;
            string sql = "SELECT AppUserName,AppUserID FROM AppUser  " + Settings.dbNoLockString + "  WHERE R=0 AND T=0 AND AppUserID='" + quote(appUserId) + "' ";
            using (IDbConnection connection = db.GetConnection()) {
                name = (string)db.ExecuteScalar(connection, CommandType.Text, sql);
            }
            return name;
        }

        /// <summary>
        /// recorSourceFor picks the query shape and is compared in lower case, so "AcAct" and
        /// "ACACT" both match. A null value throws at ToLower. Any other value leaves sql empty,
        /// and that empty text is still executed.
        /// </summary>
        public DataSet getAcPermissionAct(string fromTable, string selectCondi, string recorSourceFor) {
            DataBase db = new DataBase();
            DataSet ds;
            string sql = string.Empty;

            // A missing condition becomes 1=1, so the trailing "and" in the generated WHERE clause
            // stays valid. Example: an empty selectCondi gives "type=2 and 1=1".
            if (null == selectCondi || selectCondi == string.Empty) {
                selectCondi = "1=1";
            }

            if (recorSourceFor.ToLower() == "acact") {
                sql = "Select acact.acactId,acact.name From acact,";
                // The subquery collects each distinct acactid in fromTable with type=2, and the
                // outer join adds the matching acact name.
                sql = sql + " (Select DISTINCT acactid  from " + fromTable + " where R=0 and T=0 and type=2 and " + selectCondi + " ) as ac";
                sql = sql + "  where acact.acactid=ac.acactId and acact.R=0 and acact.T=0 Order By acact.name";
            } else if (recorSourceFor.ToLower() == "acmast") {
                // This branch selects AcMast columns straight from fromTable, so fromTable must
                // expose an AcMast name or alias.
                sql = "select AcMast.AcMastId,AcMast.Account from " + fromTable + " where R=0 and T=0 and type=2 and " + selectCondi + "  order by  AcMast.Account";
            }

            using (IDbConnection connection = db.GetConnection()) {
                ds = db.ExecuteDataset(connection, CommandType.Text, sql);
                return ds;
            }
        }

        public string getNameByAcActId(string acActId) {
            DataBase db = new DataBase();
            string name;
            // As with the other name lookups, name is null when no row matches.
            string sql = "SELECT Name,AcActId FROM AcAct  " + Settings.dbNoLockString + "  WHERE R=0 AND T=0 AND AcActId='" + quote(acActId) + "' ";
            using (IDbConnection connection = db.GetConnection()) {
                name = (string)db.ExecuteScalar(connection, CommandType.Text, sql);
            }
            return name;
        }

        public string getNameByAcMastId(string acMastId) {
            DataBase db = new DataBase();
            string name;
            string sql = "SELECT Account,AcMastId FROM Account  " + Settings.dbNoLockString + "  WHERE R=0 AND T=0 AND AcMastId='" + quote(acMastId) + "' ";
            using (IDbConnection connection = db.GetConnection()) {
                name = (string)db.ExecuteScalar(connection, CommandType.Text, sql);
            }
            return name;
        }

        public DataSet getAcPermissionByFactId(string factId) {
            DataBase db = new DataBase();
            DataSet ds;
            // All non-excluded permission rows for one FactTableId come back in a new DataSet,
            // including their R and T columns.
            string sql = "SELECT AcPermissionId,UserMId,MenuItemId,FactTableId,R,T FROM AcPermission  " + Settings.dbNoLockString + "  Where R=0 And T=0 And FactTableId='" + quote(factId) + "'";
            using (IDbConnection connection = db.GetConnection()) {
                ds = db.ExecuteDataset(connection, CommandType.Text, sql);
                return ds;
            }
        }

        /// <summary>
        /// Same escaping as the party-head lookup: an apostrophe becomes two, and null is returned
        /// unchanged.
        /// </summary>
        private static string quote(string value) {
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
