/*
 * Error codes: zero means no error, one means no connection.
 */
namespace Solrilor.Devices
{
    public enum ErrorCode
    {
        NoError = 0,
        NoConnection = 1,
    }
}
