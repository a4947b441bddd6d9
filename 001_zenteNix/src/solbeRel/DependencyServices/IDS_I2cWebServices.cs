/*
 * Contract of the synchronisation client: set Url and Credentials first, then fetch or send logs,
 * each call cancellable through its token.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using zenteNix.WebServices;

namespace solbeRel.DependencyServices
{
    /// <summary>
    /// Client of the synchronisation web service ("i2c").
    /// </summary>
    public interface IDS_I2cWebServices
    {
        string Url { get; set; }
        ICredentials Credentials { get; set; }

        Task<GetLogsResponse> GetLogs(GetLogsRequest request, CancellationToken token);
        Task<SetLogsResponse> SetLogs(SetLogsRequest request, CancellationToken token);
    }
}
