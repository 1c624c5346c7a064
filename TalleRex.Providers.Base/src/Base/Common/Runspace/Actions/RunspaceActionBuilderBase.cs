/*
 * Collects the parameters and expand-properties of a runspace action through fluent calls, while
 * subclasses decide how parameters are stored and what result command they produce. Lambda-based
 * and object-based parameter calls are turned into name and value pairs here and handed to the
 * abstract AddParameter(string, object). IncludeProperty records which result properties a later
 * executor must fill through an includer. The explicit IRunspaceActionBuilder members forward to
 * the typed members, so callers holding only the non-generic interface get the same behaviour.
 * Each fluent method returns `this as TClass`, which is null unless the concrete builder is itself
 * a TClass.
 */
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.Common.Runspace;
using TalleRex.Providers.Base.Common.Runspace.Actions.Commands;
using TalleRex.Providers.Base.Common.Runspace.Actions.Includers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace TalleRex.Providers.Base.Common.Runspace.Actions
{
    public abstract class RunspaceActionBuilderBase<TClass, TCommand, TActionObject> : IRunspaceActionBuilder<TClass, TCommand, TActionObject> where TClass : class, IRunspaceActionBuilder
    {
        /// <summary>
        /// Grows in call order with no duplicate check; the list itself, not a copy, is handed out
        /// through GetPropertiesToExpand.
        /// </summary>
        protected List<RunspaceCommandExpandProperty> _propertiesToExpand;
        protected PsObjectReflector _reflector;

        public RunspaceActionBuilderBase()
        {
            _reflector = new PsObjectReflector();
            _propertiesToExpand = new List<RunspaceCommandExpandProperty>();
        }

        public abstract TClass AddConfirm();
        public abstract TClass AddForce();
        public abstract TClass AddMakeDefault();
        public abstract TClass AddParameter(string name, object value);
        public abstract TCommand GetResultCommand();

        public virtual TClass AddParameter<T, R>(Expression<Func<T, R>> expression, object value)
        {
            // The name comes from a PsObjectPropertyName attribute on the member if present, else
            // the member's own name; the body must be a plain member access.
            var name = _reflector.GetPropertyName(expression);
            AddParameter(name, value);

            return this as TClass;
        }

        public virtual TClass AddParameter<R>(Expression<Func<TActionObject, R>> func, object value)
        {
            return AddParameter<TActionObject, R>(func, value);
        }

        /// <summary>
        /// Each public property marked PsObjectProperty becomes one parameter, in reflection order;
        /// null values are passed on unchanged.
        /// </summary>
        public virtual TClass AddParametersFromObject(object item)
        {
            var parameters = GetParameters(item);
            foreach (var parameter in parameters)
            {
                AddParameter(parameter.Name, parameter.Value);
            }

            return this as TClass;
        }

        public virtual TClass IncludeProperty<TOut>(Expression<Func<TActionObject, TOut>> propertyToInclude, IRunspacePropertyIncluder includer)
        {
            return IncludeProperty<TActionObject, TOut>(propertyToInclude, includer);
        }

        /// <summary>
        /// GetIncludeProperty throws if the member lacks a PsObjectPropertyName attribute; the
        /// includer is attached before the entry is stored.
        /// </summary>
        public virtual TClass IncludeProperty<Tin, TOut>(Expression<Func<Tin, TOut>> propertyToInclude, IRunspacePropertyIncluder includer)
        {
            var property = _reflector.GetIncludeProperty(propertyToInclude);
            property.Includer = includer;
            _propertiesToExpand.Add(property);
            return this as TClass;
        }

        IRunspaceActionBuilder IRunspaceActionBuilder.AddConfirm()
        {
            return AddConfirm();
        }

        IRunspaceActionBuilder IRunspaceActionBuilder.AddForce()
        {
            return AddForce();
        }

        IRunspaceActionBuilder IRunspaceActionBuilder.AddMakeDefault()
        {
            return AddMakeDefault();
        }

        IRunspaceActionBuilder IRunspaceActionBuilder.AddParametersFromObject(object item)
        {
            return AddParametersFromObject(item);
        }

        IRunspaceActionBuilder IRunspaceActionBuilder.AddParameter(string name, object value)
        {
            return AddParameter(name, value);
        }

        IRunspaceActionBuilder IRunspaceActionBuilder.AddParameter<T, R>(Expression<Func<T, R>> func, object value)
        {
            return AddParameter(func, value);
        }

        IRunspaceActionBuilder IRunspaceActionBuilder.IncludeProperty<TIn, TOut>(Expression<Func<TIn, TOut>> propertyToExpand, IRunspacePropertyIncluder includer)
        {
            return IncludeProperty(propertyToExpand, includer);
        }

        /// <summary>
        /// The executor reads this after the builder is complete, so later IncludeProperty calls on
        /// the same builder still show up.
        /// </summary>
        List<RunspaceCommandExpandProperty> IRunspaceActionBuilder.GetPropertiesToExpand()
        {
            return _propertiesToExpand;
        }

        object IRunspaceActionBuilder.GetResultCommand()
        {
            return GetResultCommand();
        }

        protected IEnumerable<RunspaceCommandParameter> GetParameters(object item)
        {
            var result = new List<RunspaceCommandParameter>();

            // A null item throws here. Only attributes declared directly on the property count,
            // since inherit is false.
            var properties = item.GetType().GetProperties().Where(x => x.IsDefined(typeof(PsObjectPropertyAttribute), false));
            foreach (var property in properties)
            {
                var attribute = property.GetCustomAttributes(typeof(PsObjectPropertyAttribute), false).First() as PsObjectPropertyAttribute;
                // Example: an unnamed [PsObjectProperty] on property Identity yields parameter
                // name "Identity", its CLR type and its current value.
                var parameter = new RunspaceCommandParameter()
                {
                    Name = attribute.Name ?? property.Name,
                    Type = property.PropertyType,
                    Value = property.GetValue(item, null)
                };

                result.Add(parameter);
            }

            return result;
        }
    }
}
