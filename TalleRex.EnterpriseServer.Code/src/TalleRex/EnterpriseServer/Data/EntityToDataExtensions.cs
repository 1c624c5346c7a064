/*
 * Converts entity objects into ADO.NET data structures by reflecting over their public instance
 * properties that lack NotMappedAttribute. GetProperties supplies the columns for every member
 * here: Load and DataTable build one typed column per property, NewRow and Load fill a row by
 * property name, and ToDataTable combines them to copy a whole sequence. EntityDataReader exposes
 * the same properties as reader fields, streaming a sequence through an enumerator so each Read
 * moves to the next object and each getter reads a property of the current object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Data {
    public static class EntityToDataExtensions {
        /// <summary>
        /// The attribute lookup passes inherit true, so an inherited NotMapped also excludes a
        /// property; DataTable and the reader both use this list, so their column sets match.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetProperties(Type type)
            => type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetCustomAttribute(typeof(NotMappedAttribute), true) == null);

        /// <summary>
        /// Resets the table to an empty schema by dropping existing rows and columns, then adds one
        /// column per mapped property, named and typed like the property.
        /// </summary>
        public static DataTable Load(this DataTable table, Type type) {
            table.Clear();
            table.Columns.Clear();

            foreach (var prop in GetProperties(type)) {
                table.Columns.Add(prop.Name, prop.PropertyType);
            }

            return table;
        }



        /// <summary>
        /// Writes each mapped property of the object's runtime type into the column of the same
        /// name, so the row's table must have a column for each of them.
        /// </summary>
        public static DataRow Load(this DataRow row, object obj) {
            foreach (var prop in GetProperties(obj.GetType())) {
                row[prop.Name] = prop.GetValue(obj);
            }

            return row;
        }

        public static DataTable DataTable(Type type) {
            return new DataTable().Load(type);
        }

        public static DataTable DataTable<T>(){
            return DataTable(typeof(T));
        }

        /// <summary>
        /// Creates a row with the table's schema and fills it from the object, but does not add it
        /// to Rows; ToDataTable does that.
        /// </summary>
        public static DataRow NewRow(this DataTable table, object obj) {
            return table.NewRow().Load(obj);
        }

        public static IDataReader ToDataReader<T>(this IEnumerable<T> query) {
            return new EntityDataReader<T>(query);
        }

        public static DataTable ToDataTable<T>(this IEnumerable<T> query) {
            var table = DataTable<T>();
            foreach (var row in query) {
                table.Rows.Add(table.NewRow(row));
            }

            return table;
        }
    }

    /// <summary>
    /// Forward-only reader over one result set. Ordinals follow the order of FieldCollection, and
    /// values are read from Current on demand, so getters are meaningful only after Read has
    /// returned true.
    /// </summary>
    public class EntityDataReader<T> : IDataReader {
        public EntityDataReader(IEnumerable<T> query) {
            this.Query = query;
            this.Enumerator = query.GetEnumerator();
        }

        private IEnumerable<T> Query;
        private IEnumerator<T> Enumerator;
        private int n;
        private bool closed;
        private FieldCollection Fields = new FieldCollection();
        /// <summary>
        /// Keyed by property name with the default case-sensitive comparison; the two-argument
        /// indexers fetch a property's value from a given object by ordinal or by name.
        /// </summary>
        private class FieldCollection : KeyedCollection<string, PropertyInfo> {
            public FieldCollection() {
                foreach (var prop in EntityToDataExtensions.GetProperties(typeof(T))) {
                    this.Add(prop);
                }
            }
            protected override string GetKeyForItem(PropertyInfo item) {
                return item.Name;
            }
            public object this[int i, object obj] {
                get {
                    return this[i].GetValue(obj);
                }
            }
            public object this[string name, object obj] {
                get {
                    return base[name].GetValue(obj);
                }
            }
            /// <summary>
            /// An exact name wins, then the first case-insensitive match. For fields UserId and
            /// Email, "userid" misses the keyed lookup and resolves to ordinal 0; an unknown name
            /// throws IndexOutOfRangeException.
            /// </summary>
            public int OrdinalIndexOf(string name) {
                if (this.Contains(name)) {
                    return this.IndexOf(base[name]);
                }

                var prop = this.FirstOrDefault(item => (string.Compare(item.Name, name, true) == 0));

                if (prop != null) {
                    return this.IndexOf(prop);
                }

                throw new IndexOutOfRangeException(name + " is not a field of the DataReader.");
            }
        }
        private T Current {
            get {
                return this.Enumerator.Current;
            }
        }
        public object this[string name] {
            get {
                return this.Fields[name, this.Current];
            }
        }
        public object this[int i] {
            get {
                return this.Fields[i, this.Current];
            }
        }
        public int Depth {
            get {
                return 0;
            }
        }
        public int FieldCount {
            get {
                return this.Fields.Count;
            }
        }
        public bool IsClosed {
            get {
                return this.closed;
            }
        }
        /// <summary>
        /// Materializes Query into an array, returns n plus its length, and rebinds Query and
        /// Enumerator to that array so the source sequence is not enumerated again.
        /// </summary>
        public int RecordsAffected {
            get {
                var array = this.Query.ToArray();
                var count = this.n + array.Length;
                this.Query = array;
                this.Enumerator = array.OfType<T>().GetEnumerator();
                return count;
            }
        }
        public void Close() {
            this.closed = true;
            this.Query = new T[0];
        }
        public void Dispose() {
            this.Close();
        }
        public bool GetBoolean(int i) {
            return (bool)this[i];
        }
        public byte GetByte(int i) {
            return (byte)this[i];
        }
        /// <summary>
        /// Copies exactly length bytes starting at fieldOffset of the byte-array field and returns
        /// length; Array.Copy throws if either range runs past its array.
        /// </summary>
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) {
            Array.Copy((byte[])this[i], fieldOffset, buffer, bufferoffset, length);
            return length;
        }
        public char GetChar(int i) {
            return (char)this[i];
        }
        /// <summary>
        /// Copies length characters one at a time: with value "abcdef", fieldoffset 2 and length 3,
        /// the buffer receives "cde" from bufferoffset on and 3 is returned.
        /// </summary>
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) {
            string value = (string)this[i];
            var n = length;
            while (n-- > 0) {
                buffer[bufferoffset++] = value[(int)fieldoffset++];
            }

            return length;
        }
        public IDataReader GetData(int i) {
            if (i > this.n) {
                this.Query = this.Query.Skip(i - this.n);
            }

            return this;
        }
        public string GetDataTypeName(int i) {
            return this.Fields[i].PropertyType.Name;
        }
        public DateTime GetDateTime(int i) {
            return (DateTime)this[i];
        }
        public decimal GetDecimal(int i) {
            return (decimal)this[i];
        }
        public double GetDouble(int i) {
            return (double)this[i];
        }
        public Type GetFieldType(int i) {
            return this.Fields[i].PropertyType;
        }
        public float GetFloat(int i) {
            return (float)this[i];
        }
        public Guid GetGuid(int i) {
            return (Guid)this[i];
        }
        public short GetInt16(int i) {
            return (short)this[i];
        }
        public int GetInt32(int i) {
            return (int)this[i];
        }
        public long GetInt64(int i) {
            return (long)this[i];
        }
        public string GetName(int i) {
            return this.Fields[i].Name;
        }
        public int GetOrdinal(string name) {
            return this.Fields.OrdinalIndexOf(name);
        }
        /// <summary>
        /// ColumnSize is -1 for every field. Nullable types are unwrapped, so an int? property
        /// reports Int32 with AllowDBNull true, int reports Int32 with false, and string reports
        /// true as a reference type.
        /// </summary>
        public DataTable GetSchemaTable() {
            var schema = new DataTable("SchemaTable");
            schema.Columns.Add("ColumnName", typeof(string));
            schema.Columns.Add("ColumnOrdinal", typeof(int));
            schema.Columns.Add("ColumnSize", typeof(int));
            schema.Columns.Add("DataType", typeof(Type));
            schema.Columns.Add("AllowDBNull", typeof(bool));
            for (int i = 0; i < this.Fields.Count; i++) {
                var type = this.Fields[i].PropertyType;
                var underlying = Nullable.GetUnderlyingType(type);
                schema.Rows.Add(this.Fields[i].Name, i, -1, underlying ?? type, !type.IsValueType || underlying != null);
            }

            return schema;
        }
        public string GetString(int i) {
            return (string)this[i];
        }
        public object GetValue(int i) {
            return this[i];
        }
        /// <summary>
        /// Reads every value of the current object, then copies as many as fit. A null array only
        /// returns the field count; with 5 fields and a 3-slot array, the first 3 are copied and 3
        /// is returned.
        /// </summary>
        public int GetValues(object[] values) {
            var current = this.Current;
            var fieldValues = this.Fields.Select(field => field.GetValue(current)).ToArray();
            if (values == null) {
                return fieldValues.Length;
            }

            var count = Math.Min(values.Length, fieldValues.Length);
            Array.Copy(fieldValues, values, count);
            return count;
        }
        public bool IsDBNull(int i) {
            return (this[i] == null);
        }
        /// <summary>
        /// Only one result set exists: the sequence and enumerator are replaced with empty ones, so
        /// a following Read returns false.
        /// </summary>
        public bool NextResult() {
            this.Query = new T[0];
            this.Enumerator = Query.OfType<T>().GetEnumerator();
            return false;
        }
        public bool Read() {
            return this.Enumerator.MoveNext();
        }
    }
}
