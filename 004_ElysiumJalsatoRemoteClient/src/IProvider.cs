/*
 * Asynchronous contract for talking to a remote server, implemented over HTTP by HttpProxy. Most
 * calls address one component by UUID, terminate takes several UUIDs, and the rest query the
 * server itself.
 */
using System.Threading.Tasks;

namespace Elysium.JalsatoRemote.Client
{
    public interface IProvider
    {
        Task DeleteComponentAsync(string componentUuid);
        Task<bool> CheckAccessibilityAsync(string filePath);
        Task<string> EnqueueAsync(EnqueueInfo enqueueInfo);
        Task TerminateAsync(string[] componentUuids);
        Task<OutputFileResult> OutputFileResultAsync(string componentUuid);
        Task<bool> PingAsync(bool withClose = false);
        Task<int> ProtocolVersionAsync();
        Task<int> QueueSizeAsync();
        Task<StaticInfo[]> StaticInfoAsync();
        Task FetchWorkAsync(string componentUuid);
        Task<StatusInfo> StatusAsync(string componentUuid);
    }

}
