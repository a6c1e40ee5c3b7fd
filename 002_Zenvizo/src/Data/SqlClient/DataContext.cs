using System;


namespace Zenvizo.Data.SqlClient
{
    /// <summary>
    /// Provides a simple way to use data operations.
    /// </summary>
    public class DataContext<T> : IDisposable
    {
        /// <summary>
        /// Indicates whether the object is disposed or not.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Contains a reference to the current data access instance.
        /// </summary>
        private T data;

        /// <summary>
        /// Contains a reference to the current data connection instance.
        /// </summary>
        private DataConnection connection;

        /// <summary>
        /// The data access object is built over the connection before it is opened, so the object
        /// returned by Operations shares this one connection.
        /// </summary>
        public DataContext(string connectionStringName)
        {
            // Create a new data connection object.
            this.connection = new DataConnection(connectionStringName);

            // Create a new data access object.
            data = DataAccessBuilder.CreateDataContext<T>(connection);

            // Open the data connection.
            this.connection.OpenConnection();
        }


        /// <summary>
        /// Gets a reference to the data access object instance.
        /// </summary>
        public T Operations
        {
            // Valid only until Dispose, which disposes the shared connection.
            get
            {
                return data;
            }
        }

        /// <summary>
        /// Finalizes an instance of the DataContext class.
        /// </summary>
        ~DataContext()
        {
            // Make sure that all resources have been freed up.
            Dispose(false);
        }

        /// <summary>
        /// Free up all resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose has already freed the connection, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Free up all resources.
        /// </summary>
        /// <param name="disposing">Indicates whether the object is disposed or not.</param>
        private void Dispose(bool disposing)
        {
            // Guarded so repeated Dispose calls do nothing; the connection field is nulled so it
            // is disposed only once.
            if (!disposed)
            {
                if (connection != null)
                {
                    connection.Dispose();
                    connection = null;
                }

                disposed = true;
            }
        }
    }
}
