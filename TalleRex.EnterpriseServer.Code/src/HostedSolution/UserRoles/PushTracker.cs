/*
 * Tracks one push run so that pollers can read its progress while a worker reports into it. All
 * mutable state sits behind one lock, so each read sees a consistent view. The worker calls
 * TryStart, reports each organization's result through Finish, and ends the run with Complete or
 * Fail. Snapshot builds a status from whatever has been reported so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    /// <summary>
    /// The state of one push run that may still be polled.
    /// </summary>
    internal sealed class PushTracker
    {
        /// <summary>
        /// Guards every mutable field below; only PushId and StartedAt are read without it.
        /// </summary>
        readonly object sync = new object();
        readonly List<UserRoleTemplateOrgResult> finished = new List<UserRoleTemplateOrgResult>();
        readonly DateTime started = DateTime.Now;

        UserRoleTemplateApplyResult final;
        UserRoleTemplatePushState state = UserRoleTemplatePushState.Running;
        bool runStarted;
        int total;
        string error;
        int templateId;
        string templateName;
        bool isPreview;

        public PushTracker(string pushId)
        {
            PushId = pushId;
        }

        public string PushId { get; }

        public void Describe(int forTemplateId, bool preview)
        {
            lock (sync)
            {
                templateId = forTemplateId;
                isPreview = preview;
            }
        }

        public bool TryStart()
        {
            lock (sync)
            {
                // Returns true at most once, and only while the state is still Running, so a
                // second caller, or a run already ended by Complete or Fail, gets false.
                if (runStarted || state != UserRoleTemplatePushState.Running) return false;
                runStarted = true;
                return true;
            }
        }

        public DateTime StartedAt => started;

        public bool IsRunning
        {
            get
            {
                lock (sync) { return state == UserRoleTemplatePushState.Running; }
            }
        }

        public void SetTemplate(string name)
        {
            lock (sync) { templateName = name; }
        }

        public void SetTotal(int organizations)
        {
            lock (sync) { total = organizations; }
        }

        public void Finish(UserRoleTemplateOrgResult organization)
        {
            lock (sync) { finished.Add(organization); }
        }

        public void Complete(UserRoleTemplateApplyResult result)
        {
            lock (sync)
            {
                final = result;
                // Keeps the larger count, so a total set earlier through SetTotal is never
                // lowered: a total of 5 with 3 results stays 5.
                total = Math.Max(total, result.Organizations.Count);
                state = UserRoleTemplatePushState.Completed;
            }
        }

        public void Fail(string message)
        {
            lock (sync)
            {
                error = message;
                state = UserRoleTemplatePushState.Failed;
            }
        }

        public UserRoleTemplatePushStatus Snapshot()
        {
            lock (sync)
            {
                // Before Complete, builds a partial result from a copy of the finished list, so
                // the returned status does not change when later Finish calls add entries.
                UserRoleTemplateApplyResult result = final ?? new UserRoleTemplateApplyResult
                {
                    TemplateId = templateId,
                    TemplateName = templateName ?? string.Empty,
                    IsPreview = isPreview,
                    Organizations = finished.ToList()
                };
                // Done counts the final result's organizations once the run is complete, and
                // otherwise the organizations finished so far.
                return new UserRoleTemplatePushStatus
                {
                    PushId = PushId,
                    State = state,
                    Total = total,
                    Done = result.Organizations.Count,
                    Error = error,
                    Started = started,
                    Result = result
                };
            }
        }
    }
}
