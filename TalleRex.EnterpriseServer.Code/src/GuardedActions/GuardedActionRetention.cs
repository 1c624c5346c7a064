using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace TalleRex.EnterpriseServer.Code.GuardedActions
{
	/// <summary>
	/// What the retention purge takes off the approval ledger, the execution log and the SOC
	/// investigations. It walks the platform-wide tables with no add-on filter.
	/// </summary>
	public static class GuardedActionRetention
	{
		/// <summary>
		/// How many batches a single run will issue before it stops and waits for the next one -
		/// a safety net should the backlog never drain.
		/// </summary>
		public const int MaxBatchesPerRun = 200;

		/// <summary>
		/// The approval requests the purge should take off: a request older than the failed window
		/// that either resolved or has passed its TTL. The TTL comparison is what takes the stale
		/// Pending rows off the table.
		/// </summary>
		public static Expression<Func<EmailActionApprovalRequestEntity, bool>> ApprovalsDue(DateTime now, GuardedActionRetentionOptions options)
		{
			// Subtracting days from now means FailedDays = 30 at noon today gives a cutoff of noon
			// thirty days ago; CreatedDateUtc must be strictly earlier.
			DateTime cutoff = now.AddDays(-options.FailedDays);

			// The status codes compiled into a query.
			byte declined = 3;
			byte expired = 4;
			byte consumed = 5;

			// A Pending row is only due once both its age passes the cutoff and its TTL has run
			// out; one that is young but already expired stays.
			return r => r.CreatedDateUtc < cutoff
				&& (r.Status == declined || r.Status == expired || r.Status == consumed || r.ExpiresAtUtc <= now);
		}

		/// <summary>
		/// The executions the purge should take off: a Succeeded run (and an Expired one) against
		/// the long window, everything else - Failed, Reverted, or one still Started - against the
		/// short one.
		/// </summary>
		public static Expression<Func<GuardedActionExecutionEntity, bool>> ExecutionsDue(DateTime now, GuardedActionRetentionOptions options)
		{
			DateTime failedCutoff = now.AddDays(-options.FailedDays);
			DateTime succeededCutoff = now.AddDays(-options.SucceededDays);

			// The status codes compiled into a query - see ApprovalsDue.
			byte succeeded = 2;
			byte failed = 3;
			byte reverted = 4;
			byte expired = 5;
			byte started = 1;

			// && binds tighter than ||, so each status group is paired with its own cutoff without
			// extra parentheses.
			return e => (e.Status == succeeded || e.Status == expired) && e.CreatedDateUtc < succeededCutoff
				|| (e.Status == failed || e.Status == reverted || e.Status == started) && e.CreatedDateUtc < failedCutoff;
		}

		/// <summary>
		/// The SOC investigations the purge should take off: any investigation that has sat idle
		/// past the failed window, whatever its status.
		/// </summary>
		public static Expression<Func<SocIncidentInvestigationEntity, bool>> InvestigationsDue(DateTime now, GuardedActionRetentionOptions options)
		{
			DateTime cutoff = now.AddDays(-options.FailedDays);

			return i => i.UpdatedDateUtc < cutoff;
		}

		/// <summary>
		/// Removes everything due - approvals, executions and investigations - a batch at a time
		/// so a large backlog cannot hold the locks of a single huge delete.
		/// </summary>
		public static GuardedActionRetentionResult Purge(IDbContextFactory dbContextFactory, ITaskManager taskManager, DateTime now, GuardedActionRetentionOptions options)
		{
			GuardedActionRetentionResult result = new GuardedActionRetentionResult();

			// Each purge runs in its own contexts and stops on its own, so a cap hit in one still
			// lets the others run.
			PurgeApprovals(dbContextFactory, taskManager, now, options, result);
			PurgeExecutions(dbContextFactory, taskManager, now, options, result);
			PurgeInvestigations(dbContextFactory, now, options, result);

			return result;
		}

		private static void PurgeInvestigations(IDbContextFactory dbContextFactory, DateTime now, GuardedActionRetentionOptions options, GuardedActionRetentionResult result)
		{
			Expression<Func<SocIncidentInvestigationEntity, bool>> due = InvestigationsDue(now, options);

			for (int batch = 0; batch < MaxBatchesPerRun; batch++)
			{
				using (EnterpriseServerContext dbContext = dbContextFactory.Create())
				{
					// Only ids are loaded and ordered by Id, so each batch starts from the lowest
					// remaining due row and the next batch cannot repeat it.
					List<int> ids = dbContext.SocIncidentInvestigation.Where(due).OrderBy(i => i.Id).Select(i => i.Id).Take(options.BatchSize).ToList();

					if (ids.Count == 0)
					{
						return;
					}

					// Stub entities carrying just the key let EF issue the deletes without loading
					// the full rows.
					dbContext.SocIncidentInvestigation.RemoveRange(ids.Select(id => new SocIncidentInvestigationEntity { Id = id }));
					dbContext.SaveChanges();
					result.InvestigationsRemoved += ids.Count;

					// A short batch means the due set is drained, which saves one more empty
					// query.
					if (ids.Count < options.BatchSize)
					{
						return;
					}
				}
			}

			// Reached only when every batch came back full, so more rows may still be due.
			result.MoreDue = true;
		}

		private static void PurgeApprovals(IDbContextFactory dbContextFactory, ITaskManager taskManager, DateTime now, GuardedActionRetentionOptions options, GuardedActionRetentionResult result)
		{
			Expression<Func<EmailActionApprovalRequestEntity, bool>> due = ApprovalsDue(now, options);

			for (int batch = 0; batch < MaxBatchesPerRun; batch++)
			{
				using (EnterpriseServerContext dbContext = dbContextFactory.Create())
				{
					// Full rows are loaded here, unlike the other purges, so the delete is checked
					// against what was read and a concurrent change surfaces as
					// DbUpdateConcurrencyException.
					List<EmailActionApprovalRequestEntity> rows = dbContext.EmailActionApprovalRequest.Where(due).OrderBy(r => r.Id).Take(options.BatchSize).ToList();

					if (rows.Count == 0)
					{
						return;
					}

					dbContext.EmailActionApprovalRequest.RemoveRange(rows);

					try
					{
						dbContext.SaveChanges();
					}
					catch (Microsoft.EntityFrameworkCore.DbUpdateConcurrencyException)
					{
						// A row changed between the load and the delete - stop and leave the rest
						// for the next run.
						taskManager.WriteWarning("An approval request changed while it was being purged; the rest is left for the next run.");
						result.MoreDue = true;

						return;
					}

					// Counted only after a successful save, so a failed batch adds nothing to the
					// total.
					result.ApprovalsRemoved += rows.Count;

					if (rows.Count < options.BatchSize)
					{
						return;
					}
				}
			}

			result.MoreDue = true;
		}

		private static void PurgeExecutions(IDbContextFactory dbContextFactory, ITaskManager taskManager, DateTime now, GuardedActionRetentionOptions options, GuardedActionRetentionResult result)
		{
			Expression<Func<GuardedActionExecutionEntity, bool>> due = ExecutionsDue(now, options);

			for (int batch = 0; batch < MaxBatchesPerRun; batch++)
			{
				using (EnterpriseServerContext dbContext = dbContextFactory.Create())
				{
					// The anonymous projection runs in the query; the tuple conversion happens in
					// memory after ToList.
					List<(int Id, byte Status)> rows = dbContext.GuardedActionExecution.Where(due).OrderBy(e => e.Id).Select(e => new { e.Id, e.Status }).Take(options.BatchSize).ToList()
						.Select(r => (r.Id, r.Status)).ToList();

					if (rows.Count == 0)
					{
						return;
					}

					dbContext.GuardedActionExecution.RemoveRange(rows.Select(r => new GuardedActionExecutionEntity { Id = r.Id }));
					dbContext.SaveChanges();

					// Counts are grouped after SaveChanges, so ExecutionsRemoved holds only
					// deleted rows, keyed by status.
					foreach (global::System.Linq.IGrouping<GuardedActionExecutionStatus, (int Id, byte Status)> byStatus in rows.GroupBy(r => (GuardedActionExecutionStatus)r.Status))
					{
						result.ExecutionsRemoved[byStatus.Key] = result.ExecutionsRemoved.GetValueOrDefault(byStatus.Key) + byStatus.Count();
					}

					if (rows.Count < options.BatchSize)
					{
						return;
					}
				}
			}

			result.MoreDue = true;
		}
	}
}
