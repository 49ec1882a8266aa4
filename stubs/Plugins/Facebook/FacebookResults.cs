// Stands in for the Facebook SDK's delegates, result interfaces, HttpMethod, AccessToken and the GetValueOrDefault
// dictionary helper (namespace Facebook.Unity), as CzFacebookService and FacebookPerson use them. Leaves out every
// other result field and type of the SDK.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IAppRequestResult : IResult { }

    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }
        Texture2D Texture { get; }
    }

    internal class FacebookResult : ILoginResult, IShareResult, IAppRequestResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public IList<object> ResultList { get; set; }
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        internal AccessToken(IEnumerable<string> permissions)
        {
            Permissions = permissions;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class DictionaryValueExtensions
    {
        /// <summary>
        /// The value of the key when it is a T, else default(T).
        /// </summary>
        public static T GetValueOrDefault<T>(this IDictionary<string, object> dictionary, string key)
        {
            object value;
            return dictionary.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }
    }
}
