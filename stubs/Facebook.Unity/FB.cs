// Stand-in for the Facebook sign-in and sharing SDK: no real service, every dialog answers at once.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
    }

    public interface IShareResult : IResult { }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    // An answer a test can hand to the next dialog; the default is a dialog the player cancelled.
    public class FakeResult : IShareResult, IAppRequestResult
    {
        public bool Cancelled { get; set; } = true;
        public string Error { get; set; }
        public IEnumerable<string> To { get; set; }
    }

    public static class FB
    {
        public static FakeResult NextShareResult;
        public static FakeResult NextAppRequestResult;

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
            Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            FakeResult r = NextShareResult ?? new FakeResult();
            NextShareResult = null;
            callback?.Invoke(r);
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            FakeResult r = NextAppRequestResult ?? new FakeResult();
            NextAppRequestResult = null;
            callback?.Invoke(r);
        }
    }
}
