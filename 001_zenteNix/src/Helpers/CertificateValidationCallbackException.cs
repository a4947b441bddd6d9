/*
 * Declares a serializable exception type with the usual constructors: parameterless, with a
 * message, and with a message plus an inner exception. Each constructor passes its arguments
 * straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace zenteNix.Helpers
{
    [Serializable]
    public class CertificateValidationCallbackException : Exception
    {
        public CertificateValidationCallbackException()
        {
        }


        public CertificateValidationCallbackException(string message) : base(message)
        {
        }


        public CertificateValidationCallbackException(string message, Exception innerException) : base(message, innerException)
        {
        }


        /// <summary>
        /// Rebuilds the exception from serialized data. Binary serialization of a Serializable
        /// exception needs this constructor.
        /// </summary>
        protected CertificateValidationCallbackException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }


    }
}
