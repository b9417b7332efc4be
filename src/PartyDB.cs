/*
 * Reads party (customer) records and related account, address, status and tax data from the
 * database, and runs one update that copies membership account details onto parties. Each method
 * builds its own SQL text, opens a connection from a new DataBase helper inside a using block, and
 * runs a single ExecuteDataset, ExecuteScalar or ExecuteNonQuery call or a short fixed sequence of
 * them. Most queries append Common.Settings.dbNoLockString after each table name and splice caller
 * values in as quoted literals through escapeQuotes; getCustomerListByParentID is the one that
 * binds a command parameter instead. The class keeps no fields, so calls do not depend on each
 * other or on order. Scalar lookups return an empty string or zero when nothing comes back.
 */
using System;
using System.Data;
using System.Data.Common;

using Common;

namespace DataAccess
{
    public class PartyDB
    {
        public PartyDB()
        {
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside a single-quoted SQL literal, for
        /// example O'Neil becomes O''Neil; null passes through as null and then concatenates as
        /// nothing.
        /// </summary>
        private static string escapeQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// get PartyHead details by headId
        /// </summary>
        /// <param name="partyHeadId"></param>
        /// <returns></returns>
        public DataSet getPartyHeadFeatureByID(string partyHeadId)
        {
            // Matches the argument against PartyHeads.PartyMastId and returns every column of the
            // matching rows.
            string strsqlqpart = "SELECT PartyHeads.* FROM PartyHeads  " +
            Common.Settings.dbNoLockString +
            "  WHERE PartyMastId ='" + escapeQuotes(partyHeadId) + "'";
            DataSet dt;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                // The DataSet is filled before the using block disposes the connection, so the
                // returned data stays readable after the connection is gone; the other methods
                // rely on the same pattern.
                dt = database.ExecuteDataset(con, CommandType.Text, strsqlqpart);
            }
            return dt;
        }

        /// <summary>
        /// get active customer on user search either by partyNo or by name
        /// </summary>
        /// <param name="typedString"></param>
        /// <returns></returns>
        public DataSet getListByPartyNoOrName(string typedString, string filterString, out string partyORname)
        {
            DataBase database = new DataBase();
            // The out value must be assigned on every path, so it starts empty and stays empty
            // when no search runs or nothing matches.
            partyORname = string.Empty;
            string strsqlqpart = "SELECT PartyList.MemberNo, PartyList.PartyMastId, PartyList.Name, PartyList.Pname, PartyList.Add1, PartyList.PartyNo,PartyList.Add2, PartyList.Add3, PartyList.DoorNo, PartyList.post,PartyList.PinCode,PartyList.PanNo,PartyList.T, PartyList.MemHdPfix,PartyList.AskMem,PartyList.UcId, PartyList.mobileno, PartyList.resphoneno,PartyList.officephoneno,PartyList.PriPartyMastId FROM PartyList  " + Common.Settings.dbNoLockString;

            // When typedString is empty no query runs, and this fresh DataSet is returned with no
            // tables at all, so callers must check the table count before reading Tables[0].
            DataSet partyDs = new DataSet();
            using (IDbConnection con = database.GetConnection())
            {
                // A null typedString also passes this test; escapeQuotes returns null, the pattern
                // collapses to '%', and the search returns every row that filterString allows.
                if (typedString != string.Empty)
                {
                    partyORname = "PARTYNO";
                    // filterString is inserted as written ahead of the AND, so it must be a
                    // complete condition without the WHERE keyword. The typed text is used as a
                    // prefix: typing 10 matches party numbers 10, 101, 1055 and so on.
                    partyDs = database.ExecuteDataset(con, CommandType.Text,
                        strsqlqpart + " WHERE " + filterString + " AND PartyList.PartyNo like '" + escapeQuotes(typedString) + "%' ORDER BY PFIX,VCNO,SFIX");
                    if (partyDs.Tables[0].Rows.Count == 0)
                    {
                        // This runs only when no party number starts with the typed text; the same
                        // prefix is then tried against Name, and the out flag tells the caller
                        // which column produced the rows.
                        partyDs = database.ExecuteDataset(con, CommandType.Text,
                             strsqlqpart + " WHERE " + filterString + " AND PartyList.Name like '" + escapeQuotes(typedString) + "%' ORDER BY PFIX,VCNO,SFIX");

                        partyORname = "NAME";
                    }
                    // If the name search also found nothing, the flag is cleared so callers can
                    // tell an empty result apart from a number or name hit.
                    if (partyDs.Tables[0].Rows.Count == 0)
                    {
                        partyORname = string.Empty;
                    }
                }
            }
                return partyDs;
        }

        /// <summary>
        /// get customer list by condition string
        /// </summary>
        /// <param name="condiString">should not include WHERE</param>
        /// <returns></returns>
        public DataSet getCustomerListByCondi(string condiString)
        {
            // condiString goes straight after WHERE and must not contain that keyword; results are
            // ordered by the party number parts Pfix, VcNo and Sfix.
            string strsqlqpart = "SELECT PartyList.MemberNo, PartyList.PartyMastId, PartyList.Name, PartyList.Pname," +
            "PartyList.Add1, PartyList.PartyNo,PartyList.Add2, PartyList.Add3, PartyList.DoorNo," +
            "PartyList.post,PartyList.PinCode, PartyList.T,PartyList.PanNo, PartyList.MemHdPfix,PartyList.AskMem," +
            "PartyList.UcId,PartyList.mobileno, PartyList.resphoneno,PartyList.officephoneno,PartyList.PriPartyMastId " +
            " FROM PartyList  " +
            Common.Settings.dbNoLockString +
            " WHERE " +
            condiString +
            " ORDER BY Pfix,VcNo,Sfix";
            DataSet partyDs;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                partyDs = database.ExecuteDataset(con, CommandType.Text, strsqlqpart);
            }
            return partyDs;
        }

        /// <summary>
        /// get parMastID and membershipNo by PartyNo
        /// </summary>
        /// <param name="partyNoOrName"></param>
        /// <returns></returns>
        public DataSet getIdAndNameByPartyNoOrName(string partyNoOrName)
        {
            DataBase database = new DataBase();
            DataSet dsPartyM;
            string strsqlPartyM = "SELECT PartyList.PartyMastId, PartyList.PartyNo,PartyList.Name, PartyList.MemberNo,PartyList.AskMem,PartyList.PriPartyMastId FROM PartyList  "+ Common.Settings.dbNoLockString;
            using (IDbConnection con = database.GetConnection())
            {
                // Tries an exact match on PartyNo first and only falls back to an exact Name match
                // when that returns no rows, so a value that is both a party number and a name
                // resolves as the number.
                dsPartyM = database.ExecuteDataset(con,
                    CommandType.Text,
                    strsqlPartyM + " WHERE PartyList.PartyNo ='" +
                    escapeQuotes(partyNoOrName) + "'");
                if (dsPartyM.Tables[0].Rows.Count == 0)
                {
                    dsPartyM = database.ExecuteDataset(con,
                        CommandType.Text,
                             strsqlPartyM + " WHERE PartyList.Name ='" +
                             escapeQuotes(partyNoOrName) + "'");
                }
            }
            return dsPartyM;
        }

        /// <summary>
        /// get PartyNo by PartyMastId
        /// </summary>
        /// <param name="partyMastId"></param>
        /// <returns></returns>
        public DataSet getPartyNoByID(string partyMastId)
        {
            DataBase database = new DataBase();
            DataSet dt;
            // Returns at most the rows whose PartyMastId equals the argument; an unknown id gives
            // a table with zero rows rather than null.
            string strsqlPartyM = "SELECT PartyList.PartyMastId,PartyList.PartyNo,PartyList.Name, PartyList.MemberNo, PartyList.AskMem,PartyList.PriPartyMastId FROM PartyList  " +
 Common.Settings.dbNoLockString +
 " WHERE PartyList.PartyMastId = '" + escapeQuotes(partyMastId) +
 "'";
            using (IDbConnection con = database.GetConnection())
            {
                dt = database.ExecuteDataset(con, CommandType.Text,
                    strsqlPartyM);
            }
            return dt;
        }

        /// <summary>
        /// get PartyMastId by account master id
        /// </summary>
        /// <param name="acmastID"></param>
        /// <returns></returns>
        public string getPartyMastIDbyAcmastID(string acmastID)
        {
            DataBase database = new DataBase();
            // Only AcMast rows with R = 0 are considered, so an account with any other R value
            // resolves as if it did not exist.
            string strsql = "SELECT PartyMastId FROM AcMast  " +
 Common.Settings.dbNoLockString +
 " WHERE (R = 0) AND  AcMastId='" + escapeQuotes(acmastID) + "'";
            object obj;
            using (IDbConnection con = database.GetConnection())
            {
                obj = database.ExecuteScalar(con, CommandType.Text, strsql);
            }
            // A null scalar result becomes an empty string; otherwise the PartyMastId value is
            // returned in its string form.
            return (obj == null ? string.Empty : obj.ToString());
        }

        /// <summary>
        /// get party ant pri party masterIds by account master id
        /// </summary>
        /// <param name="acmastId"></param>
        /// <returns></returns>
        public DataSet getPartyAndPriPartyMastIDByAcmastID(string acmastId)
        {
            // The inner join returns a row only when both the AcMast row and its PartyMast row
            // have R = 0, so a party with another R value gives an empty table even if the account
            // row qualifies.
            string strsql = "SELECT Acmast.PartyMastId,PartyMast.PriPartyMastID FROM AcMast  "
                            + Common.Settings.dbNoLockString
                            + " INNER JOIN PartyMast "
                            + Common.Settings.dbNoLockString
                            + " ON Acmast.Partymastid = PartyMast.PartyMastId AND PartyMast.R = 0 WHERE Acmast.R = 0 AND  AcMastId='" + escapeQuotes(acmastId) + "'";
            DataSet ds;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, strsql);
            }
            return ds;
        }

        public string getPriPartyMastID(string acmastID)
        {
            // Returns PriPartyMastId from AcSub, or the account's own PartyMastId when
            // PriPartyMastId is null, so a caller always gets one id to group on when the account
            // row exists.
            string strsql = "select case when pripartymastid is null then PartyMastid else pripartymastid end as partymastid "
                            + " from AcSub where AcmastId ='" + escapeQuotes(acmastID) + "'";
            object obj;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                obj = database.ExecuteScalar(con, CommandType.Text, strsql); 
            }
            return (obj == null ? string.Empty : obj.ToString());
        }

        /// <summary>
        /// get party address by partymastID
        /// </summary>
        /// <param name="partyMastID"></param>
        /// <returns></returns>
        public DataSet getPartyAddressByPartymastID(string partyMastID)
        {
            string nolockString = Common.Settings.dbNoLockString;

            // PartyAddK is joined only for the language in Settings.generalSetting.lang, and all
            // three joins are left outer joins, so a party with no local-language address, org
            // type or salutation still returns one row with nulls in those columns.
            string strsqlAdd = "SELECT PartyAll.*,OrgType.Name AS OrgTypeName,OrgSalute.Name As OrgSaluteName, PartyAddK.PartyMastKID,PartyAddK.SaluteK,PartyAddK.NameK, PartyAddK.PnameK, PartyAddK.DoorNoK,PartyAddK.Add1K,PartyAddK.Add2K, PartyAddK.Add3K, PartyAddK.PostK ,PartyAll.AadharIdNo FROM  PartyAll " + nolockString +
" LEFT OUTER JOIN  PartyAddK " + nolockString +
" ON PartyAll.PartymastId = PartyAddK.PartymastId" +
" AND PartyAddK.Lang ='" + Settings.generalSetting.lang.Trim() +
"' LEFT OUTER JOIN  OrgType " + nolockString + " ON PartyAll.OrgTypeId = OrgType.OrgTypeId LEFT OUTER JOIN  OrgSalute " + nolockString + " ON PartyAll.OrgSaluteId = OrgSalute.OrgSaluteId " +
" WHERE PartyAll.PartyMastId ='" + escapeQuotes(partyMastID) +
"'";
            DataSet ds;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, strsqlAdd);
            }
            return ds;
        }

        public DataSet getPermanentAddress(String condiString)
        {
            // Permanent addresses are selected by the literal category code #PA; see
            // getFullAddress for how the category is applied.
            return getFullAddress(condiString, "#PA");
        }

        public DataSet getCommunicationAddress(String condiString)
        {
            // Communication addresses pass #CA, which getFullAddress turns into a match on the
            // party's own ComAddressId rather than on a fixed category code.
            return getFullAddress(condiString, "#CA");
        }


        /// <summary>
        /// Define if the address is Permanent or Communication: pass the condition to match the Acmastid and the category to load the correct address
        /// </summary>
        /// <param name="condstring"></param>
        /// <param name="addCatergory">Pass here "#CA" for Communication Address
        ///                            Pass here "#PA" for Permanent Address </param>
        /// <returns></returns>
        private DataSet getFullAddress(String condstring, String addCatergory)
        {
            DataBase database = new DataBase();
            // The command is a two-statement batch: the first SELECT ... INTO fills the session
            // temporary table #FULLADDRESS, and the second reads it back with balances. Both
            // statements must stay in this one command text so they run on the same connection
            // session, where the temporary table is visible.
            string strsqlJoin = " SELECT Account.pfix As AcPfix,Account.DrCr, AcSub.PartyMastId,AcSub.AcMastId, AcSub.Account, AcSub.Pfix,AcSub.Pzero, AcSub.Vcno, AcSub.Sfix,AcSub.ShortAc, " +
            " AcSub.AcSuperId, AcSub.AcActId, AcSub.AcParentId, AcSub.BalSheet,AcSub.Type, PartyAll.Pfix AS PartyNoPfix, PartyAll.Vcno As PartyNoVcno, PartyAll.Sfix As PartyNoSfix, PartyAll.PartyNo," +
            "PartyAll.sex, PartyAll.BirthDt, PartyAll.AreaName, PartyAll.Dt, PartyAll.AreaNameK, PartyAll.VillageName,PartyAll.PlaceNameK,PartyAll.Talukname, PartyAll.TaluknameK, PartyAll.DistrictName," +
            "PartyAll.DistrictNameK,PartyAll.StateName, PartyAll.StateNameK, PartyAll.CountryName, PartyAll.CountryNameK,PartyAll.MemberNo, PartyAll.MemId,PartyAll.OrgTypeId,AddressAll.Name, AddressAll.Pname," +
            "AddressAll.DoorNo, AddressAll.Add1, AddressAll.Add2, AddressAll.Add3,AddressAll.post, AddressAll.PinCode,  AddressAll.Prelation,PartyAll.ageOnOpDt,PartyAll.occupationnamek,PartyAll.OccupationName, "+
            "AddressAll.salute,AddressAll.OrgSaluteId,AddressAll.OrgSaluteName, AddressAll.OrgSaluteNameK, AddressAllK.saluteK, AddressAllK.NameK, AddressAllK.PnameK, AddressAllK.DoorNoK, AddressAllK.Add1K, AddressAllK.Add2K," +
            "AddressAllK.Add3K, AddressAllK.PostK " +
            " into #FULLADDRESS FROM AcSub  "+ 
            Common.Settings.dbNoLockString +
            "  INNER JOIN Account  " +
           Common.Settings.dbNoLockString +
          "  ON AcSub.AcParentId = Account.AcMastId LEFT OUTER JOIN  PartyAll  " +
           Common.Settings.dbNoLockString +
          "  ON AcSub.PartyMastId = PartyAll.PartyMastId ";

          
            
            // For any category other than #CA, the address rows are filtered on AddcategoryId
            // equal to the passed code, for example #PA.
            string categoryCondi = " AND AddressAll.AddcategoryId = '" + addCatergory + "' ";
            // A communication address is the one whose category id equals PartyAll.ComAddressId,
            // so each party's chosen address is used instead of a fixed code.
            if (addCatergory == "#CA")
            {
                // communication address: the category is the party's ComAddressId
                categoryCondi = " AND PartyAll.ComAddressId = AddressAll.AddcategoryId ";
            }
          

            // condstring follows WHERE as written and must not include the keyword. The second
            // statement sums ACSUBSUM.bal per sub-account, matching both the sub-account id and
            // the parent id, and negates the sum when DrCr = 1: rows of 100 and 50 under a DrCr 1
            // parent give -150. Accounts without ACSUBSUM rows get BAL 0 through ISNULL.
            strsqlJoin = strsqlJoin + " INNER JOIN AddressAll  " +
           Common.Settings.dbNoLockString +
               "  ON PartyAll.PartyMastId = AddressAll.PartyMastId" + categoryCondi + "LEFT OUTER JOIN AddressAllK  " +
            Common.Settings.dbNoLockString +
               "  ON AddressAll.AddressId = AddressAllK.AddressID  WHERE " +
               condstring +
               " SELECT #FULLADDRESS.*,ISNULL(bal.bal,0) AS BAL from #FULLADDRESS  left join (select ACSUBSUM.acsubid, " +
               "SUM(ACSUBSUM.bal * (CASE WHEN #FULLADDRESS.DRCR = 1 THEN -1 ELSE 1 END))  AS bal from #FULLADDRESS inner join ACSUBSUM  "+
               Common.Settings.dbNoLockString +
               "  on #FULLADDRESS.acmastid=ACSUBSUM.acsubid  and #FULLADDRESS.acparentid = ACSUBSUM.acmastid  GROUP BY ACSUBSUM.ACsubID) as bal ON #FULLADDRESS.ACMASTID = BAL.ACsubID";

           
            DataSet ds;
            using (IDbConnection con = database.GetConnection())
            {
                // ExecuteDataset receives the whole batch, so the rows returned are those of the
                // final SELECT over #FULLADDRESS with its BAL column.
                ds = database.ExecuteDataset(con, CommandType.Text, strsqlJoin);
            }
            
            return ds;
        }
        



        /// <summary>
        /// get shared fields in the same order as in the interface by PartyMastId
        /// </summary>
        /// <param name="partyMastID"></param>
        /// <returns></returns>
        public DataSet getPartySharedFieldList(string partyMastID)
        {
            // Only PartyAdd rows with T = 0 are returned, and the language rows come from
            // PartyAddK through a left outer join with no language filter, so a party with several
            // PartyAddK rows yields one row per language row.
            string strsqlqpart = "SELECT PartyAdd.salute,PartyAdd.name,PartyAdd.prelation,PartyAdd.pname, "+
            "PartyAdd.doorno,PartyAdd.add1,PartyAdd.add2,PartyAdd.add3,PartyAdd.pinmastid, PartyAdd.Pincode,PartyAdd.post, "+
            "PartyAdd.areaid,PartyAdd.villageid,PartyAdd.resphonecode,PartyAdd.resphoneno, "+
            "PartyAdd.officephonecode,PartyAdd.officephoneno,PartyAdd.mobilecode,PartyAdd.mobileno, "+
            "PartyAdd.email,PartyAdd.panno,PartyAdd.faxno,PartyAdd.sex,PartyAdd.casteid,"+
            "PartyAdd.occupationid,PartyAdd.designationid,PartyAdd.categoryid,PartyAdd.birthdt,"+
            "PartyAdd.IntroPartyId,PartyAdd.IntroName,PartyAdd.AskMem, PartyAddK.namek,PartyAddK.salutek,PartyAddK.pnamek,PartyAddK.doornok, "+
            "PartyAddK.add1k,PartyAddK.add2k,PartyAddK.add3k,PartyAddK.postk " +
            " FROM PartyAdd LEFT OUTER JOIN PartyAddK  ON PartyAdd.PartyMastId = PartyAddK.PartyMastId  WHERE "+
            "PartyAdd.T = 0 AND PartyAdd.PartyMastId ='" + escapeQuotes(partyMastID) + "'";
            DataSet ds;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, strsqlqpart);
            }
            return ds;
        }

        /// <summary>
        /// get top record by PartyMastID
        /// </summary>
        /// <param name="paraPartyMastID"></param>
        /// <returns></returns>
        public DataSet getTopRecByPartyMastID(string paraPartyMastID)
        {
            // TOP 1 limits the result to at most one row, so a non-empty table simply shows that
            // at least one Acmast row refers to the party.
            string strsqlqpart = "SELECT TOP 1 PartyMastId FROM Acmast  " +
                Common.Settings.dbNoLockString +
            "  WHERE PartyMastId ='" + escapeQuotes(paraPartyMastID) + "'";
            
            DataSet dt;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                dt = database.ExecuteDataset(con, CommandType.Text, strsqlqpart);
            }
            return dt;
        }

        public string getPartyNoByMemberNo(string acParentID, string memberNo)
        {
            // Looks up the party number by parent account id and account number together in
            // ShareViewAll; no match yields an empty string.
            string strsql = "SELECT PartyNo FROM ShareViewAll " +
                Common.Settings.dbNoLockString +
                " WHERE AcParentId ='" +
                escapeQuotes(acParentID) + "' AND Account ='"
                + escapeQuotes(memberNo) + "'";
            object obj;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                obj = database.ExecuteScalar(con, CommandType.Text, strsql);
            }
            return (obj == null ? string.Empty : obj.ToString());
        }

        public string getPartyMastIDByPartyNo(string partyNo)
        {
            // Resolves a party number to its PartyMastId through an exact match on
            // PartyList.PartyNo.
            string strsqlqpart = "SELECT PartyMastId FROM PartyList " + Common.Settings.dbNoLockString +
                                " WHERE PartyNo ='" + escapeQuotes(partyNo) + "'";
            object partyMastID;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                partyMastID = database.ExecuteScalar(con, CommandType.Text, strsqlqpart);
            }
            return (partyMastID == null ? string.Empty : partyMastID.ToString());
        }

        /// <summary>
        /// Sent the customer data details to dataset
        /// </summary>
        /// <param name="strParentId"></param>
        /// <returns></returns>
        public DataSet getCustomerListByParentID(String strParentId)
        {
            // All parties whose AcSub rows under the given parent have R = 0 are listed. The left
            // join to PartyMem repeats a party once per PartyMem row, and the ordering by VCNo
            // then Code keeps those rows together.
            string strsqlqpart = "SELECT PartyAll.PartyMastId, PartyAll.dt, PartyAll.Pfix, PartyAll.Pzero, PartyAll.Vcno, PartyAll.Sfix,  PartyAll.PartyNo, PartyAll.Name, PartyAll.Prelation, PartyAll.Pname, PartyAll.DoorNo, PartyAll.Add1,  PartyAll.Add2, PartyAll.Add3, PartyAll.post, PartyAll.PinCode, PartyAll.sex, PartyAll.MobileNo,  PartyAll.VillageName, PartyAll.AreaName,partyall.TalukName  ,PartyAll.DistrictName,  PartyMem.name AS memName,PartyMem.PhoneCode,PartyMem.PhoneNo,PartyMem.Code FROM  PartyAll Left JOIN  PartyMem ON PartyAll.PartyMastId = PartyMem.PartyMastId WHERE PartyAll.PartyMastId IN (SELECT PartyMastId FROM AcSub WHERE AcParentId = @parentId AND R = 0) Order By PartyAll.VCNo,PartyMem.Code";
            DataSet ds;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                // The parent id is bound as the @parentId parameter rather than concatenated into
                // the text, so it needs no quote escaping.
                DbCommand cmd = database.getSqlStringCommand(strsqlqpart);
                database.addInParameter(cmd, "@parentId", DbType.String, strParentId);
                ds = database.ExecuteDataset(con, cmd);
            }
            return ds;
        }

        public int getIsExpired(string partyMastID)
        {
            string strsql = "SELECT IsExpired FROM PartyMast " +
                Common.Settings.dbNoLockString +
                " WHERE PartyMastID = '" + escapeQuotes(partyMastID) + "'";
            object obj;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                obj = database.ExecuteScalar(con, CommandType.Text, strsql);
            }
            // When the scalar result is null the party counts as not expired (0); otherwise the
            // stored value is parsed as an integer.
            if (obj == null)
                return 0;
            else
            {
                return int.Parse(obj.ToString());
            }
        }

        public DataSet getPartyEligibleStatus(string partymastid)
        {
            // Returns Dt, IsExpired, T and UCId in one row so a caller can judge eligibility with
            // a single round trip.
            string strsql = "SELECT Dt,IsExpired,T,UCId FROM PartyMast " +
                            Common.Settings.dbNoLockString +
                            " WHERE PartyMastID = '" + escapeQuotes(partymastid) + "'";
            DataSet ds;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, strsql);
            }
            return ds;
        }

        public int getIsDisabled(string partyMastID)
        {
            string strsql = "SELECT T FROM PartyMast " +
                Common.Settings.dbNoLockString +
                " WHERE PartyMastID = '" + escapeQuotes(partyMastID) + "'";
            object obj;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                obj = database.ExecuteScalar(con, CommandType.Text, strsql);
            }
            // Returns the PartyMast.T value as an integer, with 0 when the scalar result is null.
            return obj == null ? 0 : int.Parse(obj.ToString());
        }

        public string getPartyIntroducerID(string partyMastiD)
        {
            // Only PartyMast rows with R = 0 are read; a null result yields an empty string.
            string strsql = "SELECT IntroPartyId FROM PartyMast " +
                Common.Settings.dbNoLockString +
                " WHERE R = 0 AND PartyMastId ='" + escapeQuotes(partyMastiD) + "'";
            object obj;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                obj = database.ExecuteScalar(con, CommandType.Text, strsql);
            }
            return (obj == null ? string.Empty : obj.ToString());
        }

        public DataSet getPartyActiveStatus(string partyMastID)
        {
            // Returns T and IsExpired together in one row, the same flags getIsDisabled and
            // getIsExpired read one at a time.
            string strsql = "SELECT T, IsExpired FROM PartyMast" +
                Common.Settings.dbNoLockString +
                " WHERE PartyMastId ='" + escapeQuotes(partyMastID) + "'";
            DataSet ds;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                ds = database.ExecuteDataset(con, CommandType.Text, strsql);
            }
            return ds;
        }

        public string getPartyNote(string partyMastID)
        {
            string strsql = "SELECT Remark FROM PartyNote " +
                Common.Settings.dbNoLockString +
                " WHERE R = 0 AND PartymastId ='" + escapeQuotes(partyMastID) + "'";
            object obj;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                obj = database.ExecuteScalar(con, CommandType.Text, strsql);
            }
            // Both null and DBNull results become an empty string, so a missing note and a note
            // row with a null Remark look the same to the caller.
            return (obj == null || obj == DBNull.Value ? string.Empty : obj.ToString());
        }

        public string getPartySex(string partyMastID)
        {
            // A null or DBNull Sex value is returned as an empty string.
            string strsqlqpart = "SELECT Sex FROM PartyMast " +
                Common.Settings.dbNoLockString +
                " WHERE PartymastId ='" + escapeQuotes(partyMastID) + "'";
            object obj;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                obj = database.ExecuteScalar(con, CommandType.Text, strsqlqpart);
            }
            return (obj == null || obj == DBNull.Value ? string.Empty : obj.ToString());
        }

        public bool updatePartyMemberNo(string memAcmastID)
        {
            try
            {
                // The member head prefix is fetched from AccountDB before any SQL runs and is
                // placed into the UPDATE as a literal.
                AccountDB accdb = new AccountDB();
                string memberNoPfix = accdb.getAcPfix(memAcmastID);
                // Every party that owns an Acmast row under the given parent gets its membership
                // id, head id, prefix, number parts, member number and short account copied from
                // that row.
                string strsql = "UPDATE PartyMast SET MemId = Acmast.AcmastId," +
                "MemHdID =Acmast.AcParentId,MemHdPfix ='" + memberNoPfix +
                "',MemNoPfix =Acmast.Pfix,MemNoPzero =Acmast.Pzero,MemNoVcno =Acmast.VcNo,MemNoSfix =Acmast.Sfix,MemberNo =Acmast.Account," +
                "MemShortAc = Acmast.AccountK FROM Partymast INNER JOIN Acmast ON PARTYMAST.PARTYMASTID = ACMAST.Partymastid " +
                "WHERE ACMAST.ACPARENTID = '" + escapeQuotes(memAcmastID) + "'";
                DataBase database = new DataBase(); 
                // The entry date comes from the database helper and is written into edt. Only
                // surity rows whose AcSubId is still null are filled, so running the method again
                // does not overwrite links already set.
                string surityUpdateFiller = " UPDATE surity SET acsubid = Acmast.AcmastId,AcHeadId =Acmast.AcParentId, edt= '" + 
                            Utility.CleanDateTime(database.GetEntrydt().ToString())  + "' " +
                            "FROM  surity INNER JOIN Acmast ON surity.PARTYMASTID = ACMAST.Partymastid "+
                            " and ACMAST.ACPARENTID = '" + escapeQuotes(memAcmastID) + "' where surity.AcSubId  is null ";
                // The party update runs before the surity update on the same connection.
                using (IDbConnection con = database.GetConnection())
                {
                    database.ExecuteNonQuery(con, CommandType.Text, strsql);
                    database.ExecuteNonQuery(con, CommandType.Text, surityUpdateFiller);
                }

                return true;
            }
            catch
            {
                // Any exception from the prefix lookup, the date lookup or either statement is
                // swallowed and reported as false, so callers see only success or failure.
                return false;
            }
        }

        public DataSet getSHGPromoters()
        {
            // Lists promoters with Type = 2, R = 0 and T = 0, sorted by name, for use as a
            // selection list.
            string strSql = "SELECT ShgPromoterID, name FROM ShgPromoter " + Common.Settings.dbNoLockString + " WHERE Type = 2 AND (R = 0) AND (T = 0)   ORDER BY NAME";
            DataSet dsGroups;
            DataBase database = new DataBase();
            using (IDbConnection con = database.GetConnection())
            {
                dsGroups = database.ExecuteDataset(con,CommandType.Text, strSql);
            }
            return dsGroups;
        }

        public String getNameK(String partymastid)
        {
            // Only PartyMastK rows with R = 0 and T = 0 count; a null or DBNull name gives an
            // empty string.
            String strsql = "SELECT namek from PartyMastK WHERE Partymastid ='" + escapeQuotes(partymastid) + "' AND R = 0 AND T = 0";
            DataBase database = new DataBase();
           
            object nameK;
            using (IDbConnection con = database.GetConnection())
            {
                nameK = database.ExecuteScalar(con,CommandType.Text,strsql);
            }
            if (nameK == null || nameK==DBNull.Value)
            {
                return string.Empty;
            }
            else
            {
                return nameK.ToString();
            }
        }

        public bool isTDSDeductedParty(string partyMastId)
        {
            // The party matches either as the direct party or as the primary party of a VoTDS row,
            // and only rows with TdsCr above zero qualify.
            string strsql = "SELECT TOP 1 TDSCR FROM VoTDS " + Common.Settings.dbNoLockString +
                            " WHERE TdsCr > 0 AND (PartyMastId ='" + escapeQuotes(partyMastId) +
                            "' OR PriPartyMastId ='" + escapeQuotes(partyMastId) + "')";
            object obj;
            DataBase database = new DataBase();
            using(IDbConnection con = database.GetConnection())
            {
                obj = database.ExecuteScalar(con,CommandType.Text,strsql);
            }
            // Since the query keeps only positive TdsCr values, any returned row gives true and no
            // row gives false: a value of 150.00 parses to 150 and returns true, while a null
            // result becomes 0 and returns false.
            decimal deductedAmt = (obj == null ? 0 : decimal.Parse(obj.ToString()));
            return deductedAmt == 0 ? false : true;
        }

        public string getPanNO(string partymastid)
        {
            string strsql = "select PanNo from PartyMast " +Common.Settings.dbNoLockString+
                " WHERE Partymastid ='" + escapeQuotes(partymastid) + "'";
            DataBase database = new DataBase();
            object panno;
            using (IDbConnection con = database.GetConnection())
            {
                panno = database.ExecuteScalar(con, CommandType.Text, strsql);
            }
            // A null result becomes an empty string; otherwise the stored PanNo is returned in its
            // string form.
            return panno == null ? string.Empty : panno.ToString();
        }
    }
}
