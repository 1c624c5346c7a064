/*
 * Client-side proxy for agent model operations on the enterprise server. Each public method builds
 * a POST to a path under esAgentModels through EnviromentHelper.GetUri, packs the caller's
 * arguments into an anonymous object and sends it with the inherited SendPostRequestAsync. Every
 * operation comes as a blocking form, which hands the same request to AsyncHelpers.RunSync, and an
 * async form, which awaits it. Both forms then check IsSuccess and throw the exception from
 * GetException on failure. Otherwise they return Data, or nothing for the void operations. The
 * class declares no fields, so it holds no state of its own between calls.
 */
namespace TalleRex.EnterpriseServer.Client
{
    using TalleRex.EnterpriseServer.Base.AgentModel;

    /// <summary>
    /// SendPostRequestAsync and EnviromentHelper come from ServiceProxy, so the base address and
    /// transport are set there rather than here. Each blocking method and its Async twin share a
    /// path string and payload shape, so a change to one must be made to the other or the two will
    /// call different endpoints.
    /// </summary>
    public class esAgentModels : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Returns the agent models for userId. The nullable modelType is sent as is, including
        /// null; the shown code applies no filter or default of its own.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt[] GetAgentModels(int userId, TalleRex.EnterpriseServer.Base.AgentModel.AgentModelType? modelType)
        {
            // The lambda builds the same request as GetAgentModelsAsync, and RunSync yields its
            // result to this thread. The anonymous object's member names are what the request
            // carries, so renaming userId or modelType changes what the endpoint receives.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt[], object>(this.EnviromentHelper.GetUri("esAgentModels/GetAgentModels"), new
            {
                userId = userId,
                modelType = modelType,
            }));
            // A failed response never reaches the return. The caller gets the exception built by
            // GetException instead of a partial or default array.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // Data is read only after IsSuccess is true. The shown code does not turn a null Data
            // into an empty array, so callers should allow for either.
            return response.Data;
        }

        /// <summary>
        /// Same path and payload as GetAgentModels, but awaited, so the calling thread is not held
        /// while the request runs.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt[]> GetAgentModelsAsync(int userId, TalleRex.EnterpriseServer.Base.AgentModel.AgentModelType? modelType)
        {
            var response = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt[], object>(this.EnviromentHelper.GetUri("esAgentModels/GetAgentModels"), new
            {
                userId = userId,
                modelType = modelType,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Takes the same arguments and returns the same element type as GetAgentModels. Only the
        /// path differs, so any difference in the returned content comes from the server endpoint,
        /// not from this class.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt[] GetAgentModelsWithSecrets(int userId, TalleRex.EnterpriseServer.Base.AgentModel.AgentModelType? modelType)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt[], object>(this.EnviromentHelper.GetUri("esAgentModels/GetAgentModelsWithSecrets"), new
            {
                userId = userId,
                modelType = modelType,
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt[]> GetAgentModelsWithSecretsAsync(int userId, TalleRex.EnterpriseServer.Base.AgentModel.AgentModelType? modelType)
        {
            var response = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt[], object>(this.EnviromentHelper.GetUri("esAgentModels/GetAgentModelsWithSecrets"), new
            {
                userId = userId,
                modelType = modelType,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Fetches one model by agentModelId, scoped by userId. Both values are sent together in
        /// one object rather than as separate arguments.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt GetAgentModel(int userId, int agentModelId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt, object>(this.EnviromentHelper.GetUri("esAgentModels/GetAgentModel"), new
            {
                userId = userId,
                agentModelId = agentModelId,
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt> GetAgentModelAsync(int userId, int agentModelId)
        {
            var response = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt, object>(this.EnviromentHelper.GetUri("esAgentModels/GetAgentModel"), new
            {
                userId = userId,
                agentModelId = agentModelId,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the whole agentModel object with userId and returns the AgentModelSettingsExt
        /// taken from the response Data. Callers should use the returned object rather than the one
        /// they passed in.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt AddAgentModel(int userId, TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt agentModel)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt, object>(this.EnviromentHelper.GetUri("esAgentModels/AddAgentModel"), new
            {
                userId = userId,
                agentModel = agentModel,
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt> AddAgentModelAsync(int userId, TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt agentModel)
        {
            var response = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt, object>(this.EnviromentHelper.GetUri("esAgentModels/AddAgentModel"), new
            {
                userId = userId,
                agentModel = agentModel,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public void UpdateAgentModel(int userId, TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt agentModel)
        {
            // Uses the non-generic SendPostRequestAsync, which produces no Data. Success is judged
            // only by IsSuccess, and the method returns nothing on success.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esAgentModels/UpdateAgentModel"), new
            {
                userId = userId,
                agentModel = agentModel,
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async System.Threading.Tasks.Task UpdateAgentModelAsync(int userId, TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettingsExt agentModel)
        {
            var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esAgentModels/UpdateAgentModel"), new
            {
                userId = userId,
                agentModel = agentModel,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Sends only the two ids. Like Update, a failure surfaces solely as the exception from
        /// GetException.
        /// </summary>
        public void DeleteAgentModel(int userId, int agentModelId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esAgentModels/DeleteAgentModel"), new
            {
                userId = userId,
                agentModelId = agentModelId,
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async System.Threading.Tasks.Task DeleteAgentModelAsync(int userId, int agentModelId)
        {
            var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esAgentModels/DeleteAgentModel"), new
            {
                userId = userId,
                agentModelId = agentModelId,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Unlike Add and Update, this takes AgentModelSettings rather than AgentModelSettingsExt.
        /// The object is posted under the member name agentModel alongside userId.
        /// </summary>
        public void SetAgentModelAsDefault(int userId, TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettings agentModel)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esAgentModels/SetAgentModelAsDefault"), new
            {
                userId = userId,
                agentModel = agentModel,
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async System.Threading.Tasks.Task SetAgentModelAsDefaultAsync(int userId, TalleRex.EnterpriseServer.Base.AgentModel.AgentModelSettings agentModel)
        {
            var response = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esAgentModels/SetAgentModelAsDefault"), new
            {
                userId = userId,
                agentModel = agentModel,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
    }
}
