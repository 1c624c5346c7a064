using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;

using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.Providers.Base.Intune;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Code.Mapper
{
	
	public static partial class EsMapper
	{
		[GeneratedCode("Riok.Mapperly", "4.3.1.0")]
		private static void UpdateUserRolesEntityCore(UserRoleDefinition source, UserRolesEntity dest)
		{
			bool flag = source == null || dest == null;
			if (!flag)
			{
				dest.Id = source.Id;
				bool flag2 = source.Name != null;
				if (flag2)
				{
					dest.Name = source.Name;
				}
				dest.JobTitle = source.JobTitle;
				dest.Department = source.Department;
				dest.LocationId = source.LocationId;
				dest.ServiceLevelId = source.ServiceLevelId;
				dest.IsVip = source.IsVip;
				dest.SendPasswordRequestToEmail = source.SendPasswordRequestToEmail;
				dest.SendPasswordRequestToMobile = source.SendPasswordRequestToMobile;
				dest.PasswordNeverExpired = source.PasswordNeverExpired;
				dest.UserMustChangePassword = source.UserMustChangePassword;
				dest.SavePassword = source.SavePassword;
				dest.ExcludeFromInactivityReport = source.ExcludeFromInactivityReport;
				dest.ExcludeFromMailchimpSyncing = source.ExcludeFromMailchimpSyncing;
				dest.NewAzureAdUser = source.NewAzureAdUser;
				dest.ExcludeFromMfaCompliance = source.ExcludeFromMfaCompliance;
				dest.ExcludeFromMailboxLogonBlocking = source.ExcludeFromMailboxLogonBlocking;
				dest.MailboxType = source.MailboxType;
				dest.DeclaimerId = source.DeclaimerId;
				dest.EmailSignatureId = source.EmailSignatureId;
				dest.ReplySignatureId = source.ReplySignatureId;
				dest.BlockLocalSignatures = source.BlockLocalSignatures;
				dest.DeviceProfileOverride = source.DeviceProfileOverride;
				dest.AutoRenewPassword = source.AutoRenewPassword;
				dest.AllowOrgSelfService = source.AllowOrgSelfService;
			}
		}

		private static void ApplyUserRolesEntity(UserRoleDefinition source, UserRolesEntity dest, bool inPlace)
		{
			bool flag = inPlace && source.Name == null;
			if (flag)
			{
				dest.Name = null;
			}
			{
				UserRoleDefinition src = source;
				Action<ICollection<UserRoleGroupsEntity>> setter = delegate (ICollection<UserRoleGroupsEntity> v)
				{
					dest.UserRoleGroups = v;
				};
				string[] array = src.SecurityGroups ?? Array.Empty<string>();
				Assign<ICollection<UserRoleGroupsEntity>>(inPlace, dest.UserRoleGroups, setter, (from g in array
				select new UserRoleGroupsEntity
				{
					Name = g,
					UserRoleId = src.Id
				}).ToList<UserRoleGroupsEntity>());
			}
			{
				UserRoleDefinition src = source;
				Action<ICollection<UserRoleMicrosoft365GroupsEntity>> setter = delegate (ICollection<UserRoleMicrosoft365GroupsEntity> v)
				{
					dest.UserRoleMicrosoft365Groups = v;
				};
				string[] array = src.Microsoft365Groups ?? Array.Empty<string>();
				Assign<ICollection<UserRoleMicrosoft365GroupsEntity>>(inPlace, dest.UserRoleMicrosoft365Groups, setter, (from g in array
				select new UserRoleMicrosoft365GroupsEntity
				{
					MailNickname = g,
					UserRoleId = src.Id
				}).ToList<UserRoleMicrosoft365GroupsEntity>());
			}
			{
				UserRoleDefinition src = source;
				Action<ICollection<UserRoleDListsEntity>> setter = delegate (ICollection<UserRoleDListsEntity> v)
				{
					dest.UserRoleDLists = v;
				};
				string[] array = src.DistributionLists ?? Array.Empty<string>();
				Assign<ICollection<UserRoleDListsEntity>>(inPlace, dest.UserRoleDLists, setter, (from d in array
				select new UserRoleDListsEntity
				{
					Name = d,
					UserRoleId = src.Id
				}).ToList<UserRoleDListsEntity>());
			}
			{
				UserRoleDefinition src = source;
				Action<ICollection<UserRoleRdsCollectionsEntity>> setter = delegate (ICollection<UserRoleRdsCollectionsEntity> v)
				{
					dest.UserRoleRdsCollections = v;
				};
				int[] array = src.RdsCollectionIds ?? Array.Empty<int>();
				Assign<ICollection<UserRoleRdsCollectionsEntity>>(inPlace, dest.UserRoleRdsCollections, setter, (from r in array
				select new UserRoleRdsCollectionsEntity
				{
					RdsCollectionId = r,
					UserRoleId = src.Id
				}).ToList<UserRoleRdsCollectionsEntity>());
			}
			{
				UserRoleDefinition src = source;
				Action<ICollection<UserRoleShareFoldersEntity>> setter = delegate (ICollection<UserRoleShareFoldersEntity> v)
				{
					dest.UserRoleShareFolders = v;
				};
				string[] array = src.SharedFolders ?? Array.Empty<string>();
				Assign<ICollection<UserRoleShareFoldersEntity>>(inPlace, dest.UserRoleShareFolders, setter, (from s in array
				select new UserRoleShareFoldersEntity
				{
					ShareFolder = s,
					AccessType = (src.SharedFoldersPermission ?? string.Empty),
					UserRoleId = src.Id
				}).ToList<UserRoleShareFoldersEntity>());
			}
			{
				UserRoleDefinition src = source;
				Action<ICollection<UserRoleLicensesEntity>> setter = delegate (ICollection<UserRoleLicensesEntity> v)
				{
					dest.UserRoleLicenses = v;
				};
				string[] array = src.LicensesOffers ?? Array.Empty<string>();
				Assign<ICollection<UserRoleLicensesEntity>>(inPlace, dest.UserRoleLicenses, setter, (from s in array
				select new UserRoleLicensesEntity
				{
					OfferId = s,
					UserRoleId = src.Id
				}).ToList<UserRoleLicensesEntity>());
			}
			{
				UserRoleDefinition src = source;
				Action<ICollection<UserRoleSharePointPermissionsEntity>> setter = delegate (ICollection<UserRoleSharePointPermissionsEntity> v)
				{
					dest.UserRoleSharePointPermissions = v;
				};
				IEnumerable<SiteListPermission> array = src.SiteListPermissions ?? new List<SiteListPermission>();
				Assign<ICollection<UserRoleSharePointPermissionsEntity>>(inPlace, dest.UserRoleSharePointPermissions, setter, (from s in array
				select new UserRoleSharePointPermissionsEntity
				{
					SiteListId = ((SiteList)s.SiteList).Id.ToString(),
					SiteUrl = s.SiteList.SiteUrl,
					Permission = (int)s.Permission,
					UserRoleId = src.Id,
					Name = ((SiteList)s.SiteList).Name
				}).ToList<UserRoleSharePointPermissionsEntity>());
			}
			{
				UserRoleDefinition src = source;
				Action<ICollection<UserRoleIntuneAppsOrgsEntity>> setter = delegate (ICollection<UserRoleIntuneAppsOrgsEntity> v)
				{
					dest.UserRoleIntuneAppsOrgs = v;
				};
				int[] array = src.IntuneOrgApps ?? Array.Empty<int>();
				Assign<ICollection<UserRoleIntuneAppsOrgsEntity>>(inPlace, dest.UserRoleIntuneAppsOrgs, setter, (from a in array
				select new UserRoleIntuneAppsOrgsEntity
				{
					IntuneAppOrgId = a,
					UserRoleId = src.Id
				}).ToList<UserRoleIntuneAppsOrgsEntity>());
			}
			{
				UserRoleDefinition src = source;
				Action<ICollection<UserRoleFullAccessUsersEntity>> setter = delegate (ICollection<UserRoleFullAccessUsersEntity> v)
				{
					dest.UserRoleFullAccessUsers = v;
				};
				string[] array = src.FullAccessUsers ?? Array.Empty<string>();
				Assign<ICollection<UserRoleFullAccessUsersEntity>>(inPlace, dest.UserRoleFullAccessUsers, setter, (from u in array
				select new UserRoleFullAccessUsersEntity
				{
					AccountName = u,
					UserRoleId = src.Id
				}).ToList<UserRoleFullAccessUsersEntity>());
			}
			{
				UserRoleDefinition src = source;
				Action<ICollection<UserRoleSendAsUsersEntity>> setter = delegate (ICollection<UserRoleSendAsUsersEntity> v)
				{
					dest.UserRoleSendAsUsers = v;
				};
				string[] array = src.SendAsUsers ?? Array.Empty<string>();
				Assign<ICollection<UserRoleSendAsUsersEntity>>(inPlace, dest.UserRoleSendAsUsers, setter, (from u in array
				select new UserRoleSendAsUsersEntity
				{
					AccountName = u,
					UserRoleId = src.Id
				}).ToList<UserRoleSendAsUsersEntity>());
			}
			{
				UserRoleDefinition src = source;
				Action<ICollection<UserRoleSendOnBehalfUsersEntity>> setter = delegate (ICollection<UserRoleSendOnBehalfUsersEntity> v)
				{
					dest.UserRoleSendOnBehalfUsers = v;
				};
				string[] array = src.SendOnBehalfUsers ?? Array.Empty<string>();
				Assign<ICollection<UserRoleSendOnBehalfUsersEntity>>(inPlace, dest.UserRoleSendOnBehalfUsers, setter, (from u in array
				select new UserRoleSendOnBehalfUsersEntity
				{
					AccountName = u,
					UserRoleId = src.Id
				}).ToList<UserRoleSendOnBehalfUsersEntity>());
			}
		}

		[GeneratedCode("Riok.Mapperly", "4.3.1.0")]
		[return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
		private static UserRoleAssignmentInfo ToUserRoleAssignmentInfoCore(UserRoleAssignmentsEntity source)
		{
			return (source == null) ? null : new UserRoleAssignmentInfo
			{
				UserRoleId = source.UserRoleId,
				AssignedDate = source.AssignedDate,
				AssignedBy = source.AssignedByName,
				AssignedByUserId = source.AssignedByUserId,
				SourceDetail = source.SourceDetail
			};
		}

		public static UserRoleAssignmentInfo ToUserRoleAssignmentInfo(UserRoleAssignmentsEntity source)
		{
			bool flag = source == null;
			UserRoleAssignmentInfo result;
			if (flag)
			{
				result = null;
			}
			else
			{
				UserRoleAssignmentInfo userRoleAssignmentInfo = EsMapper.ToUserRoleAssignmentInfoCore(source);
				userRoleAssignmentInfo.UserRoleName = ((source.UserRole != null) ? source.UserRole.Name : null);
				UserRoleAssignmentsEntity userRoleAssignmentsEntity = source;
				userRoleAssignmentInfo.Source = UserRoleAssignmentSources.OrLegacy(userRoleAssignmentsEntity.Source);
				result = userRoleAssignmentInfo;
			}
			return result;
		}

		[GeneratedCode("Riok.Mapperly", "4.3.1.0")]
		[return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
		public static UserRoleAssignmentHistoryEntry ToUserRoleAssignmentHistoryEntry(UserRoleAssignmentHistoryEntity source)
		{
			return (source == null) ? null : new UserRoleAssignmentHistoryEntry
			{
				Id = source.Id,
				AccountId = source.AccountId,
				AccountDisplayName = source.AccountDisplayName,
				UserRoleId = source.UserRoleId,
				UserRoleName = source.UserRoleName,
				Action = source.Action,
				Source = source.Source,
				SourceDetail = source.SourceDetail,
				ByUserId = source.ByUserId,
				ByName = source.ByName,
				Date = source.Date
			};
		}

		[GeneratedCode("Riok.Mapperly", "4.3.1.0")]
		[return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
		private static IntuneAppsEntity ToIntuneAppsEntityCore(IntuneApp source)
		{
			bool flag = source == null;
			IntuneAppsEntity result;
			if (flag)
			{
				result = null;
			}
			else
			{
				IntuneAppsEntity intuneAppsEntity = new IntuneAppsEntity();
				intuneAppsEntity.Id = source.Id;
				bool flag2 = source.Name != null;
				if (flag2)
				{
					intuneAppsEntity.Name = source.Name;
				}
				intuneAppsEntity.OrgItemId = source.OrgItemId;
				intuneAppsEntity.Os = (int)source.Os;
				intuneAppsEntity.Type = (int)source.Type;
				bool flag3 = source.Description != null;
				if (flag3)
				{
					intuneAppsEntity.Description = source.Description;
				}
				bool flag4 = source.Publisher != null;
				if (flag4)
				{
					intuneAppsEntity.Publisher = source.Publisher;
				}
				intuneAppsEntity.IsFeatured = source.IsFeatured;
				intuneAppsEntity.InformationUrl = source.InformationUrl;
				intuneAppsEntity.PrivacyInformationUrl = source.PrivacyInformationUrl;
				intuneAppsEntity.Developer = source.Developer;
				intuneAppsEntity.Owner = source.Owner;
				intuneAppsEntity.Notes = source.Notes;
				intuneAppsEntity.IsDeleted = source.IsDeleted;
				intuneAppsEntity.LastUpdated = source.LastUpdated;
				intuneAppsEntity.LogoUrl = source.LogoUrl;
				result = intuneAppsEntity;
			}
			return result;
		}

		public static IntuneAppsEntity ToIntuneAppsEntity(this IntuneApp source)
		{
			bool flag = source == null;
			IntuneAppsEntity result;
			if (flag)
			{
				result = null;
			}
			else
			{
				IntuneAppsEntity intuneAppsEntity = EsMapper.ToIntuneAppsEntityCore(source);
				EsMapper.ApplyIntuneAppsEntity(source, intuneAppsEntity, false);
				result = intuneAppsEntity;
			}
			return result;
		}

		public static void UpdateIntuneAppsEntity(IntuneApp source, IntuneAppsEntity dest)
		{
			EsMapper.UpdateIntuneAppsEntityCore(source, dest);
			EsMapper.ApplyIntuneAppsEntity(source, dest, true);
		}

		[GeneratedCode("Riok.Mapperly", "4.3.1.0")]
		private static void UpdateIntuneAppsEntityCore(IntuneApp source, IntuneAppsEntity dest)
		{
			bool flag = source == null || dest == null;
			if (!flag)
			{
				dest.Id = source.Id;
				bool flag2 = source.Name != null;
				if (flag2)
				{
					dest.Name = source.Name;
				}
				dest.OrgItemId = source.OrgItemId;
				dest.Os = (int)source.Os;
				dest.Type = (int)source.Type;
				bool flag3 = source.Description != null;
				if (flag3)
				{
					dest.Description = source.Description;
				}
				bool flag4 = source.Publisher != null;
				if (flag4)
				{
					dest.Publisher = source.Publisher;
				}
				dest.IsFeatured = source.IsFeatured;
				dest.InformationUrl = source.InformationUrl;
				dest.PrivacyInformationUrl = source.PrivacyInformationUrl;
				dest.Developer = source.Developer;
				dest.Owner = source.Owner;
				dest.Notes = source.Notes;
				dest.IsDeleted = source.IsDeleted;
				dest.LastUpdated = source.LastUpdated;
				dest.LogoUrl = source.LogoUrl;
			}
		}

		private static void ApplyIntuneAppsEntity(IntuneApp source, IntuneAppsEntity dest, bool inPlace)
		{
			bool flag = inPlace && source.Name == null;
			if (flag)
			{
				dest.Name = null;
			}
			bool flag2 = inPlace && source.Description == null;
			if (flag2)
			{
				dest.Description = null;
			}
			bool flag3 = inPlace && source.Publisher == null;
			if (flag3)
			{
				dest.Publisher = null;
			}
			IntuneApp src = source;
			Assign<string>(inPlace, dest.Config, delegate (string v)
			{
				dest.Config = v;
			}, global::Newtonsoft.Json.JsonConvert.SerializeObject(src.Config));
		}

		[GeneratedCode("Riok.Mapperly", "4.3.1.0")]
		[return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
		private static IntuneApp ToIntuneAppCore(IntuneAppsEntity source)
		{
			bool flag = source == null;
			IntuneApp result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = new IntuneApp
				{
					Id = source.Id,
					Name = source.Name,
					OrgItemId = source.OrgItemId,
					Os = (Providers.Base.Intune.Base.IntuneAppOs)source.Os,
					Type = (Providers.Base.Intune.Base.IntuneAppType)source.Type,
					Description = source.Description,
					Publisher = source.Publisher,
					IsFeatured = ToBool(source.IsFeatured),
					InformationUrl = source.InformationUrl,
					PrivacyInformationUrl = source.PrivacyInformationUrl,
					Developer = source.Developer,
					Owner = source.Owner,
					Notes = source.Notes,
					LogoUrl = source.LogoUrl,
					IsDeleted = source.IsDeleted,
					LastUpdated = source.LastUpdated
				};
			}
			return result;
		}

		public static IntuneApp ToIntuneApp(this IntuneAppsEntity source)
		{
			bool flag = source == null;
			IntuneApp result;
			if (flag)
			{
				result = null;
			}
			else
			{
				IntuneApp intuneApp = EsMapper.ToIntuneAppCore(source);
				IntuneAppsEntity intuneAppsEntity = source;
				intuneApp.Config = new IntuneAppExecutorFactory(false).Create(intuneAppsEntity).DbConfig;
				result = intuneApp;
			}
			return result;
		}

		[GeneratedCode("Riok.Mapperly", "4.3.1.0")]
		[return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
		public static IntuneAppInfo ToIntuneAppInfo(IntuneApp source)
		{
			return (source == null) ? null : new IntuneAppInfo
			{
				Os = source.Os,
				Type = source.Type,
				Name = source.Name,
				Description = source.Description,
				Publisher = source.Publisher,
				IsFeatured = source.IsFeatured,
				InformationUrl = source.InformationUrl,
				PrivacyInformationUrl = source.PrivacyInformationUrl,
				Developer = source.Developer,
				Owner = source.Owner,
				Notes = source.Notes
			};
		}

		[GeneratedCode("Riok.Mapperly", "4.3.1.0")]
		[return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
		public static IntuneApp ToIntuneApp(IntuneAppInfo source)
		{
			return (source == null) ? null : new IntuneApp
			{
				Name = source.Name,
				Os = source.Os,
				Type = source.Type,
				Description = source.Description,
				Publisher = source.Publisher,
				IsFeatured = source.IsFeatured,
				InformationUrl = source.InformationUrl,
				PrivacyInformationUrl = source.PrivacyInformationUrl,
				Developer = source.Developer,
				Owner = source.Owner,
				Notes = source.Notes
			};
		}

		[GeneratedCode("Riok.Mapperly", "4.3.1.0")]
		[return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
		public static IntuneAppOrg ToIntuneAppOrg(this IntuneAppsOrgsEntity source)
		{
			return (source == null) ? null : new IntuneAppOrg
			{
				Id = source.Id,
				OrgItemId = source.OrgItemId,
				IntuneAppId = source.IntuneAppId,
				AppId = source.AppId,
				AssignedGroupId = source.AssignedGroupId,
				CompanyPortalGroupId = source.CompanyPortalGroupId,
				LastUpdated = source.LastUpdated
			};
		}

		[GeneratedCode("Riok.Mapperly", "4.3.1.0")]
		[return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
		public static IntuneAppsOrgsEntity ToIntuneAppsOrgsEntity(IntuneAppOrg source)
		{
			return (source == null) ? null : new IntuneAppsOrgsEntity
			{
				Id = source.Id,
				OrgItemId = source.OrgItemId,
				IntuneAppId = source.IntuneAppId,
				AppId = source.AppId,
				AssignedGroupId = source.AssignedGroupId,
				LastUpdated = source.LastUpdated,
				CompanyPortalGroupId = source.CompanyPortalGroupId
			};
		}
	}
}
