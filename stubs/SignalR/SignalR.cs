// Stand-in for ASP.NET SignalR 2 (Microsoft.AspNet.SignalR): its server package needs OWIN, which
// is not served here, and its assembly stops the application's start under Mono. Only what the
// application calls is kept: a Hub base class and GlobalHost.ConnectionManager.GetHubContext<T>(),
// whose Clients.User(name) takes any client method call. No browser is connected, so each call is
// kept, per hub and user, in Messages, where a page or a test can read what would have been sent.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;

namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub
    {
    }

    public static class GlobalHost
    {
        public static ConnectionManager ConnectionManager { get; } = new ConnectionManager();
    }

    public class ConnectionManager
    {
        private readonly ConcurrentDictionary<string, HubContext> contexts = new ConcurrentDictionary<string, HubContext>();

        public HubContext GetHubContext<T>() where T : Hub
        {
            return contexts.GetOrAdd(typeof(T).Name, name => new HubContext());
        }
    }

    public class HubContext
    {
        public HubClients Clients { get; } = new HubClients();
    }

    public class HubClients
    {
        /// <summary>Client calls per user, in the order they were made: method name and arguments.</summary>
        public ConcurrentDictionary<string, List<KeyValuePair<string, object[]>>> Messages { get; } = new ConcurrentDictionary<string, List<KeyValuePair<string, object[]>>>();

        public dynamic User(string userId)
        {
            return new ClientProxy(Messages.GetOrAdd(userId ?? "", id => new List<KeyValuePair<string, object[]>>()));
        }
    }

    public class ClientProxy : DynamicObject
    {
        private readonly List<KeyValuePair<string, object[]>> calls;

        public ClientProxy(List<KeyValuePair<string, object[]>> calls)
        {
            this.calls = calls;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            lock (calls)
            {
                calls.Add(new KeyValuePair<string, object[]>(binder.Name, args));
            }
            result = null;
            return true;
        }
    }
}
