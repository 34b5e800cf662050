/*
 * Models a toast and adds a controller extension that queues toasts in the TempData list "Toasts",
 * so that every message added during one request reaches the next page.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace AlreRex.Models
{
    public enum ToastType
    {
        Error,
        Info,
        Success,
        Warning
    }

    /// <summary>
    /// A message shown to the user on the next page (kept in TempData["Toasts"]).
    /// </summary>
    public class ToastMessage
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public ToastType ToastType { get; set; }
    }

    public static class ToastMessageExtensions
    {
        public static void AddToastMessage(this Controller controller, string title, string message, ToastType toastType)
        {
            List<ToastMessage> lstToast = controller.TempData["Toasts"] as List<ToastMessage>;
            // Only the first call of a request creates and stores the list; later calls add to
            // that same list object.
            if (lstToast == null)
            {
                lstToast = new List<ToastMessage>();
                controller.TempData["Toasts"] = lstToast;
            }
            lstToast.Add(new ToastMessage { Title = title, Message = message, ToastType = toastType });
        }
    }
}
