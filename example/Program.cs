using System;
using System.Data;
using Common;
using DataAccess;

namespace Example
{
    /// <summary>Does the front end's part: sets Settings as after log-in, posts a PIN code, reads it back and lists the PIN codes.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // This is set before any database call below.
            DataBase.setActiveConnection("DefaultDB");
            Settings.companyInfo.ActivePHID = new CompanyDB().getActivePhID();
            // These Settings are filled before the post, as the front end does after log-in.
            Settings.locationInfo.locationID = "#LOC1";
            Settings.locationInfo.SecID = "#SEC1";
            Settings.locationInfo.isCore = 1;
            Settings.userInfo.userId = "#ADMIN";

            PinMastDS pinMastDS = new PinMastDS();
            DataRow row = pinMastDS.Tables[PinMast.TABLE].NewRow();
            row[PinMast.PINMASTID_FLD] = new ControlDB().NewPrimaryId(PinMast.TABLE);
            // Without arguments, the PIN code 680001 and the post Thrissur are used.
            row["PinCode"] = args.Length > 0 ? args[0] : "680001";
            row[PinMast.POST_FLD] = args.Length > 1 ? args[1] : "Thrissur";
            row["TNo"] = TranDB.getTranNo();
            row["LocId"] = Settings.locationInfo.locationID;
            row["uid"] = Settings.userInfo.userId;
            row["R"] = 0;
            row["T"] = 0;
            pinMastDS.Tables[PinMast.TABLE].Rows.Add(row);

            PinMastDB pinMastDB = new PinMastDB();
            pinMastDB.post(pinMastDS, EntryEnum.New);
            Console.WriteLine("Posted " + row[PinMast.PINMASTID_FLD] + " with TNo " + row["TNo"]);

            PinMastDS readBack = new PinMastDS();
            // The row is read into a fresh DataSet so the values shown come from the database, not
            // from the posted row. Rows[0] throws if nothing was found.
            pinMastDB.fillByID(readBack, row[PinMast.PINMASTID_FLD].ToString());
            DataRow back = readBack.Tables[PinMast.TABLE].Rows[0];
            // EDT is not set on the row above, so its value here comes only from the read.
            Console.WriteLine("Read back: " + back["PinCode"] + " " + back[PinMast.POST_FLD] + ", entered " + back["EDT"]);

            Console.WriteLine("PIN codes:");
            // Only rows with T = 0 are listed, which is the value given to the new row.
            foreach (DataRow listed in pinMastDB.getPinMastList("T = 0").Tables[0].Rows)
                Console.WriteLine("  " + listed["PinMastID"] + "  " + listed["PinCode"] + "  " + listed["Post"]);
        }
    }
}
