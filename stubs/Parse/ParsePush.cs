// Stand-in for the Parse SDK's push notifications: no push arrives on this machine.
using System;
using System.Threading.Tasks;

namespace Parse
{
    public static class ParsePush
    {
#pragma warning disable 67
        public static event EventHandler<ParsePushNotificationEventArgs> ParsePushNotificationReceived;
#pragma warning restore 67

        public static Task UnsubscribeAsync(string channel) { return Task.CompletedTask; }
    }

    public class ParsePushNotificationEventArgs : EventArgs
    {
        public ParsePushNotificationEventArgs(string payload) { StringPayload = payload; }
        public string StringPayload { get; private set; }
    }
}
