/*
 * Converts stored entity collections into the model and provider types used elsewhere, and back
 * again, and also turns two enums into text and one piece of text into an enum. Each collection
 * helper reads its source once, in enumeration order, and hands every element to a matching
 * per-item To… method. It returns a new list or array with one output element per input element.
 * Entity-to-model helpers take ICollection sources, while most model-to-entity helpers take
 * IReadOnlyCollection. The members are private and static and share no fields, so no call depends
 * on another having run first.
 */
namespace TalleRex.EnterpriseServer.Code.Mapper
{
    public static partial class EsMapper
    {
        /// <summary>
        /// Turns a TimeEntryStatus into the text of its member name. The twelve listed members map
        /// to fixed literals, so Billed gives "Billed" and PendingProjectApproval gives
        /// "PendingProjectApproval".
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static string MapToString14(global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus source)
        {
            global::System.String __v0;
            // The switch returns each known member's literal directly, without going through
            // Enum.ToString for the common values.
            switch (source)
            {
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@Open:
                    __v0 = "Open";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@Rejected:
                    __v0 = "Rejected";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@PendingApproval:
                    __v0 = "PendingApproval";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@ErrorsCorrected:
                    __v0 = "ErrorsCorrected";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@PendingProjectApproval:
                    __v0 = "PendingProjectApproval";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@ApprovedByTierOne:
                    __v0 = "ApprovedByTierOne";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@RejectBySecondTier:
                    __v0 = "RejectBySecondTier";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@ApprovedByTierTwo:
                    __v0 = "ApprovedByTierTwo";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@ReadyToBill:
                    __v0 = "ReadyToBill";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@Billed:
                    __v0 = "Billed";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@WrittenOff:
                    __v0 = "WrittenOff";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.TimeEntryStatus.@BilledAgreement:
                    __v0 = "BilledAgreement";
                    break;
                // Any value not listed, such as a number cast into the enum, falls back to
                // Enum.ToString. That yields the member name if the enum has one, or else the
                // digits, so a cast value of 99 with no matching member comes back as "99".
                default:
                    __v0 = source.ToString();
                    break;
            }

            // Every branch assigns a string before this point, and Enum.ToString does not return
            // null, so callers always get non-null text.
            return __v0;
        }

        /// <summary>
        /// Applies the same pattern to ServiceTemplateBillingMethod. The four listed members,
        /// ActualRates, FixedFee, NotToExceed and OverrideRate, become their own names as text.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static string MapToString15(global::ConnectWiseProxy.GeneratedProxy.ServiceTemplateBillingMethod source)
        {
            global::System.String __v0;
            switch (source)
            {
                case global::ConnectWiseProxy.GeneratedProxy.ServiceTemplateBillingMethod.@ActualRates:
                    __v0 = "ActualRates";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.ServiceTemplateBillingMethod.@FixedFee:
                    __v0 = "FixedFee";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.ServiceTemplateBillingMethod.@NotToExceed:
                    __v0 = "NotToExceed";
                    break;
                case global::ConnectWiseProxy.GeneratedProxy.ServiceTemplateBillingMethod.@OverrideRate:
                    __v0 = "OverrideRate";
                    break;
                // An unlisted value such as (ServiceTemplateBillingMethod)7 comes back as "7" when
                // no member has that value, so code comparing this text against names should also
                // expect numeric strings.
                default:
                    __v0 = source.ToString();
                    break;
            }

            return __v0;
        }

        /// <summary>
        /// Builds a list of job session log models from stored log entities. It produces one model
        /// per entity, in the order the collection enumerates them.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365.VeeamO365JobSessionLog> MapToListOfVeeamO365JobSessionLog(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.VeeamO365JobSessionLogsEntity> source)
        {
            // Reserving source.Count slots up front avoids regrowth while adding. A null source
            // throws NullReferenceException here before anything is mapped, and an empty source
            // yields an empty list.
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365.VeeamO365JobSessionLog>(source.Count);
            // The enumerator is taken explicitly so that the finally block can dispose it even
            // when a per-item mapping throws partway through.
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.VeeamO365JobSessionLogsEntity> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.VeeamO365JobSessionLogsEntity item = enumerator.Current;
                    // ToVeeamO365JobSessionLog converts each entity. If it throws, the loop stops,
                    // the enumerator is still disposed, and the exception leaves the method
                    // without returning a partial list.
                    __v0.Add(ToVeeamO365JobSessionLog(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Works in the reverse direction, turning log models back into entity objects. For
        /// example, three models in give a list of three entities, each built by
        /// ToVeeamO365JobSessionLogsEntityElement.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.VeeamO365JobSessionLogsEntity> MapToListOfVeeamO365JobSessionLogsEntity(global::System.Collections.Generic.IReadOnlyCollection<global::TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365.VeeamO365JobSessionLog> source)
        {
            // Count comes from IReadOnlyCollection, so the capacity is known before any element is
            // read. The list still grows normally if the enumerator yields more items than Count
            // reported.
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.VeeamO365JobSessionLogsEntity>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365.VeeamO365JobSessionLog> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365.VeeamO365JobSessionLog item = enumerator.Current;
                    __v0.Add(ToVeeamO365JobSessionLogsEntityElement(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Reads stored alert email receiver entities into EmailReceiver objects. A collection of 5
        /// receivers allocates room for exactly 5 before the loop starts.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.EmailReceiver> MapToListOfEmailReceiver(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsEmailReceiversEntity> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.EmailReceiver>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsEmailReceiversEntity> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsEmailReceiversEntity item = enumerator.Current;
                    // Each entity goes to ToEmailReceiver on its own, so receivers are converted
                    // independently and the output keeps the input order.
                    __v0.Add(ToEmailReceiver(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Converts EmailReceiver objects into entities. Because the parameter is
        /// IReadOnlyCollection, callers can pass a List, an array or any other read-only collection
        /// that exposes Count.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsEmailReceiversEntity> MapToListOfAlertsEmailReceiversEntity(global::System.Collections.Generic.IReadOnlyCollection<global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.EmailReceiver> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsEmailReceiversEntity>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.EmailReceiver> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.EmailReceiver item = enumerator.Current;
                    // ToAlertsEmailReceiversEntityElement builds one entity per receiver, so a
                    // source of two receivers gives a two-element list.
                    __v0.Add(ToAlertsEmailReceiversEntityElement(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Turns stored alert metric criteria entities into MetricCriteriaObject items. The
        /// criteria keep the sequence in which the collection yields them.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject> MapToListOfMetricCriteriaObject(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsMetricCriteriasEntity> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsMetricCriteriasEntity> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsMetricCriteriasEntity item = enumerator.Current;
                    // The current entity is read only after MoveNext returns true, so an empty
                    // collection never calls ToMetricCriteriaObject.
                    __v0.Add(ToMetricCriteriaObject(item));
                }
            }
            finally
            {
                // Disposal runs in finally, whether the loop finishes or ToMetricCriteriaObject
                // throws.
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Converts MetricCriteriaObject items back into metric criteria entities, one entity per
        /// criterion, in source order.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsMetricCriteriasEntity> MapToListOfAlertsMetricCriteriasEntity(global::System.Collections.Generic.IReadOnlyCollection<global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsMetricCriteriasEntity>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject item = enumerator.Current;
                    // Each criterion passes through ToAlertsMetricCriteriasEntityElement, and the
                    // result is appended at the end of the list, so output index i matches the
                    // i-th element enumerated.
                    __v0.Add(ToAlertsMetricCriteriasEntityElement(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Reads service plan entities into MicrosoftProductServicePlan models, one model per
        /// entity.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Base.Azure.MicrosoftProductServicePlan> MapToListOfMicrosoftProductServicePlan(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.MicrosoftProductsServicePlansEntity> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Base.Azure.MicrosoftProductServicePlan>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.MicrosoftProductsServicePlansEntity> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.MicrosoftProductsServicePlansEntity item = enumerator.Current;
                    // ToMicrosoftProductServicePlan handles one entity at a time, and no state
                    // carries between iterations.
                    __v0.Add(ToMicrosoftProductServicePlan(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Unlike the other model-to-entity helpers, this one accepts ICollection rather than
        /// IReadOnlyCollection. A caller must therefore supply a type implementing the mutable
        /// collection interface, even though the method only reads from it.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.MicrosoftProductsServicePlansEntity> MapToListOfMicrosoftProductsServicePlansEntity(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Base.Azure.MicrosoftProductServicePlan> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.MicrosoftProductsServicePlansEntity>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Base.Azure.MicrosoftProductServicePlan> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Base.Azure.MicrosoftProductServicePlan item = enumerator.Current;
                    // Each service plan model becomes an entity through
                    // ToMicrosoftProductsServicePlansEntityElement, appended in enumeration order.
                    __v0.Add(ToMicrosoftProductsServicePlansEntityElement(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Converts check-in time entry points into entity rows, one row per point. Four points in
        /// give a list of four entities.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TimeEntryPointsEntity> MapToListOfTimeEntryPointsEntity(global::System.Collections.Generic.IReadOnlyCollection<global::TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPoint> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TimeEntryPointsEntity>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPoint> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPoint item = enumerator.Current;
                    // ToTimeEntryPointsEntityElement performs the per-point conversion, and its
                    // results are stored in the same order as the source.
                    __v0.Add(ToTimeEntryPointsEntityElement(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Loads time entry point entities back into models. Element conversion goes through
        /// ToTimeEntryPointNotNullToNullable rather than a plain To… method.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPoint> MapToListOfTimeEntryPoint(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TimeEntryPointsEntity> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPoint>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TimeEntryPointsEntity> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TimeEntryPointsEntity item = enumerator.Current;
                    // A null element in the collection is passed straight to
                    // ToTimeEntryPointNotNullToNullable, so how nulls are treated depends on that
                    // method, not on this loop.
                    __v0.Add(ToTimeEntryPointNotNullToNullable(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Reads organization profile entities into IntuneEspOrganizationProfile models, one model
        /// per stored profile, in source order.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Base.Intune.IntuneEspOrganizationProfile> MapToListOfIntuneEspOrganizationProfile(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspOrganizationProfileEntity> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Base.Intune.IntuneEspOrganizationProfile>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspOrganizationProfileEntity> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspOrganizationProfileEntity item = enumerator.Current;
                    // ToIntuneEspOrganizationProfile receives each entity in turn, and the loop
                    // itself adds no filtering or de-duplication. Two identical entities give two
                    // models.
                    __v0.Add(ToIntuneEspOrganizationProfile(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Turns organization profile models into entities for storage, sizing the list from the
        /// source Count.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspOrganizationProfileEntity> MapToListOfIntuneEspOrganizationProfileEntity(global::System.Collections.Generic.IReadOnlyCollection<global::TalleRex.EnterpriseServer.Base.Intune.IntuneEspOrganizationProfile> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspOrganizationProfileEntity>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Base.Intune.IntuneEspOrganizationProfile> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Base.Intune.IntuneEspOrganizationProfile item = enumerator.Current;
                    // Each profile model is converted by
                    // ToIntuneEspOrganizationProfileEntityElement. Duplicates in the source
                    // produce duplicate entities.
                    __v0.Add(ToIntuneEspOrganizationProfileEntityElement(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Reads profile assignment entities into IntuneEspProfileAssignment models, one per
        /// entity, in enumeration order.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfileAssignment> MapToListOfIntuneEspProfileAssignment(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspProfileAssignmentEntity> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfileAssignment>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspProfileAssignmentEntity> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspProfileAssignmentEntity item = enumerator.Current;
                    // ToIntuneEspProfileAssignment does the per-entity work, and an exception from
                    // it ends the whole conversion.
                    __v0.Add(ToIntuneEspProfileAssignment(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Converts profile assignment models into entities, the reverse of the helper above.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspProfileAssignmentEntity> MapToListOfIntuneEspProfileAssignmentEntity(global::System.Collections.Generic.IReadOnlyCollection<global::TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfileAssignment> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspProfileAssignmentEntity>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfileAssignment> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfileAssignment item = enumerator.Current;
                    // ToIntuneEspProfileAssignmentEntityElement builds each entity. An empty
                    // source never enters the loop and returns an empty list of capacity 0.
                    __v0.Add(ToIntuneEspProfileAssignmentEntityElement(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Parses text into a MailboxManagerActions value. It first matches four names
        /// case-insensitively by ordinal comparison, so "mailflowsettings" and "MAILFLOWSETTINGS"
        /// both give MailFlowSettings.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::TalleRex.Providers.Base.HostedSolution.MailboxManagerActions MapToMailboxManagerActions(string source)
        {
            global::System.String __v0 = source;
            global::TalleRex.Providers.Base.HostedSolution.MailboxManagerActions __v1;
            // Each test checks for null before calling Equals, so a null string passes through
            // every branch without throwing here.
            if (__v0 != null && __v0.Equals("GeneralSettings", global::System.StringComparison.OrdinalIgnoreCase))
            {
                __v1 = global::TalleRex.Providers.Base.HostedSolution.MailboxManagerActions.GeneralSettings;
            }
            else if (__v0 != null && __v0.Equals("MailFlowSettings", global::System.StringComparison.OrdinalIgnoreCase))
            {
                __v1 = global::TalleRex.Providers.Base.HostedSolution.MailboxManagerActions.MailFlowSettings;
            }
            else if (__v0 != null && __v0.Equals("AdvancedSettings", global::System.StringComparison.OrdinalIgnoreCase))
            {
                __v1 = global::TalleRex.Providers.Base.HostedSolution.MailboxManagerActions.AdvancedSettings;
            }
            else if (__v0 != null && __v0.Equals("EmailAddresses", global::System.StringComparison.OrdinalIgnoreCase))
            {
                __v1 = global::TalleRex.Providers.Base.HostedSolution.MailboxManagerActions.EmailAddresses;
            }
            else
            {
                // Any other text goes to Enum.Parse with ignoreCase set to true. It accepts other
                // member names, numeric text such as "3", and comma-joined names. It throws
                // ArgumentNullException for null and ArgumentException for text it cannot match.
                __v1 = global::System.Enum.Parse<global::TalleRex.Providers.Base.HostedSolution.MailboxManagerActions>(source, true);
            }

            // The result is one of the four matched members or whatever Enum.Parse produced. A
            // failed parse never reaches this return.
            return __v1;
        }

        /// <summary>
        /// Converts peer role module models into entities, one entity per module, in source order.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PeerRoleModulesEntity> MapToListOfPeerRoleModulesEntity(global::System.Collections.Generic.IReadOnlyCollection<global::TalleRex.EnterpriseServer.Base.Users.PeerRoles.PeerRoleModule> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PeerRoleModulesEntity>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Base.Users.PeerRoles.PeerRoleModule> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Base.Users.PeerRoles.PeerRoleModule item = enumerator.Current;
                    // ToPeerRoleModulesEntityElement maps each module. The list is appended to, so
                    // its final Count equals the number of items actually enumerated.
                    __v0.Add(ToPeerRoleModulesEntityElement(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Fills a fixed-size array of PeerRoleModule, writing each converted entity at the next
        /// index. Callers get an array rather than a list.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::TalleRex.EnterpriseServer.Base.Users.PeerRoles.PeerRoleModule[] MapToPeerRoleModuleArray(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PeerRoleModulesEntity> source)
        {
            // The array length comes from Count alone. This relies on Count matching what the
            // enumerator yields: more items would throw IndexOutOfRangeException, and fewer would
            // leave trailing null slots.
            var __v0 = new global::TalleRex.EnterpriseServer.Base.Users.PeerRoles.PeerRoleModule[source.Count];
            // __i tracks the next free slot and starts at 0, so two entities land in slots 0 and
            // 1.
            int __i = 0;
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PeerRoleModulesEntity> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PeerRoleModulesEntity item = enumerator.Current;
                    // ToPeerRoleModule converts the entity, and the result is written at position
                    // __i, keeping array order equal to enumeration order.
                    __v0[__i] = ToPeerRoleModule(item);
                    // The index advances only after a successful write, so an exception from
                    // ToPeerRoleModule leaves __i at the slot that failed.
                    __i++;
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Reads stored normalization rule entities into NormalizationRule objects, preserving the
        /// order in which the collection enumerates them.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.NormalizationRule> MapToListOfNormalizationRule(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsNormalizationRulesEntity> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.NormalizationRule>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsNormalizationRulesEntity> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsNormalizationRulesEntity item = enumerator.Current;
                    // Each entity goes through ToNormalizationRule. Output position matches input
                    // position, so three rules in give three rules out in the same sequence.
                    __v0.Add(ToNormalizationRule(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Converts NormalizationRule objects into entities for storage. The list capacity is taken
        /// from the read-only Count.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsNormalizationRulesEntity> MapToListOfTeamsNormalizationRulesEntity(global::System.Collections.Generic.IReadOnlyCollection<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.NormalizationRule> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsNormalizationRulesEntity>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.NormalizationRule> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.NormalizationRule item = enumerator.Current;
                    // ToTeamsNormalizationRulesEntityElement produces each entity, and rules are
                    // appended in source order with no sorting applied.
                    __v0.Add(ToTeamsNormalizationRulesEntityElement(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Reads stored emergency number entities into EmergencyNumber objects, one per entity.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyNumber> MapToListOfEmergencyNumber(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyNumbersEntity> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyNumber>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyNumbersEntity> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyNumbersEntity item = enumerator.Current;
                    // ToEmergencyNumber converts each entity independently. An empty collection
                    // gives an empty list without calling it.
                    __v0.Add(ToEmergencyNumber(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Converts EmergencyNumber objects back into entities, one entity per number, in source
        /// order.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyNumbersEntity> MapToListOfTeamsEmergencyNumbersEntity(global::System.Collections.Generic.IReadOnlyCollection<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyNumber> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyNumbersEntity>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyNumber> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyNumber item = enumerator.Current;
                    // Each number passes through ToTeamsEmergencyNumbersEntityElement. A throw
                    // there stops the loop, and the finally block still disposes the enumerator.
                    __v0.Add(ToTeamsEmergencyNumbersEntityElement(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Reads stored PSTN usage entities into OnlinePstnUsage objects, keeping the collection's
        /// enumeration order.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.OnlinePstnUsage> MapToListOfOnlinePstnUsage(global::System.Collections.Generic.ICollection<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsOnlinePstnUsagesEntity> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.OnlinePstnUsage>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsOnlinePstnUsagesEntity> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsOnlinePstnUsagesEntity item = enumerator.Current;
                    // ToOnlinePstnUsage maps each entity, and the loop appends results, so output
                    // count equals the number of entities enumerated.
                    __v0.Add(ToOnlinePstnUsage(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }

        /// <summary>
        /// Converts OnlinePstnUsage objects into entities. A null source fails at the Count read,
        /// and an empty source returns an empty list.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsOnlinePstnUsagesEntity> MapToListOfTeamsOnlinePstnUsagesEntity(global::System.Collections.Generic.IReadOnlyCollection<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.OnlinePstnUsage> source)
        {
            var __v0 = new global::System.Collections.Generic.List<global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsOnlinePstnUsagesEntity>(source.Count);
            global::System.Collections.Generic.IEnumerator<global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.OnlinePstnUsage> enumerator = source.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.OnlinePstnUsage item = enumerator.Current;
                    // ToTeamsOnlinePstnUsagesEntityElement builds each entity, appended in the
                    // order the source yields the usages.
                    __v0.Add(ToTeamsOnlinePstnUsagesEntityElement(item));
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            return __v0;
        }
    }
}
