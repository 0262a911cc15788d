/*
 * Declares an internal exception type carrying no custom message, data or inner exception.
 */
using System;

namespace torneTec.fibex.canMMDataGenerator.exceptions
{
    class CancelFrameExportException : Exception
    {
        public CancelFrameExportException()
        {
        }
    }
}
