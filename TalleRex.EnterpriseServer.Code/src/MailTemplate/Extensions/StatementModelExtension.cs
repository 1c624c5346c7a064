/*
 * Builds a TemplateHashtable from a statement model, keyed by statement name. Statements without a
 * foreach attribute, or whose foreach has no Index, store their value as is. An indexed foreach
 * statement instead stores a Hashtable that maps each key read from a dependency collection to the
 * first item of the statement's own collection with an equal key. Whether the dependency is a
 * collection is decided by its declared property type, not by its runtime value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Templates.Attributes;


namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class StatementModelExtension
    {
        public static TemplateHashtable GetTemplateHashtable<T>(this T letter, 
            IUserController userController, IOrganizationController organizationController) where T : StatementModel
        {
            var statements = letter.GetStatements(letter);
            var hashtable = new TemplateHashtable(userController, organizationController);
            foreach (var statement in statements)
            {
                // Only the first ForeachStatementAttribute among the statement's logics is used.
                var foreachStatement = (ForeachStatementAttribute)statement.Logics.FirstOrDefault(x => x is ForeachStatementAttribute);
                if (foreachStatement == null || String.IsNullOrEmpty(foreachStatement.Index))
                {
                    hashtable.Add(statement.PropertyName, statement.PropertyValue);
                }
                else
                {
                    // The first statement whose name, or whose foreach Variable, equals
                    // DependencyProperty is taken as the source collection.
                    var dependencyStatement = statements.FirstOrDefault(x => x.PropertyName == foreachStatement.DependencyProperty 
                        || x.Logics.Any(l => l is ForeachStatementAttribute && ((ForeachStatementAttribute)l).Variable == foreachStatement.DependencyProperty));
                    if (dependencyStatement == null)
                    {
                        throw new ArgumentException("Foreach Statement " + statement.PropertyName + ": cannot find dependency property " + foreachStatement.Index);
                    }
                    // A dependency whose type is not enumerable adds nothing, so this statement's
                    // name is absent from the result.
                    if (dependencyStatement.PropertyType.GetInterface(nameof(IEnumerable)) != null)
                    {
                        var renderedValues = new Hashtable();
                        // Value-type collections are boxed item by item; a null value gives an
                        // empty sequence.
                        var dependencyEnumerable = (dependencyStatement.PropertyValue as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();
                        var statementEnumerable = statement.PropertyValue as IEnumerable<object>;
                        foreach (var t in dependencyEnumerable)
                        {
                            string[] innerKeyParts;
                            var keyParts = foreachStatement.Index.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                            
                            var key = t;
                            foreach(var keyPart in keyParts)
                            {
                                // Walks the dotted path one property per part; for example, Index
                                // "Group.Id" reads t.Group and then its Id.
                                key = key.GetType().GetProperty(keyPart).GetValue(key);
                            }
                            // When several dependency items give an equal key, only the first is
                            // looked up and the later ones are skipped.
                            if (!renderedValues.ContainsKey(key))
                            {
                                // InnerIndex lets the statement's items use a different path than
                                // the dependency items; without it, Index is reused.
                                innerKeyParts = !String.IsNullOrEmpty(foreachStatement.InnerIndex) ? 
                                            foreachStatement.InnerIndex.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries) : keyParts;
                                var renderedValue = statementEnumerable.FirstOrDefault(x => {
                                    var myKey = x;
                                    foreach (var keyPart in innerKeyParts)
                                    {
                                        myKey = myKey.GetType().GetProperty(keyPart).GetValue(myKey);
                                    }
                                    // Comparison uses Equals on the item's key, so boxed numbers
                                    // and strings compare by value, not by reference.
                                    return myKey.Equals(key);
                                    });
                                // When no item matches, null is stored under the key.
                                renderedValues.Add(key, renderedValue);
                            }
                        }
                        hashtable.Add(statement.PropertyName, renderedValues);
                    }
                }
            }
            return hashtable;
        }
    }
}
