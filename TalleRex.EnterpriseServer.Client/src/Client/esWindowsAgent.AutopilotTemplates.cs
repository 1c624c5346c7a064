/*
 * Wraps the esWindowsAgent endpoints of the enterprise server as client calls. They cover
 * offboarding and status checks for devices, tenant migration, template report data, and Windows
 * Autopilot template management. Every operation follows one path: pack the arguments, POST them
 * with SendPostRequestAsync to a URI that EnviromentHelper.GetUri builds from a relative route,
 * and test IsSuccess. On failure it throws the exception that GetException returns; otherwise it
 * returns Data when the route has a result. Most operations come as a pair: a blocking variant
 * that hands the request to AsyncHelpers.RunSync, and an Async variant that awaits it.
 * OffboardMdeDevice has only the async form. This part declares no fields, so calls share only
 * what the ServiceProxy base holds.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esWindowsAgent : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        #region Other

        /// <summary>
        /// The OffboardMdeDevice entry point
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="orgItemId"></param>
        public async Task OffboardMdeDeviceAsync(Guid deviceGuid, int? orgItemId = null)
        {
            // The anonymous object takes its member names from the variables, so renaming
            // deviceGuid or orgItemId also renames the member handed to SendPostRequestAsync. When
            // the caller omits orgItemId, it is carried as null.
            var controlParameters = new { deviceGuid, orgItemId };
            // The non-generic SendPostRequestAsync overload is used because this route yields no
            // value, and only the success flag of the response is read.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/OffboardMdeDevice"), controlParameters);
            // Because the method is async, the exception thrown below is stored in the returned
            // Task and reaches the caller when it awaits, not at the call itself.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The IsSourceTenantDeviceDeleted entry point
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="orgItemId"></param>
        public bool IsSourceTenantDeviceDeleted(Guid deviceGuid, int? orgItemId = null)
        {
            // In the blocking variant the request is built inside the lambda, and
            // AsyncHelpers.RunSync gives back the finished ApiResponse. The caller's thread
            // therefore waits for the round trip before the success check runs.
            var response = AsyncHelpers.RunSync(() =>
            {
                var controlParameters = new { deviceGuid, orgItemId };
                // The first type argument, bool, sets the type of response.Data. The second,
                // object, is the declared type of the anonymous parameter object.
                return SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsSourceTenantDeviceDeleted"), controlParameters);
            });
            
            // A failed response throws directly out of this synchronous method, so a failed
            // request never comes back as false. Data is read only after IsSuccess holds.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // Reached only after the success check, so the caller gets either the bool from the
            // response or an exception.
            return response.Data;
        }

        /// <summary>
        /// The IsSourceTenantDeviceDeleted entry point
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="orgItemId"></param>
        public async Task<bool> IsSourceTenantDeviceDeletedAsync(Guid deviceGuid, int? orgItemId = null)
        {
            // Uses the same route and the same members as the blocking IsSourceTenantDeviceDeleted
            // above, so any change to either has to be made in both methods.
            var controlParameters = new { deviceGuid, orgItemId };
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsSourceTenantDeviceDeleted"), controlParameters);
            if (!response.IsSuccess)
            {
                // The exception is raised inside the async method and surfaces through the
                // returned Task when it is awaited.
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The IsDeviceAutopilotRegistered entry point
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="orgItemId"></param>
        public bool IsDeviceAutopilotRegistered(Guid deviceGuid, int? orgItemId = null)
        {
            // Follows the same blocking pattern as IsSourceTenantDeviceDeleted and differs only in
            // the route.
            var response = AsyncHelpers.RunSync(() =>
            {
                var controlParameters = new { deviceGuid, orgItemId };
                // This method does no check of its own on deviceGuid or orgItemId. Both are posted
                // as given, with orgItemId null when omitted.
                return SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsDeviceAutopilotRegistered"), controlParameters);
            });
            
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // Data is returned only on success, so a false here comes from a successful response
            // and not from a failed request.
            return response.Data;
        }

        /// <summary>
        /// The IsDeviceAutopilotRegistered entry point
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="orgItemId"></param>
        public async Task<bool> IsDeviceAutopilotRegisteredAsync(Guid deviceGuid, int? orgItemId = null)
        {
            var controlParameters = new { deviceGuid, orgItemId };
            // Awaiting the request leaves the calling thread free during the round trip, unlike
            // the RunSync variant above.
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/IsDeviceAutopilotRegistered"), controlParameters);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The ConfirmCloudUpdateRing entry point
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="orgItemId"></param>
        public CloudUpdateRingConfirmation ConfirmCloudUpdateRing(Guid deviceGuid, int? orgItemId = null)
        {
            // The generic argument on the request fixes response.Data to
            // CloudUpdateRingConfirmation, and the object in Data is returned as is.
            var response = AsyncHelpers.RunSync(() =>
            {
                var controlParameters = new { deviceGuid, orgItemId };
                return SendPostRequestAsync<CloudUpdateRingConfirmation, object>(EnviromentHelper.GetUri("esWindowsAgent/ConfirmCloudUpdateRing"), controlParameters);
            });
            
            // Failure throws before Data is touched, so callers never receive a confirmation
            // object from a failed request.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The ConfirmCloudUpdateRing entry point
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="orgItemId"></param>
        public async Task<CloudUpdateRingConfirmation> ConfirmCloudUpdateRingAsync(Guid deviceGuid, int? orgItemId = null)
        {
            // Same members and route as ConfirmCloudUpdateRing, so the two variants send identical
            // payloads.
            var controlParameters = new { deviceGuid, orgItemId };
            var response = await SendPostRequestAsync<CloudUpdateRingConfirmation, object>(EnviromentHelper.GetUri("esWindowsAgent/ConfirmCloudUpdateRing"), controlParameters);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // The confirmation object is passed back without any further checks by this method.
            return response.Data;
        }

        #endregion

        #region Azure AD migration

        /// <summary>
        /// The SetupTargetTenantDevice entry point
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="orgItemId"></param>
        public void SetupTargetTenantDevice(Guid deviceGuid, int? orgItemId = null)
        {
            // The result is typed as the non-generic ApiResponse because this route returns
            // nothing. RunSync still yields the response so that IsSuccess can be checked.
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                var controlParameters = new { deviceGuid, orgItemId };
                // Posts only the device and organisation values. Nothing in this method tells the
                // caller about progress beyond success or an exception.
                return SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetupTargetTenantDevice"), controlParameters);
            });
            
            // Success is known only by the absence of an exception, since the method returns void.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// The SetupTargetTenantDevice entry point
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="orgItemId"></param>
        public async Task SetupTargetTenantDeviceAsync(Guid deviceGuid, int? orgItemId = null)
        {
            // Same route and members as the blocking SetupTargetTenantDevice above.
            var controlParameters = new { deviceGuid, orgItemId };
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetupTargetTenantDevice"), controlParameters);
            
            // Behaves like the blocking variant, except that the exception is delivered through
            // the returned Task.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// The SetAzureAdMigrationStatus entry point
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="status"></param>
        /// <param name="description"></param>
        /// <param name="orgItemId"></param>
        public void SetAzureAdMigrationStatus(Guid deviceGuid, AzureAdMigrationStatus status, string description, int? orgItemId = null)
        {
            // status and description travel in one object with the device and organisation values.
            // description is passed exactly as given, including null or empty, with no check here.
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                // status is an AzureAdMigrationStatus value. How it appears in the request depends
                // on the serialisation inside SendPostRequestAsync, not on this method.
                var controlParameters = new { deviceGuid, status, description, orgItemId };
                return SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetAzureAdMigrationStatus"), controlParameters);
            });
            
            // A failed status update throws, so the caller cannot assume the status was recorded
            // unless the call returns normally.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// The SetAzureAdMigrationStatus entry point
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <param name="status"></param>
        /// <param name="description"></param>
        /// <param name="orgItemId"></param>
        public async Task SetAzureAdMigrationStatusAsync(Guid deviceGuid, AzureAdMigrationStatus status, string description, int? orgItemId = null)
        {
            // Same four members as the blocking variant. Their names follow the parameter names,
            // so the two variants must keep matching names.
            var controlParameters = new { deviceGuid, status, description, orgItemId };
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetAzureAdMigrationStatus"), controlParameters);
            
            if (!response.IsSuccess)
            {
                // The exception surfaces when the returned Task is awaited.
                throw response.GetException();
            }
        }

        /// <summary>
        /// The GetDevicesTemplateReportData entry point
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="orgItemId"></param>
        public byte[] GetDevicesTemplateReportData(int templateId, int orgItemId)
        {
            // Unlike the device calls, templateId and orgItemId are both required non-nullable
            // ints here, so the request always carries a concrete organisation value.
            var response = AsyncHelpers.RunSync(() =>
            {
                var controlParameters = new { templateId, orgItemId };
                // The report comes back as a byte array in response.Data, and this method neither
                // inspects nor decodes it.
                return SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDevicesTemplateReportData"), controlParameters);
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // The byte array is handed to the caller exactly as it sits in Data.
            return response.Data;
        }

        /// <summary>
        /// The GetDevicesTemplateReportData entry point
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="orgItemId"></param>
        public async Task<byte[]> GetDevicesTemplateReportDataAsync(int templateId, int orgItemId)
        {
            var controlParameters = new { templateId, orgItemId };
            // Same byte-array result type and route as the blocking variant above.
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esWindowsAgent/GetDevicesTemplateReportData"), controlParameters);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        #endregion

        #region WindowsAutopilotTemplates

        /// <summary>
        /// The GetWindowsAutopilotTemplates entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        public IEnumerable<WindowsAutopilotTemplate> GetWindowsAutopilotTemplates(int? orgItemId)
        {
            // Here orgItemId itself is the payload, not an object containing it. The body is a
            // bare nullable int rather than a member named orgItemId, and a null orgItemId passes
            // null as the payload.
            ApiResponse<IEnumerable<WindowsAutopilotTemplate>> response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<IEnumerable<WindowsAutopilotTemplate>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWindowsAutopilotTemplates"), orgItemId);
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // This method does not copy or enumerate the sequence before returning it.
            return response.Data;
        }

        /// <summary>
        /// The GetWindowsAutopilotTemplates entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        public async Task<IEnumerable<WindowsAutopilotTemplate>> GetWindowsAutopilotTemplatesAsync(int? orgItemId)
        {
            // Sends the same bare orgItemId as the blocking variant. Wrapping it in an object in
            // only one variant would make the two send different bodies.
            ApiResponse<IEnumerable<WindowsAutopilotTemplate>> response = await SendPostRequestAsync<IEnumerable<WindowsAutopilotTemplate>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWindowsAutopilotTemplates"), orgItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The GetWindowsAutopilotTemplate entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        /// <param name="id"></param>

        public WindowsAutopilotTemplate GetWindowsAutopilotTemplate(int? orgItemId, int id)
        {
            // For a single template the payload is an object with orgItemId and id members, unlike
            // the list call above, which sends orgItemId alone.
            ApiResponse<WindowsAutopilotTemplate> response = AsyncHelpers.RunSync(() =>
            {
                var controlParameters = new { orgItemId, id };
                return SendPostRequestAsync<WindowsAutopilotTemplate, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWindowsAutopilotTemplate"), controlParameters);
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // Data is returned only after IsSuccess holds, and this method makes no check on
            // whether a template was found.
            return response.Data;
        }

        /// <summary>
        /// The GetWindowsAutopilotTemplate entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        /// <param name="id"></param>
        public async Task<WindowsAutopilotTemplate> GetWindowsAutopilotTemplateAsync(int? orgItemId, int id)
        {
            var controlParameters = new { orgItemId, id };
            // Same members and route as the blocking GetWindowsAutopilotTemplate.
            ApiResponse<WindowsAutopilotTemplate> response = await SendPostRequestAsync<WindowsAutopilotTemplate, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWindowsAutopilotTemplate"), controlParameters);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The GetWindowsAutopilotTemplateDefault entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        public WindowsAutopilotTemplate GetWindowsAutopilotTemplateDefault(int? orgItemId)
        {
            // Like the list call, the default-template request sends orgItemId bare as the payload
            // and takes no template id.
            ApiResponse<WindowsAutopilotTemplate> response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<WindowsAutopilotTemplate, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWindowsAutopilotTemplateDefault"), orgItemId);
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The GetWindowsAutopilotTemplateDefault entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        public async Task<WindowsAutopilotTemplate> GetWindowsAutopilotTemplateDefaultAsync(int? orgItemId)
        {
            // Keeps the bare orgItemId payload of the blocking variant so that both send the same
            // body.
            ApiResponse<WindowsAutopilotTemplate> response = await SendPostRequestAsync<WindowsAutopilotTemplate, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWindowsAutopilotTemplateDefault"), orgItemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The AddWindowsAutopilotTemplate entry point
        /// </summary>
        /// <param name="windowsAutopilotTemplate"></param>
        public void AddWindowsAutopilotTemplate(WindowsAutopilotTemplate windowsAutopilotTemplate)
        {
            // The whole WindowsAutopilotTemplate instance is the payload. This method neither
            // validates nor alters it, and a null argument is passed on as is.
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/AddWindowsAutopilotTemplate"), windowsAutopilotTemplate);
            });
            // Add returns no data, so the caller learns of success only when no exception is
            // thrown and gets no identifier back from this method.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The AddWindowsAutopilotTemplate entry point
        /// </summary>
        /// <param name="windowsAutopilotTemplate"></param>
        public async Task AddWindowsAutopilotTemplateAsync(WindowsAutopilotTemplate windowsAutopilotTemplate)
        {
            // Posts the same template object to the same route as the blocking Add.
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/AddWindowsAutopilotTemplate"), windowsAutopilotTemplate);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The UpdateWindowsAutopilotTemplate entry point
        /// </summary>
        /// <param name="windowsAutopilotTemplate"></param>
        public void UpdateWindowsAutopilotTemplate(WindowsAutopilotTemplate windowsAutopilotTemplate)
        {
            // Update posts the full template object just as Add does, but to its own route. The
            // template to change is identified only by what the object carries, not by a separate
            // id argument.
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateWindowsAutopilotTemplate"), windowsAutopilotTemplate);
            });
            // Success is signalled only by returning without an exception.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The UpdateWindowsAutopilotTemplate entry point
        /// </summary>
        /// <param name="windowsAutopilotTemplate"></param>
        public async Task UpdateWindowsAutopilotTemplateAsync(WindowsAutopilotTemplate windowsAutopilotTemplate)
        {
            // Same payload and route as the blocking Update.
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/UpdateWindowsAutopilotTemplate"), windowsAutopilotTemplate);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The RemoveWindowsAutopilotTemplate entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        /// <param name="id"></param>
        public bool RemoveWindowsAutopilotTemplate(int? orgItemId, int id)
        {
            // Remove expects a bool in Data alongside the IsSuccess flag. A failed request throws,
            // so a false result can only come from a successful response.
            ApiResponse<bool> response = AsyncHelpers.RunSync(() =>
            {
                var controlParameters = new { orgItemId, id };
                // The orgItemId and id pair is sent as one object, in the same shape used by the
                // single-template read, copy and reset calls.
                return SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/RemoveWindowsAutopilotTemplate"), controlParameters);
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // The bool from the response is returned unchanged.
            return response.Data;
        }

        /// <summary>
        /// The RemoveWindowsAutopilotTemplate entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        /// <param name="id"></param>
        public async Task<bool> RemoveWindowsAutopilotTemplateAsync(int? orgItemId, int id)
        {
            var controlParameters = new { orgItemId, id };
            // Same bool result type and route as the blocking Remove.
            ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esWindowsAgent/RemoveWindowsAutopilotTemplate"), controlParameters);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The CopyWindowsAutopilotTemplate entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        /// <param name="id"></param>
        public WindowsAutopilotTemplate CopyWindowsAutopilotTemplate(int? orgItemId, int id)
        {
            // Copy sends the source template's orgItemId and id, and returns the
            // WindowsAutopilotTemplate found in response.Data.
            ApiResponse<WindowsAutopilotTemplate> response = AsyncHelpers.RunSync(() =>
            {
                var controlParameters = new { orgItemId, id };
                return SendPostRequestAsync<WindowsAutopilotTemplate, object>(EnviromentHelper.GetUri("esWindowsAgent/CopyWindowsAutopilotTemplate"), controlParameters);
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // The template is passed on exactly as Data holds it, with no comparison against the
            // source template.
            return response.Data;
        }

        /// <summary>
        /// The CopyWindowsAutopilotTemplate entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        /// <param name="id"></param>
        public async Task<WindowsAutopilotTemplate> CopyWindowsAutopilotTemplateAsync(int? orgItemId, int id)
        {
            var controlParameters = new { orgItemId, id };
            // Same members, result type and route as the blocking Copy.
            ApiResponse<WindowsAutopilotTemplate> response = await SendPostRequestAsync<WindowsAutopilotTemplate,object>(EnviromentHelper.GetUri("esWindowsAgent/CopyWindowsAutopilotTemplate"), controlParameters);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The ResetWindowsAutopilotTemplateToDefault entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        /// <param name="id"></param>
        public void ResetWindowsAutopilotTemplateToDefault(int? orgItemId, int id)
        {
            // Reset sends the same orgItemId and id pair as Copy and Remove but uses the
            // non-generic request, so it returns nothing and reports only failures, as exceptions.
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                var controlParameters = new { orgItemId, id };
                return SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/ResetWindowsAutopilotTemplateToDefault"), controlParameters);
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The ResetWindowsAutopilotTemplateToDefault entry point
        /// </summary>
        /// <param name="orgItemId"></param>
        /// <param name="id"></param>
        public async Task ResetWindowsAutopilotTemplateToDefaultAsync(int? orgItemId, int id)
        {
            var controlParameters = new { orgItemId, id };
            // Same pair and route as the blocking Reset.
            ApiResponse response = await SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/ResetWindowsAutopilotTemplateToDefault"), controlParameters);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The GetWindowsAutopilotTemplateLocaleList entry point
        /// </summary>
        public IEnumerable<WindowsAutopilotTemplateLocaleListItem> GetWindowsAutopilotTemplateLocaleList()
        {
            // The locale list takes no arguments. An empty anonymous object with no members is
            // posted as the payload.
            ApiResponse<IEnumerable<WindowsAutopilotTemplateLocaleListItem>> response = AsyncHelpers.RunSync(() =>
            {
                return SendPostRequestAsync<IEnumerable<WindowsAutopilotTemplateLocaleListItem>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWindowsAutopilotTemplateLocaleList"), new { });
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // The locale items are returned as received, without filtering or sorting here.
            return response.Data;
        }

        /// <summary>
        /// The GetWindowsAutopilotTemplateLocaleList entry point
        /// </summary>
        public async Task<IEnumerable<WindowsAutopilotTemplateLocaleListItem>> GetWindowsAutopilotTemplateLocaleListAsync()
        {
            // var infers the same ApiResponse of
            // IEnumerable<WindowsAutopilotTemplateLocaleListItem> that the blocking variant spells
            // out, and the empty payload object matches it.
            var response = await SendPostRequestAsync<IEnumerable<WindowsAutopilotTemplateLocaleListItem>, object>(EnviromentHelper.GetUri("esWindowsAgent/GetWindowsAutopilotTemplateLocaleList"), new { });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // Reached only after the success check, so callers get either the locale items or an
            // exception.
            return response.Data;
        }

        #endregion
    }
}
