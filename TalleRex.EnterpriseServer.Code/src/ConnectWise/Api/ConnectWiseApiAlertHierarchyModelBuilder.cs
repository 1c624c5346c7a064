using System;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
    /// <summary>
    /// The model builder of the ConnectWise alert tickets (ConnectWiseSyncTaskLogic's expiring Apple VPP token tickets):
    /// its CreateTicketModelBuilder runs the ticket-preparation hook the caller names on the base model.
    /// Without a hook a ticket is built as the base model given.
    /// </summary>
    public sealed class ConnectWiseApiAlertHierarchyModelBuilder
    {
        public static ConnectWiseApiAlertHierarchyModelBuilder Default { get; } = new ConnectWiseApiAlertHierarchyModelBuilder();

        public CreateTicketBuilder CreateTicketModelBuilder { get; } = new CreateTicketBuilder();

        /// <summary>The part of the builder the selector names; a part that is not there is refused.</summary>
        public T Check<T>(Func<ConnectWiseApiAlertHierarchyModelBuilder, T> select) where T : class
            => select(this) ?? throw new InvalidOperationException("The ConnectWise alert model builder has no such part.");

        public sealed class CreateTicketBuilder
        {
            /// <summary>Runs on each ticket model before it is created; null leaves the model as given.</summary>
            public Func<ConnectWiseApiCreateTicketModel, ConnectWiseApiCreateTicketModel> OnTicketPreparation { get; set; }

            public ConnectWiseApiCreateTicketModel BuildCreateTicket1(
                Func<CreateTicketBuilder, Func<ConnectWiseApiCreateTicketModel, ConnectWiseApiCreateTicketModel>> hook,
                ConnectWiseApiCreateTicketModel model)
            {
                var prepare = hook?.Invoke(this);
                return prepare == null ? model : prepare(model) ?? model;
            }
        }
    }
}
