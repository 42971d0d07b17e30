/*
 * Exception that carries either a Lasernet consignment error document or a plain message with an
 * optional inner exception.
 */
using System;
using ValsaTor.Lasernet.Models.Labels;

namespace ValsaTor.Exceptions;

public class ConsignmentErrorException : Exception
{
    /// <summary>
    /// Remains null when the exception is built from a message string.
    /// </summary>
    public LasernetConsignmentErrorDocument ErrorDocument { get; set; }
    /// <summary>
    /// Sets no message, so Message keeps the base default text and the details live only in
    /// ErrorDocument.
    /// </summary>
    public ConsignmentErrorException(LasernetConsignmentErrorDocument errorDocument)
    {
        ErrorDocument = errorDocument;
    }
    public ConsignmentErrorException(string message) : base(message)
    {
    }

    public ConsignmentErrorException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
