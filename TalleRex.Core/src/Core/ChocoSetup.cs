using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.CoreBase.OS.Runtime;
using TalleRex.Core.Web.TestTools;
using TalleRex.Extensions;

namespace TalleRex.Core
{
    [Serializable]
    [DataContract]
    [KnownType(typeof(UrlFeed))]
    [KnownType(typeof(FeedKey))]
    public class InstallOptions : InstallerPackage
    {
        public InstallOptions() { }
        public InstallOptions(object obj) { Parse(obj); }

        [DataMember] public Dictionary<string, object> Settings { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Replaces all settings with the public instance property values of opts. Keys are
        /// property names, so an anonymous object such as new { } yields no settings.
        /// </summary>
        protected InstallOptions Parse(object opts) {
            Settings.Clear();
            foreach (var prop in opts.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty | BindingFlags.GetProperty))
                Settings[prop.Name] = prop.GetValue(opts, null);
            return this;
        }

        protected virtual string ParameterFormat => " /{0} {1}";

        /// <summary>
        /// Bool settings contribute " /key" when true and nothing when false. Other settings
        /// become " /key value" with underscores in the key turned into dashes. Example: { Force =
        /// true, log_file = "a.txt" } gives " /Force /log-file a.txt". A null non-bool value throws
        /// from ToString.
        /// </summary>
        public override string NativeId => 
            String.Join("",
                Settings.Select(s => s.Value is bool
                    ? ((bool)s.Value ? " /" + s.Key : "")
                    : string.Format(ParameterFormat, s.Key.Replace("_", "-"), s.Value.ToString())));
    }

    [KnownType(typeof(UrlFeed))]
    [KnownType(typeof(FeedKey))]
    public abstract class InstallerFeed : InstallOptions
    {
        public InstallerFeed() { }
        public InstallerFeed(object obj) : base(obj) { }

        /// <summary>
        /// Lets a plain URL string stand wherever a feed is expected, as in
        /// AddFeeds(TalleRexChocoFeed).
        /// </summary>
        public static implicit operator InstallerFeed(string url) =>       new UrlFeed() {Url = url};
    }

    public class FeedKey : InstallerFeed
    {
        public FeedKey() { }
        public FeedKey(object obj) : base(obj) { }

        [DataMember] public string File { get; set; }
        [DataMember] public string Server { get; set; }
        [DataMember] public string Keys { get; set; }

        /// <summary>
        /// The native id is just Keys; File and Server do not appear in it.
        /// </summary>
        public override string NativeId => Keys;
    }
}
