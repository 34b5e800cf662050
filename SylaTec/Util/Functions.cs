/*
 * Pushes one user's progress percent to their SignalR clients through the ProgressHub context.
 */
using SylaTec.Hubs;
using System;
using System.Data.SqlClient;
using System.Web;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using Microsoft.AspNet.SignalR;

namespace SylaTec.Util
{
    public class Functions   //Common objects used in Projects
    {
        public static void SendProgress(string userId, string progressMessage, int progressCount, int totalItems)
        {
            var context = GlobalHost.ConnectionManager.GetHubContext<ProgressHub>();
            // Integer math multiplies first, so 3 of 8 gives 300/8 = 37, sent as "37%".
            var progress = (progressCount * 100) / totalItems;
            context.Clients.User(userId).AddProgress(progressMessage, progress + "%");
        }

        public static void SendMessage(string msg, double stepCount, int totalSteps)
        {
            // Targets the current request's user, so this needs an active HTTP request.
            var userId = System.Web.HttpContext.Current.User.Identity.Name;
            double progressvalue;
            progressvalue = (stepCount * 100) / totalSteps;
            var context = GlobalHost.ConnectionManager.GetHubContext<ProgressHub>();
            // Convert.ToInt64 rounds half to even: 1.5 of 4 steps gives 37.5, sent as 38.
            context.Clients.User(userId).sendMessage(string.Format(msg), Convert.ToInt64(progressvalue));
        }
    }
}
