/*
 * Empty SignalR hub whose context pushes progress updates to clients.
 */
using Microsoft.AspNet.SignalR;

namespace SylaTec.Hubs
{
    public class ProgressHub : Hub
    {
    }
}
