namespace TalleRex.EnterpriseServer.Code.Common.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// The value itself when it is a T; else the first of the named public properties that the
        /// value's type has (null names are skipped), converted to T; else the value converted to T.
        /// A value that none of these fits throws, which the parameter access checks read as a
        /// denial.
        /// </summary>
        public static T CastOrGetFromProperty<T>(this object value, params string[] propertyNames)
        {
            ArgumentNullException.ThrowIfNull(value);

            if (value is T direct)
                return direct;

            foreach (var name in propertyNames ?? [])
            {
                if (name == null)
                    continue;

                var property = value.GetType().GetProperty(name);
                if (property == null)
                    continue;

                var propertyValue = property.GetValue(value);
                return propertyValue is T typed ? typed : (T)Convert.ChangeType(propertyValue, typeof(T));
            }

            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
