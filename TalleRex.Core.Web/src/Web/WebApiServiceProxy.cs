/*
 * Implements IServiceProxy over plain HTTP with JSON bodies while inheriting the SOAP client's
 * connection settings. Each call goes through Open, which takes a MethodReflection for the parent
 * proxy and method, cached in the current HTTP context's cache when one exists. CreateRequest then
 * serializes the positional arguments to JSON and writes the request body. Result reads the
 * response and converts it to the method's return type. For DataSet and DataTable results, it also
 * narrows Int64 columns to Int32 where every value fits. The explicit IServiceProxy members
 * forward to the inherited protocol properties.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Services.Protocols;

using Newtonsoft.Json;

using g = TalleRex.Core;

namespace TalleRex.Core.Web
{
    [System.ComponentModel.DesignerCategoryAttribute("code"), System.Web.Services.WebServiceBindingAttribute]
    public class WebApiServiceProxy : SoapHttpClientProtocol, IServiceProxy
    {
        /// <summary>
        /// Presents a SOAP header member of a type as a ParameterInfo. The parameter type comes
        /// from a public property of that name, else from a field, and Name carries a "Header"
        /// suffix. So a member "Auth" reports Name "AuthHeader" while HeaderName stays "Auth".
        /// </summary>
        public class SoapHeaderInfo : ParameterInfo
        {
            private string name;
            private Type parameterType;
            public string HeaderName { get { return name; } }
            public override string Name { get { return name + "Header"; } }
            public override Type ParameterType
            {
                get { return this.parameterType; }
            }
            public override ParameterAttributes Attributes
            {
                get { return ParameterAttributes.None; }
            }

            private object[] emptyParamters = new object[] { };
            public SoapHeaderInfo(string name, Type type)
            {
                this.name = name;
                // Null when the type has neither a property nor a field of that name.
                this.parameterType = type.GetProperty(name)?.PropertyType
                    ?? type.GetField(name)?.FieldType;
            }
            /// <summary>
            /// Looks the member up on the runtime type of obj, property before field, and throws
            /// NotSupportedException when neither is public on the instance.
            /// </summary>
            public object GetValue(object obj)
            {
                var property = obj.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                if (property != null)
                    return property.GetValue(obj, emptyParamters);
                var field = obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                if (field != null)
                    return field.GetValue(obj);
                throw new NotSupportedException("Soap header field not found.");
            }
        }

        /// <summary>
        /// Keeps the WebRequest together with its pending response so EndInvoke can finish that
        /// same request; the IAsyncResult members delegate to Async. Only OutTypes[0], the return
        /// type, is read.
        /// </summary>
        public class AsyncResult : IAsyncResult
        {
            public IAsyncResult Async;
            public WebRequest Request;
            public Type[] OutTypes;

            public AsyncResult(WebRequest request, IAsyncResult res, Type[] outTypes)
            {
                Request = request;
                Async = res;
                OutTypes = outTypes;
            }

            public bool IsCompleted { get { return Async.IsCompleted; } }
            public WaitHandle AsyncWaitHandle { get { return Async.AsyncWaitHandle; } }
            public object AsyncState { get { return Async.AsyncState; } }
            public bool CompletedSynchronously { get { return Async.CompletedSynchronously; } }
        }

        #region implementation
        public Version HttpVersion { get; set; }
        public bool RequireMtom { get; set; }
        public ServiceProxy ParentProxy { get; set; }

        void IServiceProxy.Discover()
        {
        }

        private string BaseUrl
        {
            get
            {
                return this.Url.Substring(0, this.Url.LastIndexOf('/'));
            }
        }

        public object[] Import(object[] results)
        {
            return ServiceProxy.Import(results);
        }

        /// <summary>
        /// Open builds the request and writes its body synchronously; only the response is fetched
        /// asynchronously. The callback receives the request's own IAsyncResult rather than the
        /// wrapper, but EndInvoke needs the wrapper returned here.
        /// </summary>
        public IAsyncResult BeginInvoke(string method, object[] parameters, AsyncCallback callback, object asyncState)
        {
            Type outType;
            var request = Open(method, parameters, out outType);
            return new AsyncResult(request, request.BeginGetResponse(callback, asyncState), new Type[] { outType });
        }

        public object[] EndInvoke(IAsyncResult asyncResult)
        {
            // Throws InvalidCastException for any IAsyncResult not produced by BeginInvoke.
            AsyncResult res = (AsyncResult)asyncResult;
            var response = res.Request.EndGetResponse(res.Async);
            return Result(response, res.OutTypes[0]);
        }

        private CancellationTokenSource Cancel = new CancellationTokenSource();
        public void Abort()
        {
            Cancel.Cancel();
        }

        private WebRequest Open(string methodName, object[] parameters, out Type outType)
        {
            // The cache key combines the parent proxy's string form with the method name. Outside
            // an HTTP request, HttpContext.Current is null, so the MethodReflection is rebuilt on
            // every call.
            var key = $"Rest_{this.ParentProxy}_{methodName}";
            MethodReflection methodReflection = (MethodReflection)HttpContext.Current?.Cache[key];
            if (methodReflection == null)
            {
                methodReflection = new MethodReflection(this.ParentProxy, Url, methodName);
                if (HttpContext.Current != null)
                {
                    HttpContext.Current.Cache[key] = methodReflection;
                }
            }
            outType = methodReflection.ReturnType;
            return this.CreateRequest(parameters, methodReflection);
        }

        /// <summary>
        /// Pairs each reflected parameter with the parameters array by position, so the array must
        /// have at least as many entries as ParameterReflection. Null values become the type's
        /// default, and two parameters with the same name make Dictionary.Add throw.
        /// </summary>
        public WebRequest CreateRequest(object[] parameters, MethodReflection methodReflection)
        {
            var arguments = new Dictionary<string, object>();

            int i = 0;
            foreach (var p in methodReflection.ParameterReflection)
            {
                var pval = this.GetParameterValue(p.Info, parameters[i++]);
                arguments.Add(p.Info.Name, pval ?? GetDefault(p.Info.ParameterType));
            }

            var method = methodReflection.RestUrl;
            var uri = new Uri(method);

            // GetWebRequest is the inherited protocol's factory, so the settings held on this
            // client are applied to the request.
            var request = GetWebRequest(uri);
            request.ContentType = "text/json";
            request.Method = methodReflection.Method;

            string data = "";

            // One argument is sent as its bare JSON value, several as an object keyed by parameter
            // name, and none as an empty body. Example: id 5 alone sends 5; id 5 with name "a"
            // sends {"id": 5, "name": "a"}.
            if (arguments.Count == 1)
            {
                var o = arguments.Single().Value;
                data = JsonConvert.SerializeObject(o, Formatting.Indented);
            }
            else if (arguments.Count > 1)
            {
                data = JsonConvert.SerializeObject(arguments, Formatting.Indented);
            }

            // ContentLength is set from the encoded bytes before the request stream is opened. The
            // stream is closed right after writing, so the request is ready for GetResponse.
            var byteData = Encoding.UTF8.GetBytes(data);
            request.ContentLength = byteData.Length;

            using (var postStream = request.GetRequestStream())
            {
                postStream.Write(byteData, 0, byteData.Length);
            }

            return request;
        }
        
        /// <summary>
        /// Example: int gives 0, bool gives false, string gives null.
        /// </summary>
        public static object GetDefault(Type type)
        {
            if (type.IsValueType)
                return Activator.CreateInstance(type);

            return null;
        }

        private object GetParameterValue(ParameterInfo parInfo, object parameter)
        {
            // Enums are sent as their numeric value; the unboxing cast needs a non-null value of
            // an enum backed by int.
            if (parInfo.ParameterType.IsEnum)
            {
                return (int)parameter;
            }


            return parameter;
        }

        /// <summary>
        /// Reads the whole body as text and disposes the response first. A void return yields an
        /// empty array, and string returns the raw body without JSON parsing. Any other type is
        /// deserialized; a null result comes back as a one-element array holding null.
        /// </summary>
        private object[] Result(WebResponse response, Type outType)
        {
            string data;
            using (response)
            using (var stream = new StreamReader(response.GetResponseStream()))
                data = stream.ReadToEnd();
            if (outType == typeof(void))
                return new object[] { };
            if (outType == typeof(string))
                return new object[] { data };
            var o = JsonConvert.DeserializeObject(data, outType);

            if (outType == typeof(DataSet))
            {
                var ds = ((DataSet)o);
                if (ds == null) return new object[] { o };
                // Aggregate serves only to visit every table; the accumulated value is discarded.
                ds.Tables.Cast<DataTable>().Aggregate(default(object), (acc, dt) => dt.RemapInt64ColumnsToInt32());
            }
            if (outType == typeof(DataTable))
            {
                var dt = ((DataTable)o);
                if (dt == null) return new object[] { o };
                dt.RemapInt64ColumnsToInt32();
            }

            return new object[] { o };
        }

        /// <summary>
        /// Hides the base SOAP Invoke with new, so calls made through a SoapHttpClientProtocol
        /// reference still reach the SOAP version.
        /// </summary>
        public new object[] Invoke(string method, params object[] parameters)
        {
            var dt = DateTime.Now;
            WebRequest request;
            Type outType;

            request = this.Open(method, parameters, out outType);
            var tstart = DateTime.Now;
            var response = request.GetResponse();
            var tend = DateTime.Now;
            var result = this.Result(response, outType);
            // Logs three durations in the general TimeSpan format: since the response arrived
            // (reading and conversion), since the request was sent, and since Open started.
            g.Log.WriteWarning($"method: {method}, {(DateTime.Now - tend):g}, {(DateTime.Now - tstart):g}, {((DateTime.Now - dt)):g}");
            return result;
        }

        public async Task<object[]> InvokeTaskAsync(string method, params object[] parameters)
        {
            Type outType;
            // Open, including the write of the request body, runs synchronously before the first
            // await.
            var request = Open(method, parameters, out outType);
            var response = await request.GetResponseAsync();
            return Result(response, outType);
        }

        /// <summary>
        /// This and the explicit members below map IServiceProxy onto the properties inherited from
        /// the SOAP client protocol.
        /// </summary>
        string IServiceProxy.Url
        {
            get { return this.Url; }
            set { this.Url = value; }
        }

        bool IServiceProxy.UseDefaultCredentials
        {
            get { return this.UseDefaultCredentials; }
            set { this.UseDefaultCredentials = value; }
        }

        SoapProtocolVersion IServiceProxy.SoapVersion
        {
            get { return this.SoapVersion; }
            set { this.SoapVersion = value; }
        }

        bool IServiceProxy.AllowAutoRedirect
        {
            get { return this.AllowAutoRedirect; }
            set { this.AllowAutoRedirect = value; }
        }

        CookieContainer IServiceProxy.CookieContainer
        {
            get { return this.CookieContainer; }
            set { this.CookieContainer = value; }
        }

        bool IServiceProxy.EnableDecompression
        {
            get { return this.EnableDecompression; }
            set { this.EnableDecompression = value; }
        }

        IWebProxy IServiceProxy.Proxy
        {
            get { return this.Proxy; }
            set { this.Proxy = value; }
        }

        bool IServiceProxy.UnsafeAuthenticatedConnectionSharing
        {
            get { return this.UnsafeAuthenticatedConnectionSharing; }
            set { this.UnsafeAuthenticatedConnectionSharing = value; }
        }

        string IServiceProxy.UserAgent
        {
            get { return this.UserAgent; }
            set { this.UserAgent = value; }
        }

        string IServiceProxy.ConnectionGroupName
        {
            get { return this.ConnectionGroupName; }
            set { this.ConnectionGroupName = value; }
        }

        bool IServiceProxy.PreAuthenticate
        {
            get { return this.PreAuthenticate; }
            set { this.PreAuthenticate = value; }
        }

        Encoding IServiceProxy.RequestEncoding
        {
            get { return this.RequestEncoding; }
            set { this.RequestEncoding = value; }
        }

        int IServiceProxy.Timeout
        {
            get { return this.Timeout; }
            set { this.Timeout = value; }
        }
        #endregion // implementation
	}
    public static class DataTableExtensions
    {
        /// <summary>
        /// Converts each Int64 column whose non-null values all lie in the Int32 range into an
        /// Int32 column at the same position. A column with no non-null values passes the check and
        /// is converted too. Indexing by i stays valid because the replacement takes the old
        /// ordinal. Example: values 7 and null become Int32 7 and DBNull.
        /// </summary>
        public static DataTable RemapInt64ColumnsToInt32(this DataTable table)
        {
            if (table == null)
                throw new ArgumentNullException();

            for (int i = 0; i < table.Columns.Count; i++)
            {
                var col = table.Columns[i];
                if (col.DataType == typeof(Int64))
                {
                    var min = (from r in table.AsEnumerable() where !r.IsNull(col) select (Int64)r[col]).All(t => t >= Int32.MinValue && t <= Int32.MaxValue);
                    if (min)
                    {
                        ReplaceColumn(table, col, typeof(Int32), (o, t) => o == null ? null : Convert.ChangeType(o, t, System.Globalization.NumberFormatInfo.InvariantInfo));
                    }
                }
            }
            return table;
        }

        private static DataColumn ReplaceColumn(DataTable table, DataColumn column, Type newColumnType, Func<object, Type, object> map)
        {
            // Values are captured and converted before the old column is removed, because removing
            // it discards its data. DBNull entries are kept as placeholders so the list lines up
            // with the row indices.
            var tmp = (from r in table.AsEnumerable() select !r.IsNull(column) ? map(r[column], newColumnType) : DBNull.Value).ToList();

            var ordinal = column.Ordinal;
            var name = column.ColumnName;
            var ns = column.Namespace;

            // Only the name and namespace are carried over to the new column.
            var newColumn = new DataColumn(name, newColumnType) { Namespace = ns };

            table.Columns.Remove(column);
            // Add appends the column at the end and SetOrdinal moves it back; for example, a
            // column that was at ordinal 2 of 5 goes from 4 back to 2.
            table.Columns.Add(newColumn);
            newColumn.SetOrdinal(ordinal);

            for (var i = 0; i < table.Rows.Count; i++)
            {
                // Null entries are skipped, leaving DBNull in the new column for those rows.
                if (!(tmp[i] is DBNull))
                {
                    table.Rows[i][newColumn] = tmp[i];
                }
            }

            return newColumn;
        }
    }
}
