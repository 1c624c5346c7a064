using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Mapper
{
    public static partial class EsMapper
    {
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
        private static global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.SchedulingGroupsEntity ToSchedulingGroupsEntityCore(global::TalleRex.EnterpriseServer.Base.SchedulingGroups.SchedulingGroupExt source)
        {
            if (source == null)
            {
                return null!;
            }
            var target = new global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.SchedulingGroupsEntity();
            target.SchedulingGroupId = source.SchedulingGroupId;
            if (source.Name != null)
            {
                target.Name = source.Name;
            }

            target.UseAllBoards = source.UseAllBoards;
            target.MaxNumberOfLunchesAtOneTime = source.MaxNumberOfLunchesAtOneTime;
            target.Description = source.Description;
            target.PreferSameOwnerForContactTickets = source.PreferSameOwnerForContactTickets;
            target.RouteAll = source.RouteAll;
            target.ResolutionNoteIfClosed = source.ResolutionNoteIfClosed;
            target.SchedulingStatus = source.SchedulingStatus;
            target.ImmediateWorkStatus = source.ImmediateWorkStatus;
            target.AssignOwner = source.AssignOwner;
            target.ScheduleOnCalendar = source.ScheduleOnCalendar;
            target.SendMessageToAffectedTechs = source.SendMessageToAffectedTechs;
            target.AddInternalNoteToTicket = source.AddInternalNoteToTicket;
            target.SendToSocProcessor = source.SendToSocProcessor;
            target.RunDeviceDiagnostics = source.RunDeviceDiagnostics;
            target.DeviceDiagnosticsLevel = (int)source.DeviceDiagnosticsLevel;
            target.SendNotificationToTeamsChat = source.SendNotificationToTeamsChat;
            target.TeamsChatConversationId = source.TeamsChatConversationId;
            target.SendTeamsMessageToAffectedTechsByImmediateWorkPriority = source.SendTeamsMessageToAffectedTechsByImmediateWorkPriority;
            target.SendTeamsMessageToAffectedTechsBySchedulingPriority = source.SendTeamsMessageToAffectedTechsBySchedulingPriority;
            target.ScheduleOwnerOnly = source.ScheduleOwnerOnly;
            target.ProcessTheFollowingStatuses = source.ProcessTheFollowingStatuses;
            target.IsSubgroup = source.IsSubgroup;
            target.DefaultSubgroupId = source.DefaultSubgroupId;
            target.SubgroupForSchedulingPriorityId = source.SubgroupForSchedulingPriorityId;
            target.SubgroupForImmediateWorkPriorityId = source.SubgroupForImmediateWorkPriorityId;
            target.SubgroupForAfterHours = source.SubgroupForAfterHours;
            target.AddAsResource = source.AddAsResource;
            target.DefaultAfterHoursSubgroup = source.DefaultAfterHoursSubgroup;
            target.AssignOwnerIfExists = source.AssignOwnerIfExists;
            target.BufferTimeBetweenAppointmentsInMinutes = source.BufferTimeBetweenAppointmentsInMinutes;
            target.AppointmentSlotSizeInMinutes = source.AppointmentSlotSizeInMinutes;
            target.MaxDaysToSchedule = source.MaxDaysToSchedule;
            target.MinimumSkillMatchScore = source.MinimumSkillMatchScore;
            target.SkillBasedScheduling = source.SkillBasedScheduling;
            target.AssignOwnerMustCheckIn = source.AssignOwnerMustCheckIn;
            target.AssignOwnerSubgroup = source.AssignOwnerSubgroup;
            target.LunchIntervalInMinutes = source.LunchIntervalInMinutes;
            target.LunchDurationInMinutes = source.LunchDurationInMinutes;
            target.SubgroupForNoSkillMatch = source.SubgroupForNoSkillMatch;
            target.AddSchedulingNoteToExternalNotes = source.AddSchedulingNoteToExternalNotes;
            target.IncludeReschedulingLinkInNote = source.IncludeReschedulingLinkInNote;
            target.ReschedulingMessage = source.ReschedulingMessage;
            target.AssignOwnerWithinBusinessHours = source.AssignOwnerWithinBusinessHours;
            target.SkillBasedOwnerAssignment = source.SkillBasedOwnerAssignment;
            target.SkillsetFallbackSubgroupId = source.SkillsetFallbackSubgroupId;
            target.MaxAppointmentsPerDayPercent = source.MaxAppointmentsPerDayPercent;
            return target;
        }

        public static global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.SchedulingGroupsEntity? ToSchedulingGroupsEntity(global::TalleRex.EnterpriseServer.Base.SchedulingGroups.SchedulingGroupExt? source)
        {
            if (source == null)
            {
                return null;
            }
            var destination = ToSchedulingGroupsEntityCore(source);
            ApplySchedulingGroupsEntity(source, destination, false);
            return destination;
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        private static void UpdateSchedulingGroupsEntityCore(global::TalleRex.EnterpriseServer.Base.SchedulingGroups.SchedulingGroupExt source, global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.SchedulingGroupsEntity dest)
        {
            if (source == null || dest == null)
            {
                return;
            }

            dest.SchedulingGroupId = source.SchedulingGroupId;
            if (source.Name != null)
            {
                dest.Name = source.Name;
            }

            dest.UseAllBoards = source.UseAllBoards;
            dest.MaxNumberOfLunchesAtOneTime = source.MaxNumberOfLunchesAtOneTime;
            dest.Description = source.Description;
            dest.PreferSameOwnerForContactTickets = source.PreferSameOwnerForContactTickets;
            dest.RouteAll = source.RouteAll;
            dest.ResolutionNoteIfClosed = source.ResolutionNoteIfClosed;
            dest.SchedulingStatus = source.SchedulingStatus;
            dest.ImmediateWorkStatus = source.ImmediateWorkStatus;
            dest.AssignOwner = source.AssignOwner;
            dest.ScheduleOnCalendar = source.ScheduleOnCalendar;
            dest.SendMessageToAffectedTechs = source.SendMessageToAffectedTechs;
            dest.AddInternalNoteToTicket = source.AddInternalNoteToTicket;
            dest.SendToSocProcessor = source.SendToSocProcessor;
            dest.RunDeviceDiagnostics = source.RunDeviceDiagnostics;
            dest.DeviceDiagnosticsLevel = (int)source.DeviceDiagnosticsLevel;
            dest.SendNotificationToTeamsChat = source.SendNotificationToTeamsChat;
            dest.TeamsChatConversationId = source.TeamsChatConversationId;
            dest.SendTeamsMessageToAffectedTechsByImmediateWorkPriority = source.SendTeamsMessageToAffectedTechsByImmediateWorkPriority;
            dest.SendTeamsMessageToAffectedTechsBySchedulingPriority = source.SendTeamsMessageToAffectedTechsBySchedulingPriority;
            dest.ScheduleOwnerOnly = source.ScheduleOwnerOnly;
            dest.ProcessTheFollowingStatuses = source.ProcessTheFollowingStatuses;
            dest.IsSubgroup = source.IsSubgroup;
            dest.DefaultSubgroupId = source.DefaultSubgroupId;
            dest.SubgroupForSchedulingPriorityId = source.SubgroupForSchedulingPriorityId;
            dest.SubgroupForImmediateWorkPriorityId = source.SubgroupForImmediateWorkPriorityId;
            dest.SubgroupForAfterHours = source.SubgroupForAfterHours;
            dest.AddAsResource = source.AddAsResource;
            dest.DefaultAfterHoursSubgroup = source.DefaultAfterHoursSubgroup;
            dest.AssignOwnerIfExists = source.AssignOwnerIfExists;
            dest.BufferTimeBetweenAppointmentsInMinutes = source.BufferTimeBetweenAppointmentsInMinutes;
            dest.AppointmentSlotSizeInMinutes = source.AppointmentSlotSizeInMinutes;
            dest.MaxDaysToSchedule = source.MaxDaysToSchedule;
            dest.MinimumSkillMatchScore = source.MinimumSkillMatchScore;
            dest.SkillBasedScheduling = source.SkillBasedScheduling;
            dest.AssignOwnerMustCheckIn = source.AssignOwnerMustCheckIn;
            dest.AssignOwnerSubgroup = source.AssignOwnerSubgroup;
            dest.LunchIntervalInMinutes = source.LunchIntervalInMinutes;
            dest.LunchDurationInMinutes = source.LunchDurationInMinutes;
            dest.SubgroupForNoSkillMatch = source.SubgroupForNoSkillMatch;
            dest.AddSchedulingNoteToExternalNotes = source.AddSchedulingNoteToExternalNotes;
            dest.IncludeReschedulingLinkInNote = source.IncludeReschedulingLinkInNote;
            dest.ReschedulingMessage = source.ReschedulingMessage;
            dest.AssignOwnerWithinBusinessHours = source.AssignOwnerWithinBusinessHours;
            dest.SkillBasedOwnerAssignment = source.SkillBasedOwnerAssignment;
            dest.SkillsetFallbackSubgroupId = source.SkillsetFallbackSubgroupId;
            dest.MaxAppointmentsPerDayPercent = source.MaxAppointmentsPerDayPercent;
        }

        public static void UpdateSchedulingGroupsEntity(global::TalleRex.EnterpriseServer.Base.SchedulingGroups.SchedulingGroupExt source, global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.SchedulingGroupsEntity dest)
        {
            UpdateSchedulingGroupsEntityCore(source, dest);
            ApplySchedulingGroupsEntity(source, dest, true);
        }

        private static void ApplySchedulingGroupsEntity(
            global::TalleRex.EnterpriseServer.Base.SchedulingGroups.SchedulingGroupExt source,
            global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.SchedulingGroupsEntity dest,
            bool inPlace)
        {
            if (inPlace && source.Name == null)
            {
                dest.Name = null;
            }

            Assign(inPlace, dest.Type, v => dest.Type = v, (int)source.Type);
            Assign(inPlace, dest.ConnectWiseBoardIds, v => dest.ConnectWiseBoardIds = v, ConvertListToCommaString(source.ConnectWiseBoardsIds));
            Assign(inPlace, dest.NotificationPeerIds, v => dest.NotificationPeerIds = v, ConvertListToCommaString(source.NotificationPeerIds));
            Assign(inPlace, dest.RestrictedConnectWiseBoardsIds, v => dest.RestrictedConnectWiseBoardsIds = v, ConvertListToCommaString(source.RestrictedConnectWiseBoardsIds));
            Assign(inPlace, dest.ConnectWiseMembersData, v => dest.ConnectWiseMembersData = v, SerializeIfNotNull(source.SchedulingGroupMembers));
            Assign(inPlace, dest.GroupTasks, v => dest.GroupTasks = v, SerializeIfNotNull(source.GroupTasks));
            Assign(inPlace, dest.TestModeActions, v => dest.TestModeActions = v, ConvertStringListToCommaString(source.TestModeActions));
            Assign(inPlace, dest.SchedulingPriorities, v => dest.SchedulingPriorities = v, source.SchedulingPriorities == null ? null : ConvertListToCommaString(source.SchedulingPriorities.Select(p => (int)p)));
            Assign(inPlace, dest.ImmediateWorkPriorities, v => dest.ImmediateWorkPriorities = v, source.ImmediateWorkPriorities == null ? null : ConvertListToCommaString(source.ImmediateWorkPriorities.Select(p => (int)p)));
            Assign(inPlace, dest.LunchRangeStartTime, v => dest.LunchRangeStartTime = v, source.LunchRangeStartTime?.TimeOfDay);
            Assign(inPlace, dest.LunchRangeEndTime, v => dest.LunchRangeEndTime = v, source.LunchRangeEndTime?.TimeOfDay);
        }

        private static string? ConvertListToCommaString(global::System.Collections.Generic.IEnumerable<int>? list)
        {
            if (list == null)
            {
                return null;
            }

            return string.Join(",", list);
        }

        private static string? SerializeIfNotNull<T>(T? obj)
        {
            if (obj == null)
            {
                return null;
            }

            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }

        private static global::System.Collections.Generic.List<int> ParseCsvToIntList(string csv)
        {
            if (string.IsNullOrWhiteSpace(csv))
            {
                return new global::System.Collections.Generic.List<int>();
            }
            return csv.Split(',', global::System.StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        }

        private static string? ConvertStringListToCommaString(global::System.Collections.Generic.IEnumerable<string>? list)
        {
            if (list == null)
            {
                return null;
            }

            return string.Join(",", list);
        }

        private static global::System.Collections.Generic.List<string> ParseCsvToStringList(string csv)
        {
            if (string.IsNullOrWhiteSpace(csv))
            {
                return new global::System.Collections.Generic.List<string>();
            }
            return csv.Split(',', global::System.StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim())
                .ToList();
        }

        private static T DeserializeOrDefault<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return global::System.Activator.CreateInstance<T>();
            }
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json)!;
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
        public static global::TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem? ToTaggedItem(this global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TaggedItemsEntity? source)
        {
            if (source == null)
            {
                return null;
            }

            return new global::TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem()
            {
                Id = source.ID,
                UserId = source.UserId,
                TagType = (global::TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType)source.TagType,
                TagTypeId = source.TagTypeId,
                LinkedItemType = (global::TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType)source.LinkedItemType,
                LinkedItemId = source.LinkedItemId,
                CreatedDate = source.CreatedDate,
                TagTypeName = source.TagTypeName
            };
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
        public static global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TaggedItemsEntity? ToTaggedItemsEntity(global::TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem? source)
        {
            if (source == null)
            {
                return null;
            }

            return new global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TaggedItemsEntity()
            {
                ID = source.Id,
                UserId = source.UserId,
                TagType = (int)source.TagType,
                TagTypeId = source.TagTypeId,
                LinkedItemType = (int)source.LinkedItemType,
                LinkedItemId = source.LinkedItemId,
                CreatedDate = source.CreatedDate,
                TagTypeName = source.TagTypeName
            };
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
        public static global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.CallerIdPolicy? ToCallerIdPolicy(global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsCallerIdPoliciesEntity? source)
        {
            if (source == null)
            {
                return null;
            }

            return new global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.CallerIdPolicy()
            {
                Id = source.Id,
                BlockIncomingPstnCallerID = source.BlockIncomingPstnCallerID,
                EnableUserOverride = source.EnableUserOverride,
                CallingIDSubstitute = (global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.CallingIDSubstituteType)source.CallingIDSubstitute,
                ServiceNumber = source.ServiceNumber,
                TeamsUserPlanId = source.TeamsUserPlanId,
                UseDefault = source.UseDefault
            };
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
        public static global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsCallerIdPoliciesEntity? ToTeamsCallerIdPoliciesEntity(global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.CallerIdPolicy? source)
        {
            if (source == null)
            {
                return null;
            }

            return new global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsCallerIdPoliciesEntity()
            {
                Id = source.Id,
                BlockIncomingPstnCallerID = source.BlockIncomingPstnCallerID,
                EnableUserOverride = source.EnableUserOverride,
                CallingIDSubstitute = (int)source.CallingIDSubstitute,
                ServiceNumber = source.ServiceNumber,
                TeamsUserPlanId = source.TeamsUserPlanId,
                UseDefault = source.UseDefault
            };
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
        public static global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.CallingPolicy? ToCallingPolicy(global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsCallingPoliciesEntity? source)
        {
            if (source == null)
            {
                return null;
            }

            return new global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.CallingPolicy()
            {
                Id = source.Id,
                AllowPrivateCalling = source.AllowPrivateCalling,
                AllowCallForwardingToUser = source.AllowCallForwardingToUser,
                AllowCallForwardingToPhone = source.AllowCallForwardingToPhone,
                AllowVoicemail = source.AllowVoicemail,
                AllowCallGroups = source.AllowCallGroups,
                AllowDelegation = source.AllowDelegation,
                PreventTollBypass = source.PreventTollBypass,
                BusyOnBusyEnabledType = source.BusyOnBusyEnabledType,
                AllowWebPSTNCalling = source.AllowWebPSTNCalling,
                TeamsUserPlanId = source.TeamsUserPlanId,
                UseDefault = source.UseDefault
            };
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
        public static global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsCallingPoliciesEntity? ToTeamsCallingPoliciesEntity(global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.CallingPolicy? source)
        {
            if (source == null)
            {
                return null;
            }

            var sourceAllowVoicemail = source.AllowVoicemail;
            var sourceBusyOnBusyEnabledType = source.BusyOnBusyEnabledType;
            var target = new global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsCallingPoliciesEntity()
            {
                Id = source.Id,
                AllowPrivateCalling = source.AllowPrivateCalling,
                AllowCallForwardingToUser = source.AllowCallForwardingToUser,
                AllowCallForwardingToPhone = source.AllowCallForwardingToPhone
            };
            if (sourceAllowVoicemail != null)
            {
                target.AllowVoicemail = sourceAllowVoicemail;
            }

            target.AllowCallGroups = source.AllowCallGroups;
            target.AllowDelegation = source.AllowDelegation;
            target.PreventTollBypass = source.PreventTollBypass;
            if (sourceBusyOnBusyEnabledType != null)
            {
                target.BusyOnBusyEnabledType = sourceBusyOnBusyEnabledType;
            }

            target.AllowWebPSTNCalling = source.AllowWebPSTNCalling;
            target.TeamsUserPlanId = source.TeamsUserPlanId;
            target.UseDefault = source.UseDefault;
            return target;
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
        public static global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.CallParkPolicy? ToCallParkPolicy(global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsCallParkPoliciesEntity? source)
        {
            if (source == null)
            {
                return null;
            }

            return new global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.CallParkPolicy()
            {
                Id = source.Id,
                AllowCallPark = source.AllowCallPark,
                TeamsUserPlanId = source.TeamsUserPlanId,
                UseDefault = source.UseDefault
            };
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
        public static global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsCallParkPoliciesEntity? ToTeamsCallParkPoliciesEntity(global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.CallParkPolicy? source)
        {
            if (source == null)
            {
                return null;
            }

            return new global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsCallParkPoliciesEntity()
            {
                Id = source.Id,
                AllowCallPark = source.AllowCallPark,
                TeamsUserPlanId = source.TeamsUserPlanId,
                UseDefault = source.UseDefault
            };
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.3.1.0")]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull("source")]
        public static global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.ChannelsPolicy? ToChannelsPolicy(global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsChannelsPoliciesEntity? source)
        {
            if (source == null)
            {
                return null;
            }

            return new global::TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.ChannelsPolicy()
            {
                Id = source.Id,
                AllowPrivateChannelCreation = source.AllowPrivateChannelCreation,
                TeamsUserPlanId = source.TeamsUserPlanId,
                UseDefault = source.UseDefault
            };
        }
    }
}
