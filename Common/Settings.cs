namespace Common
{
    /// <summary>The session's settings, filled by the front end after log-in.</summary>
    public static class Settings
    {
        /// <summary>
        /// It has a space on each side so it can be concatenated between a table name and the next
        /// SQL keyword.
        /// </summary>
        public static string dbNoLockString = " WITH (NOLOCK) ";
        /// <summary>
        /// This prefixes scalar function names in SQL text, so "dbo." + "ACBAL(...)" gives
        /// dbo.ACBAL(...).
        /// </summary>
        public static string dbFuncPfix = "dbo.";
        /// <summary>
        /// These are static, so every caller in the process shares one set of values.
        /// </summary>
        public static CompanyInfo companyInfo = new CompanyInfo();
        public static GeneralSetting generalSetting = new GeneralSetting();
        public static LocationInfo locationInfo = new LocationInfo();
        public static SoftwareInfo softwareInfo = new SoftwareInfo();
        public static UserInfo userInfo = new UserInfo();
    }

    public class CompanyInfo
    {
        public string ActivePHID = string.Empty;
        public string aiscustomerID = string.Empty;
        public string hoLocID = string.Empty;
        public bool isCoreBank;
        public bool IsVPNUpdate;
    }

    public class GeneralSetting
    {
        public string lang = string.Empty;
    }

    public class LocationInfo
    {
        public string brPfix = string.Empty;
        public int isCore;
        public string locAcActID = string.Empty;
        public string locationID = string.Empty;
        public string SecID = string.Empty;
        public string yearStartDt = string.Empty;
        public string yearEndDt = string.Empty;
    }

    public class SoftwareInfo
    {
        public int IsPDataInSameDB;
        public string softwareId = string.Empty;
    }

    public class UserInfo
    {
        public string cloudLocID = string.Empty;
        public string homeLocId = string.Empty;
        /// <summary>
        /// It is typed object although it starts as an empty string, so readers should not assume
        /// it holds a string.
        /// </summary>
        public object ruleSetId = string.Empty;
        public string today = string.Empty;
        public string userId = string.Empty;
    }
}
