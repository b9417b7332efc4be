using System;
using System.Data;

namespace Common
{
    /// <summary>A failure in the data-access layer, with the DataSet that was being posted.</summary>
    [Serializable]
    public class DALException : Exception
    {
        public DataSet DataSet { get; private set; }

        public DALException(string message, Exception innerException, DataSet dataSet)
            : base(message, innerException)
        {
            DataSet = dataSet;
        }
    }
}
