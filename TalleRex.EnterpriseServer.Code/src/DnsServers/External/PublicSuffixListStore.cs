using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External;

/// <summary>
/// The Public Suffix List, kept in the panel database.
/// </summary>
public sealed class PublicSuffixListStore : IPublicSuffixListStore
{
	private readonly IDbContextFactory _dbContextFactory;

	public PublicSuffixListStore(IDbContextFactory dbContextFactory)
	{
		_dbContextFactory = dbContextFactory;
	}

	/// <summary>
	/// Returns the stored list, or null when nothing has been stored or seeded.
	/// </summary>
	public StoredPublicSuffixList GetCurrent()
	{
		using var context = _dbContextFactory.Create();

		// The highest Id is taken as current, so a reader that lands between insert and delete
		// still sees the newer row.
		var entity = context.PublicSuffixList
			.AsNoTracking()
			.OrderByDescending(e => e.Id)
			.FirstOrDefault();

		return entity == null ? null! : new StoredPublicSuffixList
		{
			Content = entity.Content,
			Version = entity.ListVersion,
			Commit = entity.ListCommit,
			IcannRuleCount = entity.IcannRuleCount,
			PrivateRuleCount = entity.PrivateRuleCount,
			SourceUrl = entity.SourceUrl,
			IsEmbeddedSeed = entity.IsEmbeddedSeed,
			// Read back as unspecified; restore the Kind before it goes any
			// further, since the column is written as UTC.
			SyncedUtc = DateTime.SpecifyKind(entity.SyncedUtc, DateTimeKind.Utc),
			SyncedBy = entity.SyncedBy,
		};
	}

	/// <summary>
	/// Writes the list as the single stored row, replacing whatever is there.
	/// </summary>
	public void Replace(StoredPublicSuffixList list)
	{
		using var context = _dbContextFactory.Create();
		// Insert and delete share one transaction, so a failure part way leaves the old row in
		// place rather than no row.
		using var transaction = context.Database.BeginTransaction();

		var entity = new PublicSuffixListEntity
		{
			Content = list.Content,
			ListVersion = list.Version,
			ListCommit = list.Commit,
			IcannRuleCount = list.IcannRuleCount,
			PrivateRuleCount = list.PrivateRuleCount,
			SourceUrl = list.SourceUrl,
			IsEmbeddedSeed = list.IsEmbeddedSeed,
			SyncedUtc = list.SyncedUtc,
			SyncedBy = list.SyncedBy,
		};

		context.PublicSuffixList.Add(entity);
		// Saving before the delete assigns the new row's Id, which the delete needs in order to
		// spare it.
		context.SaveChanges();

		context.PublicSuffixList
			.Where(e => e.Id != entity.Id)
			.ExecuteDelete();

		transaction.Commit();
	}
}
