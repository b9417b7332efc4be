/*
 * Supplies lookups over PipeProduct, PipeDim, PipeSize, PipeGauge and MakeMast, plus the distinct
 * pipemtr values of ItMast. The ...ByCondi methods fix R=0 and T=0 and splice in condition and
 * order text from the caller. The ...Tree methods take no arguments and pair each category row
 * with the category ids of the ItMast rows that link to it. Every method returns a DataSet from a
 * fresh connection that is disposed before return.
 */
namespace DataAccess
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    public class ItemClassDB
    {
        public ItemClassDB()
        {
        }


        /// <summary>
        /// commonCondiString follows a literal 'and' and commonOrderString follows ORDER BY, so
        /// both must be non-empty SQL fragments. An empty one leaves the statement ending in 'and'
        /// or 'ORDER BY', and the query fails. The same rule holds for every ...ByCondi method
        /// here.
        /// </summary>
        public DataSet getProductByCondi(string commonCondiString,string commonOrderString)
        {
            DataBase db = new DataBase();
            string sql = "SELECT PipeProductId,Name,Code,StockCount,Mcolumn,Tcolumn,Type,ParentId FROM PipeProduct WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        public DataSet getDimByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();
            string sql = "SELECT PipeDimId,Name,Code,Type,ParentId FROM PipeDim WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// PipeDimId is aliased dimId, the same name the tree queries give ItMast.pipeDimId, so
        /// both kinds of result carry a dimId column.
        /// </summary>
        public DataSet getSizeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();
            string sql = "SELECT PipeSizeId,Name,Code,SizePara,Type,ParentId,PipeDimId as dimId FROM PipeSize WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        public DataSet getGaugeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();
            string sql = "SELECT PipeGaugeId,Name,Code,gaugePara,Type,ParentId FROM PipeGauge WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        public DataSet getMakeByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();
            string sql = "SELECT MakeMastId,Name,Code,Type,ParentId FROM MakeMast WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;

            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Returns the distinct pipemtr values of the matching ItMast rows. With DISTINCT, SQL
        /// Server requires ORDER BY items to appear in the select list, so commonOrderString must
        /// order by pipemtr.
        /// </summary>
        public DataSet getLengthByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();
            string sql = "SELECT  distinct pipemtr FROM ItMast WHERE R=0 and T=0 and " + commonCondiString + " ORDER BY " + commonOrderString;
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Joins each PipeDim row with ItMast on pipedimid and groups by every selected column. A
        /// PipeDim row therefore appears once per distinct combination of makeId, productId,
        /// gaugeId, sizeId and dimId among its items; e.g. one PipeDim row used by items of two
        /// makes gives two rows.
        /// </summary>
        public DataSet getDimTree()
        {
            DataBase db = new DataBase();
            string sql = "SELECT     PipeDim.PipeDimId, PipeDim.Code, PipeDim.Name, PipeDim.Type, PipeDim.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId " + 
                         " FROM ItMast RIGHT OUTER JOIN PipeDim ON ItMast.pipedimid = PipeDim.PipeDimId AND PipeDim.R = 0 AND  PipeDim.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                         " GROUP BY PipeDim.PipeDimId, PipeDim.Code, PipeDim.Name, PipeDim.Type, PipeDim.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Same shape as getDimTree, keyed on PipeSize through ItMast.pipesizeid. The five item id
        /// aliases are identical across the tree queries.
        /// </summary>
        public DataSet getSizeTree()
        {
            DataBase db = new DataBase();
            string sql = "SELECT     PipeSize.PipeSizeId, PipeSize.Code, PipeSize.Name, PipeSize.Type, PipeSize.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId " +
                         " FROM ItMast RIGHT OUTER JOIN PipeSize ON ItMast.pipesizeid = PipeSize.PipeSizeId AND PipeSize.R = 0 AND  PipeSize.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                         " GROUP BY PipeSize.PipeSizeId, PipeSize.Code, PipeSize.Name, PipeSize.Type, PipeSize.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Same shape as getDimTree, keyed on Pipegauge through ItMast.pipegaugeid.
        /// </summary>
        public DataSet getGaugeTree()
        {
            DataBase db = new DataBase();
            string sql = "SELECT     Pipegauge.PipeGaugeId, Pipegauge.Code, Pipegauge.Name, Pipegauge.Type, Pipegauge.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId " +
                         " FROM ItMast RIGHT OUTER JOIN Pipegauge ON ItMast.pipegaugeid = Pipegauge.PipeGaugeId AND Pipegauge.R = 0 AND  Pipegauge.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                         " GROUP BY Pipegauge.PipeGaugeId, Pipegauge.Code, Pipegauge.Name, Pipegauge.Type, Pipegauge.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Same shape as getDimTree, keyed on MakeMast through ItMast.MakeMastId, so MakeMastId and
        /// makeId hold the same value in each row with a matching item.
        /// </summary>
        public DataSet getMakeTree()
        {
            DataBase db = new DataBase();
            string sql = "SELECT     MakeMast.MakeMastId, MakeMast.Code, MakeMast.Name, MakeMast.Type, MakeMast.ParentId,ItMast.MakeMastId as makeId, ItMast.pipeProductId AS productId, ItMast.pipegaugeid as gaugeId,ItMast.pipesizeid as sizeId, ItMast.pipeDimId as dimId " +
                       " FROM ItMast RIGHT OUTER JOIN MakeMast ON ItMast.MakeMastId = MakeMast.MakeMastId AND MakeMast.R = 0 AND  MakeMast.T = 0 WHERE  (ItMast.R = 0) AND (ItMast.T = 0) " +
                       " GROUP BY MakeMast.MakeMastId, MakeMast.Code, MakeMast.Name, MakeMast.Type, MakeMast.ParentId,ItMast.MakeMastId, ItMast.pipeProductId, ItMast.pipegaugeid,ItMast.pipesizeid , ItMast.pipeDimId";
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }

        /// <summary>
        /// Unfiltered counterpart of getLengthByCondi: every distinct pipemtr among ItMast rows
        /// with R = 0 and T = 0, with no ORDER BY, so row order is not fixed.
        /// </summary>
        public DataSet getLengthTree()
        {
            DataBase db = new DataBase();
            string sql = "SELECT    distinct pipemtr  from ItMast WHERE  (ItMast.R = 0) AND (ItMast.T = 0) ";              
            using (IDbConnection conn = db.GetConnection())
            {
                return db.ExecuteDataset(conn, CommandType.Text, sql);
            }
        }
    }

}
