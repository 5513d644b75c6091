/*
 * Holds the outcome of an asynchronous call: the base class keeps a success flag, error text and
 * byte error code, and the generic subclass adds a typed payload, so callers check Success before
 * reading Data or Error.
 */
namespace Cyvezo.Common
{
    public class AsyncCallResult
    {
        private bool success;
        private string error;
        private byte errorcode;

        /// <summary>
        /// Error is not assigned here, so it stays null until a caller sets it.
        /// </summary>
        public AsyncCallResult()
        {
            this.Success = false;
            this.ErrorCode = 0;
        }

        public bool Success
        {
            get
            {
                return success;
            }

            set
            {
                success = value;
            }
        }

        public string Error
        {
            get
            {
                return error;
            }

            set
            {
                error = value;
            }
        }

        /// <summary>
        /// Codes must fit in a byte, from 0 to 255.
        /// </summary>
        public byte ErrorCode
        {
            get
            {
                return errorcode;
            }

            set
            {
                errorcode = value;
            }
        }
    }

    public class AsyncCallResult<T> : AsyncCallResult
    {
        private T data;

        /// <summary>
        /// Until assigned, Data holds default(T), such as null for reference types or 0 for int.
        /// </summary>
        public T Data
        {
            get
            {
                return data;
            }

            set
            {
                data = value;
            }
        }
    }
}
