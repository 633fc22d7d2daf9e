// Stand-in for the Discord Game SDK (not the SDK itself): the activity manager keeps the current
// activity, prints it and calls back with Result.Ok from RunCallbacks.
using System;
using System.Collections.Generic;

namespace Discord
{
    /// <summary>
    /// Only Ok exists, so every callback here reports success, while the SDK's Result also has
    /// failure codes that its callbacks can return.
    /// </summary>
    public enum Result { Ok }

    public enum CreateFlags { Default, NoRequireDiscord }

    public struct PartySize
    {
        public int CurrentSize;
        public int MaxSize;
    }

    public struct ActivityParty
    {
        public PartySize Size;
    }

    public struct ActivityAssets
    {
        public string LargeImage;
        public string LargeText;
    }

    public struct ActivityTimestamps
    {
        public long Start;
    }

    public struct Activity
    {
        public string State;
        public string Details;
        public bool Instance;
        public ActivityParty Party;
        public ActivityAssets Assets;
        public ActivityTimestamps Timestamps;

        public override string ToString() =>
            $"state={State} details={Details} instance={Instance} party={Party.Size.CurrentSize}/{Party.Size.MaxSize} image={Assets.LargeImage} text={Assets.LargeText} start={Timestamps.Start}";
    }

    public class ActivityManager
    {
        public delegate void UpdateActivityHandler(Result result);
        public delegate void ClearActivityHandler(Result result);

        internal readonly Queue<Action> callbacks = new Queue<Action>();
        public Activity? Current { get; private set; }

        public void UpdateActivity(Activity activity, UpdateActivityHandler callback)
        {
            Current = activity;
            Console.WriteLine("presence: " + activity);
            callbacks.Enqueue(() => callback(Result.Ok));
        }

        public void ClearActivity(ClearActivityHandler callback)
        {
            Current = null;
            Console.WriteLine("presence: cleared");
            callbacks.Enqueue(() => callback(Result.Ok));
        }
    }

    public class Discord : IDisposable
    {
        readonly ActivityManager activityManager = new ActivityManager();

        /// <summary>
        /// Both arguments are ignored and construction always succeeds, whereas the SDK throws when
        /// it cannot reach a running Discord client.
        /// </summary>
        public Discord(long clientId, ulong flags) { }

        public ActivityManager GetActivityManager() => activityManager;

        public void RunCallbacks()
        {
            while (activityManager.callbacks.Count > 0) activityManager.callbacks.Dequeue()();
        }

        public void Dispose() { }
    }
}
