/*
 * Turns a statement model into the template hashtable by walking the statements the letter reports
 * about itself. A statement with no foreach attribute, or with an empty Index, is stored under its
 * property name as is. A foreach statement with an Index becomes a lookup table: each item of its
 * dependency collection gives a key read along a property path, mapped to the first item of the
 * statement's own collection whose path value equals that key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.CoreTemplates.Attributes;
using TalleRex.EnterpriseServer.Common.MailTemplate;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class StatementModelExtension
    {
        public static TemplateHashtable GetTemplateHashtable<T>(this T letter, IUserController userController, IOrganizationController organizationController) where T : StatementModel
        {
            var statements = letter.GetStatements(letter);
            var hashtable = new TemplateHashtable(userController, organizationController);
            foreach (var statement in statements)
            {
                var forEachStatement = (ForeachStatementAttribute)statement.Logics.FirstOrDefault(x => x is ForeachStatementAttribute);
                if (forEachStatement == null || string.IsNullOrEmpty(forEachStatement.Index))
                {
                    hashtable.Add(statement.PropertyName, statement.PropertyValue);
                }
                else
                {
                    // The dependency is either the statement named by DependencyProperty or a
                    // statement whose own foreach attribute declares that name as its Variable, so
                    // foreach statements can chain; the first match in statement order wins.
                    var dependencyStatement = statements.FirstOrDefault(x => x.PropertyName == forEachStatement.DependencyProperty || x.Logics.Any(l => l is ForeachStatementAttribute && ((ForeachStatementAttribute)l).Variable == forEachStatement.DependencyProperty));
                    if (dependencyStatement == null)
                    {
                        throw new ArgumentException("Foreach Statement " + statement.PropertyName + ": cannot find dependency property " + forEachStatement.Index);
                    }
                    // A dependency whose type does not implement IEnumerable leaves this statement
                    // out of the hashtable entirely.
                    if (dependencyStatement.PropertyType.GetInterface("IEnumerable") != null)
                    {
                        var dict = new Hashtable();
                        // Value-type collections are boxed item by item; a null value gives an
                        // empty sequence.
                        var dependencyEnumerable = (dependencyStatement.PropertyValue as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();
                        // The statement value must be a collection of reference-type items for
                        // this cast to succeed, since the lookup below reads it for every new key.
                        var innerCollection = statement.PropertyValue as IEnumerable<object>;
                        //наружное перечисление
                        foreach (var dependency in dependencyEnumerable)
                        {
                            //получаем по переменной key ключ нашей коллекции
                            var keyParts = forEachStatement.Index.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                            var key = dependency;
                            foreach (var keyPart in keyParts)
                            {
                                // Index is a dotted property path read by reflection: with Index
                                // "Owner.Id" the key is dependency.Owner.Id. A name that is not a
                                // public property, or a null partway along the path, throws.
                                key = key.GetType().GetProperty(keyPart).GetValue(key);
                            }
                            // Repeated keys are skipped, so each key is looked up and added only
                            // once.
                            if (!dict.ContainsKey(key))
                            {
                                // InnerIndex, when set, is the path read on the inner items;
                                // otherwise the same path as Index is used on both sides. When no
                                // inner item matches, the key is still added with a null value.
                                var innerKeyParts = !string.IsNullOrEmpty(forEachStatement.InnerIndex) ? forEachStatement.InnerIndex.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries) : keyParts;
                                var val = innerCollection.FirstOrDefault(x =>
                                {
                                    object innerKey = x;
                                    foreach (var sub in innerKeyParts)
                                    {
                                        innerKey = innerKey.GetType().GetProperty(sub).GetValue(innerKey);
                                    }
                                    return innerKey.Equals(key);
                                });
                                dict.Add(key, val);
                            }

                        }
                        hashtable.Add(statement.PropertyName, dict);
                    }
                }
            }
            return hashtable;
        }
    }
}
