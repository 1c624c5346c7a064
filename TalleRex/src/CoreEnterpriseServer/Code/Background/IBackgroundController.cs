/*
 * Contract for running an action against a resolved service of type T.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Code.Background
{
    public interface IBackgroundController
    {
        void Start<T>(Action<T> action);
    }
}
