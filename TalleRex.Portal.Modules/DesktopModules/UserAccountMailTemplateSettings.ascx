<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserAccountMailTemplateSettings" %>
<asp:HyperLink ID="lnkGlobalMailTemplateCSS" runat="server" />
<asp:HyperLink ID="lnkAccountLetter" runat="server" NavigateUrl='<%# GetLink("AccountSummaryLetter") %>' Text="Account Summary Letter" />
<asp:HyperLink ID="lnkAccountSelfCreatedLetter" runat="server" NavigateUrl='<%# GetLink("AccountSelfCreatedLetter") %>' Text="Account Self-Created Letter" />
<asp:HyperLink ID="lnkAccountSelfCreatedApproveLetter" runat="server" NavigateUrl='<%# GetLink("AccountSelfCreatedApproveLetter") %>' Text="Account Self-Created Approval Letter" />
<asp:HyperLink ID="lnkAccountSelfCreatedInviteLetter" runat="server" NavigateUrl='<%# GetLink("AccountSelfCreatedInviteLetter") %>' Text="Account Self-Created Invitation Letter" />
<asp:HyperLink ID="lnkAccountSelfCreatedRejectionLetter" runat="server" NavigateUrl='<%# GetLink("AccountSelfCreatedRejectionLetter") %>' Text="Account Self-Created Rejection Letter" />
<asp:HyperLink ID="lnkPasswordReminder" runat="server" NavigateUrl='<%# GetLink("PasswordReminderLetter") %>' Text="Password Reminder Letter" />
<asp:HyperLink ID="lnkPeerVerificationCode" runat="server" NavigateUrl='<%# GetLink("PeerTwoFactorCodeLetter") %>' Text="Peer Verification Code Letter" />
<asp:HyperLink ID="lnkPeerPasswordChanged" runat="server" NavigateUrl='<%# GetLink("PeerPasswordChangedLetter") %>' Text="Peer Password Changed Letter" />
<asp:HyperLink ID="lnkPeerPasswordExpiration" runat="server" NavigateUrl='<%# GetLink("PeerPasswordExpirationLetter") %>' Text="Peer Password Expiration Letter" />
<asp:HyperLink ID="lnkWebDevLoginSuccessMessageLetter" runat="server" NavigateUrl='<%# GetLink("WebDevLoginSuccessMessage") %>' Text="Login Success Message" />
<asp:HyperLink ID="lnkWebDevLoginFailMessageLetter" runat="server" NavigateUrl='<%# GetLink("WebDevLoginFailMessage") %>' Text="Login Fail Message" />
<asp:HyperLink ID="lnkManyUsenamesLoginFail" runat="server" NavigateUrl='<%# GetLink("ManyUsernamesLoginFailMessage") %>' Text="Many Usernames Login Fail Message" />
<asp:HyperLink ID="lnkPackageLetter" runat="server" NavigateUrl='<%# GetLink("PackageSummaryLetter") %>' Text="Space Summary Letter" />
<asp:HyperLink ID="lnkPeerAccountCreated" runat="server" NavigateUrl='<%# GetLink("PeerInvitationLetter") %>' Text="Peer Account Created Letter" />
<asp:HyperLink ID="lnkPeerPasswordResetLetter" runat="server" NavigateUrl='<%# GetLink("UserPeerPasswordResetLetter") %>' Text="Peer Password Reset Letter" />
<asp:HyperLink ID="lnkMailchimpSyncReportTemplate" runat="server" NavigateUrl='<%# GetLink("MailChimpSyncReportLetter") %>' Text="Mailchimp Sync Report Letter" />
<asp:HyperLink ID="lnkRemoveUsersArchivesLetter" runat="server" NavigateUrl='<%# GetLink("RemoveUsersArchivesLetter") %>' Text="Remove Users Archives Letter" />
<asp:HyperLink ID="lnkAzureConsumedReport" runat="server" NavigateUrl='<%# GetLink("AzureConsumedReportLetter") %>' Text="Azure Consumed Report Letter" />
<asp:HyperLink ID="lnkAzureUtilizationRecordsCollector" runat="server" NavigateUrl='<%# GetLink("AzureUtilizationRecordsCollectorLetter") %>' Text="Azure Utilization Records Collector Letter" />
<asp:HyperLink ID="lnkAzureUtilizationRecordsRestore" runat="server" NavigateUrl='<%# GetLink("AzureUtilizationRecordsRestoreLetter") %>' Text="Azure Utilization Records Restore Letter" />
<asp:HyperLink ID="lnlAzurePlanUtilizationUpdate" runat="server" NavigateUrl='<%# GetLink("AzurePlanUtilizationRecordsUpdateLetter") %>' Text="Azure Plan Utilization Records Update Letter" />
<asp:HyperLink ID="lnkRateCardCollector" runat="server" NavigateUrl='<%# GetLink("AzureRateCardCollectorLetter") %>' Text="Azure Rate Card Collector Letter" />
<asp:HyperLink ID="lnkAzureBudgetWarningLetter" runat="server" NavigateUrl='<%# GetLink("AzureBudgetWarningLetter") %>' Text="Azure Budget Warning Letter" />
<asp:HyperLink ID="lnkAzureBudgetExceedLetter" runat="server" NavigateUrl='<%# GetLink("AzureBudgetExceedLetter") %>' Text="Azure Budget Exceed Letter" />
<asp:HyperLink ID="lnkAzureBudgetSuspendLetter" runat="server" NavigateUrl='<%# GetLink("AzureBudgetSuspendLetter") %>' Text="Azure Budget Suspend Letter" />
<asp:HyperLink ID="lnkAzureSystemwideLimitWarningLetter" runat="server" NavigateUrl='<%# GetLink("AzureSystemwideLimitWarningLetter") %>' Text="Azure Systemwide Limit Warning Letter" />
<asp:HyperLink ID="lnkAzureInvoiceCreateLetter" runat="server" />
<asp:HyperLink ID="lnkAzureDomainServiceLetter" runat="server" NavigateUrl='<%# GetLink("AzureDomainServiceCreateNotificationLetter") %>' Text="Azure Domain Service Create Notification Letter" />
<asp:HyperLink ID="lnkAzureDomainServiceRemoveLetter" runat="server" NavigateUrl='<%# GetLink("AzureDomainServiceRemoveNotificationLetter") %>' Text="Azure Domain Service Remove Notification Letter" />
<asp:HyperLink ID="lnkAzureADSyncLetter" runat="server" NavigateUrl='<%# GetLink("AADSyncTaskLetter") %>' Text="Azure AD Sync Letter" />
<asp:HyperLink ID="lnkAzureTransitionToAzurePlanLetter" runat="server" NavigateUrl='<%# GetLink("AzureTransitionToAzurePlanLetter") %>' Text="Azure Transition to Azure Plan Letter" />
<asp:HyperLink ID="lnkCloudAgreementLetter" runat="server" NavigateUrl='<%# GetLink("MSCloudAgreementLetter") %>' Text="Microsoft Cloud Agreement Letter" />
<asp:HyperLink ID="lncCloudAgreementAcceptedLetter" runat="server" NavigateUrl='<%# GetLink("MSCloudAgreementAcceptedLetter") %>' Text="Microsoft Cloud Agreement Accepted Letter" />
<asp:HyperLink ID="lnkCloudAgreementsReport" runat="server" NavigateUrl='<%# GetLink("MSCloudAgreementReportLetter") %>' Text="Microsoft Cloud Agreements Report Letter" />
<asp:HyperLink ID="lnkRemoveExpiredAzureGuestsUsers" runat="server" NavigateUrl='<%# GetLink("AzureRemoveExpiredGuestUsersLetter") %>' Text="Remove Expired Azure Guest Users Letter" />
<asp:HyperLink ID="lnkMaxPasswordAgeReport" runat="server" NavigateUrl='<%# GetLink("OrganizationMaxPasswordAgeReportTaskLetter") %>' Text="Max Password Age Report Letter" />
<asp:HyperLink ID="lnkPasswordNeverExpiresReport" runat="server" NavigateUrl='<%# GetLink("PasswordNeverExpiresUsersReportTaskLetter") %>' Text="Password Never Expires Report Letter" />
<asp:HyperLink ID="lnkExchangeMailboxSetup" runat="server" NavigateUrl='<%# GetLink("ExchangeMailboxSetupLetter") %>' Text="Exchange Mailbox Setup Letter" />
<asp:HyperLink ID="lnkRdsSetupLetter" runat="server" NavigateUrl='<%# GetLink("RDSSetupLetter") %>' Text="RDS Setup Letter" />
<asp:HyperLink ID="lnkRdsUsersReportLetter" runat="server" NavigateUrl='<%# GetLink("RdsUsersReportLetter") %>' Text="RDS Users Report Letter" />
<asp:HyperLink ID="lnkHostedSolutionReport" runat="server" NavigateUrl='<%# GetLink("HostedSoluitonReportSummaryLetter") %>' Text="Hosted Solution Report Letter" />
<asp:HyperLink ID="lnkOrganizationUserSummaryLetter" runat="server" NavigateUrl='<%# GetLink("OrganizationUserSummaryLetter") %>' Text="Organization User Summary Letter" />
<asp:HyperLink ID="lnkOrganizationUsersReport" runat="server" NavigateUrl='<%# GetLink("OrganizationUsersReportSummaryLetter") %>' Text="Organization Users Report Letter" />
<asp:HyperLink ID="lnkDistributionListsReport" runat="server" NavigateUrl='<%# GetLink("ExchangeDistributionListsReportLetter") %>' Text="Distribution Lists Report Letter" />
<asp:HyperLink ID="lnkOnlineDistributionListsReport" runat="server" NavigateUrl='<%# GetLink("ExchangeOnlineDistributionListsReportLetter") %>' Text="Exchange Online Distribution Lists Report Letter" />
<asp:HyperLink ID="lnkUserPasswordExpirationLetter" runat="server" NavigateUrl='<%# GetLink("UserPasswordExpirationLetter") %>' Text="User Password Expiration Letter" />
<asp:HyperLink ID="lnkMsolPartnerPasswordExpirationLetter" runat="server" NavigateUrl='<%# GetLink("MsolPartnerPasswordExpirationLetter") %>' Text="Microsoft Online Partner Password Expiration Letter" />
<asp:HyperLink ID="lnkOrganizationUserPasswordResetLetter" runat="server" NavigateUrl='<%# GetLink("UserPasswordResetLetter") %>' Text="Organization User Password Reset Letter" />
<asp:HyperLink ID="lnkPasswordResetReminder" runat="server" NavigateUrl='<%# GetLink("UserPasswordResetReminderLetter") %>' Text="Password Reset Reminder Letter" />
<asp:HyperLink ID="lnkPasswordChangesPendingLetter" runat="server" NavigateUrl='<%# GetLink("PasswordChangesPandingReportLetter") %>' Text="Password Changes Pending Report Letter" />
<asp:HyperLink ID="lnkCustomerPasswordChangesPendingLetter" runat="server" NavigateUrl='<%# GetLink("OrganizationPasswordChangesPandingReportLetter") %>' Text="Customer Password Changes Pending Report Letter" />
<asp:HyperLink ID="lnkOrganizationUserPasswordResetPincodeLetter" runat="server" NavigateUrl='<%# GetLink("UserPasswordResetPincodeLetter") %>' Text="Organization User Password Reset PIN Code Letter" />
<asp:HyperLink ID="lnkOrganizationUserPasswordRequestLetter" runat="server" NavigateUrl='<%# GetLink("OrganizationUserPasswordRequestLetter") %>' Text="Organization User Password Request Letter" />
<asp:HyperLink ID="lnkOrganizationUserPasswordChangeLetter" runat="server" NavigateUrl='<%# GetLink("OrganizationUserPasswordChangeNotificationLetter") %>' Text="Organization User Password Change Letter" />
<asp:HyperLink ID="lnkInactiveUserNotificationLetter" runat="server" NavigateUrl='<%# GetLink("InactiveUserNotificationLetter") %>' Text="Inactive User Notification Letter" />
<asp:HyperLink ID="lnkInactiveUserAdminNotificationLetter" runat="server" NavigateUrl='<%# GetLink("InactiveUserAdminNotificationLetter") %>' Text="Inactive User Admin Notification Letter" />
<asp:HyperLink ID="lnkMissingO365UserNotificationLetter" runat="server" NavigateUrl='<%# GetLink("MissingO365UserNotificationLetter") %>' Text="Missing Microsoft 365 User Notification Letter" />
<asp:HyperLink ID="lnkMissingO365UserAdminNotificationLetter" runat="server" NavigateUrl='<%# GetLink("MissingO365UserAdminNotificationLetter") %>' Text="Missing Microsoft 365 User Admin Notification Letter" />
<asp:HyperLink ID="lnkNewO365User" runat="server" NavigateUrl='<%# GetLink("O365UserNotificationLetter") %>' Text="New Microsoft 365 User Letter" />
<asp:HyperLink ID="lnkAADUsersImportLetter" runat="server" NavigateUrl='<%# GetLink("AADUsersImportLetter") %>' Text="Azure AD Users Import Letter" />
<asp:HyperLink ID="lnkSyncUsersWithO365" runat="server" NavigateUrl='<%# GetLink("SyncUsersWithO365Letter") %>' Text="Sync Users with Microsoft 365 Letter" />
<asp:HyperLink ID="lnkChangeO365Licenses" runat="server" NavigateUrl='<%# GetLink("ChangeOffice365Licenses") %>' Text="Change Microsoft 365 Licenses Letter" />
<asp:HyperLink ID="lnkAssignO365License" runat="server" NavigateUrl='<%# GetLink("AssignOffice365License") %>' Text="Assign Microsoft 365 License Letter" />
<asp:HyperLink ID="lnkChangeO365ServicePlans" runat="server" NavigateUrl='<%# GetLink("ChangeO365ServicePlansLetter") %>' Text="Change Microsoft 365 Service Plans Letter" />
<asp:HyperLink ID="lnkCreateAccountSuccessNotificationLetter" runat="server" NavigateUrl='<%# GetLink("CreateUserSuccessLetter") %>' Text="Create Account Success Notification Letter" />
<asp:HyperLink ID="lnkCreateAccountFailNotificationLetter" runat="server" NavigateUrl='<%# GetLink("CreateUserFinishedWithErrorsLetter") %>' Text="Create Account Fail Notification Letter" />
<asp:HyperLink ID="lnkDeleteAccountSuccessNotificationLetter" runat="server" NavigateUrl='<%# GetLink("DeleteAccountSuccessMessage") %>' Text="Delete Account Success Notification Letter" />
<asp:HyperLink ID="lnkDeleteAccountFailNotificationLetter" runat="server" NavigateUrl='<%# GetLink("DeleteAccountFailMessage") %>' Text="Delete Account Fail Notification Letter" />
<asp:HyperLink ID="lnkMailboxArchiveResultMessage" runat="server" NavigateUrl='<%# GetLink("MailboxArchiveResultMessage") %>' Text="Mailbox Archive Result Message" />
<asp:HyperLink ID="lnkBackupReportEmailTemplate" runat="server" NavigateUrl='<%# GetLink("SettingsBackupReportEmailTemplate") %>' Text="Backup Report Email Template" />
<asp:HyperLink ID="lnkCloudFoldersOverageReportTemplate" runat="server" NavigateUrl='<%# GetLink("CloudFoldersOverageReportLetter") %>' Text="Cloud Folders Overage Report Template" />
<asp:HyperLink ID="lnkCloudFilesCheckupReportTemplate" runat="server" NavigateUrl='<%# GetLink("CloudFilesCheckupReportLetter") %>' Text="Cloud Files Checkup Report Template" />
<asp:HyperLink ID="lnkCustomerCloudFilesCheckupReportTemplate" runat="server" NavigateUrl='<%# GetLink("OrganizationCloudFilesCheckupReportLetter") %>' Text="Customer Cloud Files Checkup Report Template" />
<asp:HyperLink ID="lnkDevicesMissingUpdatesReportTemplate" runat="server" NavigateUrl='<%# GetLink("DevicesMissingUpdatesLetter") %>' Text="Devices Missing Updates Report Template" />
<asp:HyperLink ID="lnkDevicesReportTemplate" runat="server" NavigateUrl='<%# GetLink("DevicesReportLetter") %>' Text="Devices Report Template" />
<asp:HyperLink ID="lnkBelnetiaReportTemplate" runat="server" />
<asp:HyperLink ID="lnkWinAgentLogs" runat="server" NavigateUrl='<%# GetLink("WinAgentLogs") %>' Text="Windows Agent Logs" />
<asp:HyperLink ID="lnkQmthProgramReport" runat="server" NavigateUrl='<%# GetLink("QmthProgramReportLetter") %>' Text="QMTH Program Report Letter" />
<asp:HyperLink ID="lnkQmthReportNotCompliantAccounts" runat="server" NavigateUrl='<%# GetLink("QmthReportNotCompliantAccountsLetter") %>' Text="QMTH Not Compliant Accounts Report Letter" />
<asp:HyperLink ID="lnkRemoveArchives" runat="server" />
<asp:HyperLink ID="lnkCreatePersonalFolder" runat="server" NavigateUrl='<%# GetLink("CreatePersonalFolder") %>' Text="Create Personal Folder Letter" />
<asp:HyperLink ID="lnkMailboxesSpaceReport" runat="server" NavigateUrl='<%# GetLink("MailboxesSpaceReportLetter") %>' Text="Mailboxes Space Report Letter" />
<asp:HyperLink ID="lnkGenerateMissingManagers" runat="server" NavigateUrl='<%# GetLink("GenerateMissingManagers") %>' Text="Generate Missing Managers Letter" />
<asp:HyperLink ID="lnkRepairCloudFolders" runat="server" NavigateUrl='<%# GetLink("RepairCloudFoldersLetter") %>' Text="Repair Cloud Folders Letter" />
<asp:HyperLink ID="lnkUsersMfaReport" runat="server" NavigateUrl='<%# GetLink("UsersMfaReportLetter") %>' Text="Users MFA Report Letter" />
<asp:HyperLink ID="lnkSendCustomersQuotasReportTemplate" runat="server" NavigateUrl='<%# GetLink("CustomersQuotasReportLetter") %>' Text="Customers Quotas Report Template" />
<asp:HyperLink ID="lnkUnprotectedDomainsReportTemplate" runat="server" NavigateUrl='<%# GetLink("UnprotectedDomainsReportLetter") %>' Text="Unprotected Domains Report Template" />
<asp:HyperLink ID="lnkLocationsIPAddressesReportTemplate" runat="server" NavigateUrl='<%# GetLink("LocationsIPAddressesReportLetter") %>' Text="Locations IP Addresses Report Template" />
<asp:HyperLink ID="lnkVpsSummaryLetter" runat="server" NavigateUrl='<%# GetLink("VpsSummaryLetter") %>' Text="VPS Summary Letter" />
<asp:HyperLink ID="lnkDomainExpirationLetter" runat="server" NavigateUrl='<%# GetLink("DomainExpirationLetter") %>' Text="Domain Expiration Letter" />
<asp:HyperLink ID="lnkDomainExpirationLetterCustomerLevel" runat="server" NavigateUrl='<%# GetLink("DomainExpirationLetterCustomerLevel") %>' Text="Domain Expiration Letter (Customer Level)" />
<asp:HyperLink ID="lnkDomainEnableAutoRenewLetterCustomerLevel" runat="server" NavigateUrl='<%# GetLink("DomainEnableAutoRenewLetterCustomerLevel") %>' Text="Domain Enable Auto-Renew Letter (Customer Level)" />
<asp:HyperLink ID="lnkDomainDisableNotifyLetterCustomerLevel" runat="server" NavigateUrl='<%# GetLink("DomainDisableNotifyLetterCustomerLevel") %>' Text="Domain Disable Notify Letter (Customer Level)" />
<asp:HyperLink ID="lnkDomainLookupLetter" runat="server" NavigateUrl='<%# GetLink("DomainLookupLetter") %>' Text="Domain Lookup Letter" />
<asp:HyperLink ID="lnkLetsEncryptRenewalNotificationLetter" runat="server" NavigateUrl='<%# GetLink("LetsEncryptRenewalNotificationLetter") %>' Text="Let's Encrypt Renewal Notification Letter" />
<asp:HyperLink ID="lnkLetsEncryptRenewalAdminNotificationLetter" runat="server" NavigateUrl='<%# GetLink("LetsEncryptRenewalAdminNotificationLetter") %>' Text="Let's Encrypt Renewal Admin Notification Letter" />
<asp:HyperLink ID="lnkAntiVirusAdminLetter" runat="server" NavigateUrl='<%# GetLink("AntiVirusAdminLetter") %>' Text="Antivirus Admin Letter" />
<asp:HyperLink ID="lnkAntiVirusAccountLetter" runat="server" />
<asp:HyperLink ID="lnkPaymentSuccess" runat="server" NavigateUrl='<%# GetLink("SettingsEcommerceEmailTemplatePaymentSuccess") %>' Text="Payment Success" />
<asp:HyperLink ID="lnkPaymentFailed" runat="server" NavigateUrl='<%# GetLink("SettingsEcommerceEmailTemplatePaymentFailed") %>' Text="Payment Failed" />
<asp:HyperLink ID="lnkPackageSuspended" runat="server" NavigateUrl='<%# GetLink("SettingsEcommerceEmailTemplatePackageSuspended") %>' Text="Space Suspended" />
<asp:HyperLink ID="lnkFailedCharges" runat="server" NavigateUrl='<%# GetLink("SettingsEcommerceEmailTemplateFailedCharges") %>' Text="Failed Charges" />
<asp:HyperLink ID="lnkInvoices" runat="server" NavigateUrl='<%# GetLink("SettingsEcommerceEmailTemplateInvoices") %>' Text="Invoices" />
<asp:HyperLink ID="lnkCreditLimitExceed" runat="server" NavigateUrl='<%# GetLink("SettingsEcommerceEmailTemplateCreditLimitExceed") %>' Text="Credit Limit Exceeded" />
<asp:HyperLink ID="lnkSubscriptionsSuspended" runat="server" NavigateUrl='<%# GetLink("SettingsEcommerceEmailTemplateAllSuspended") %>' Text="Subscriptions Suspended" />
<asp:HyperLink ID="lnkNewSubscription" runat="server" NavigateUrl='<%# GetLink("EcommerceSubscriptionAddedLetter") %>' Text="New Subscription" />
<asp:HyperLink ID="lnkNewAddon" runat="server" NavigateUrl='<%# GetLink("EcommerceAddonAddedLetter") %>' Text="New Add-on" />
<asp:HyperLink ID="lnkSubscriptionCancelled" runat="server" NavigateUrl='<%# GetLink("EcommerceSubscriptionCancelledLetter") %>' Text="Subscription Cancelled" />
<asp:HyperLink ID="lnkSubscriptionTermChanged" runat="server" NavigateUrl='<%# GetLink("EcommerceTermChangedLetter") %>' Text="Subscription Term Changed" />
<asp:HyperLink ID="lnkAccountStatement" runat="server" NavigateUrl='<%# GetLink("AccountStatementLetter") %>' Text="Account Statement Letter" />
<asp:HyperLink ID="settingsSystemGoesIntoMaintainceMode" runat="server" NavigateUrl='<%# GetLink("SettingsSystemGoesIntoMaintenanceModeLetter") %>' Text="System Goes into Maintenance Mode Letter" />
<asp:HyperLink ID="settingsSystemGoesOutMaintainceMode" runat="server" NavigateUrl='<%# GetLink("SettingsSystemGoesOutMaintenanceModeLetter") %>' Text="System Goes out of Maintenance Mode Letter" />
<asp:HyperLink ID="lnkRequestForItemView" runat="server" NavigateUrl='<%# GetLink("RequestForItemViewLetter") %>' Text="Request for Item View Letter" />
<asp:HyperLink ID="lnkApprovedRequestForItemView" runat="server" NavigateUrl='<%# GetLink("ApprovedRequestForItemViewLetter") %>' Text="Approved Request for Item View Letter" />
<asp:HyperLink ID="lnkExpiringCerts" runat="server" NavigateUrl='<%# GetLink("ExpiringCertificatesNotificationLetter") %>' Text="Expiring Certificates Notification Letter" />
