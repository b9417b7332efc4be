using System;

namespace Common.Model
{
    /// <summary>A number being built from its numbering series (NoMast) and mask.</summary>
    public class Number
    {
        public string no;
        public int vcNo;
        public string pPfix;
        public string sPfix;
        public string pZero;
        public string acPfix;
        public string locPfix;
        public string secPfix;
        public string shortAc;
        public string districtCode;
        public string talukCode;
        public string phId;
        public string noGenCode;
        public string prdTypeId;
        public string sqSaparator;
        public int sqFillType;
        public int noEntryType;
        public int chkDupli;
        public int enablePfix;
        public int enableSfix;
    }

    /// <summary>The accounts that a bill item posts to.</summary>
    public class BillItem
    {
        public string acmastID;
        public string acsubID;
        public string vatAcmastID;
    }

    /// <summary>One configuration value with its type.</summary>
    public class Config
    {
        public string valueType;
        public string charValue;
        public string charSubValue;
        public int intNumValue;
        public decimal numValue;
        public DateTime dtValue;
    }
}
