/*
 * Event data that pairs an object with the source it was read from. The source is either a DataRow
 * or an IDataReader, chosen by which constructor is called.
 */
using System;
using System.Data;

namespace Zenvizo.Data.Mapping
{
    public class BoundEventArgs : EventArgs
    {
        #region Fields

        private DataRow row = null;
        private IDataReader reader = null;
        private object obj = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves DataReaderSource null.
        /// </summary>
        public BoundEventArgs(DataRow row, object obj)
        {
            this.row = row;
            this.obj = obj;
        }

        /// <summary>
        /// Leaves DataRowSource null, so handlers can test which source property is set to know
        /// where Item came from.
        /// </summary>
        public BoundEventArgs(IDataReader reader, object obj)
        {
            this.reader = reader;
            this.obj = obj;
        }

        #endregion

        #region Properties

        public DataRow DataRowSource
        {
            get
            {
                return row;
            }
        }

        public IDataReader DataReaderSource
        {
            get
            {
                return reader;
            }
        }

        public object Item
        {
            get
            {
                return obj;
            }
        }

        #endregion
    }
}
