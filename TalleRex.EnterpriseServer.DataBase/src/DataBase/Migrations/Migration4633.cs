/*
 * Adds the schema for device compliance templates: a catalogue table of compliance settings, two
 * profile tables (a plain one and an agentless one that also carries an org item and an ownership
 * value), and one join table per profile kind that stores a profile's value for each catalogue
 * setting. Up creates the tables in foreign-key order and then seeds the catalogue with rows
 * describing each setting's category, label, UI control and allowed values, grouped by an integer
 * platform. Every CREATE is wrapped in an existence check on the table name, so a table that is
 * already present is left as it is.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 4633 places this migration among the others; once applied, the runner records the
    /// version and does not run Up for it again.
    /// </summary>
    [Migration(4633, "#13750: [Device Settings] Intune Compliance Templates & Integration")]
    public class Migration4633 : Migration
    {
        /// <summary>
        /// Up has no guard of its own; each helper decides by itself whether to act, based only on
        /// whether its table name already exists.
        /// </summary>
        public override void Up()
        {
            // The catalogue table comes first because both join tables reference its Id and the
            // seed step at the end inserts into it.
            CreateIntuneComplianceSettingTable();
            // Must run before the profile settings table is created, whose ProfileId foreign key
            // points here; swapping the two would make that CREATE fail.
            CreateIntuneComplianceProfileTable();
            // Must run before the agentless profile settings table is created, for the same
            // foreign-key reason.
            CreateIntuneComplianceAgentlessProfileTable();
            // Needs both the setting table and the plain profile table to exist already.
            CreateIntuneComplianceProfileSettingsTable();
            // Needs both the setting table and the agentless profile table to exist already.
            CreateIntuneComplianceAgentlessProfileSettingsTable();
            // Runs last and touches only the catalogue, so the profile tables and join tables
            // start empty.
            PopulateComplianceSettings();
        }

        /// <summary>
        /// The catalogue has no unique key besides Id: the same Name, osMinimumVersion for
        /// instance, is inserted once for each of platforms 0 through 3, so a setting is identified
        /// by Platform together with Name, or by its Id.
        /// </summary>
        private void CreateIntuneComplianceSettingTable()
        {
            // ControlType takes the strings the seed uses (toggle, text, number, select,
            // multiple), and it fixes how AvailableValues is read: a semicolon pair such as
            // 'Require;Not configured' for toggles, JSON for select and multiple, NULL for text
            // and number. DependsOnSetting holds another setting's Name rather than its Id, and
            // DependsOnValue holds a semicolon list of that setting's values.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneComplianceSetting')
BEGIN
CREATE TABLE [dbo].IntuneComplianceSetting(
	[Id] [INT] IDENTITY(1,1) NOT NULL,
    [Platform] [INT] NOT NULL,
	[Category] [NVARCHAR](50) NOT NULL,
    [Name] [NVARCHAR](50) NOT NULL,
    [DisplayName] [NVARCHAR](MAX) NOT NULL,
    [ControlType] [NVARCHAR](30) NOT NULL,
    [AvailableValues] [NVARCHAR](MAX) NULL,
    [DependsOnSetting] [NVARCHAR](50) NULL,
    [DependsOnValue] [NVARCHAR](255) NULL,
    CONSTRAINT [PK_IntuneComplianceSetting] PRIMARY KEY CLUSTERED ([Id] ASC)
)
END
GO
");
        }

        /// <summary>
        /// Profiles carry only Platform and Name; Name has no unique constraint, so two profiles
        /// may share one.
        /// </summary>
        private void CreateIntuneComplianceProfileTable()
        {
            // sys.tables is matched on the bare name, so a same-named table in any schema, not
            // just dbo, also causes the CREATE to be skipped.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneComplianceProfile')
BEGIN
CREATE TABLE [dbo].IntuneComplianceProfile(
	[Id] [INT] IDENTITY(1,1) NOT NULL,
    [Platform] [INT] NOT NULL,    
    [Name] [NVARCHAR](255) NOT NULL,    
    CONSTRAINT [PK_IntuneComplianceProfile] PRIMARY KEY CLUSTERED ([Id] ASC)
)
END
GO
");
        }

        /// <summary>
        /// Same shape as the plain profile table plus OrgItemId and Ownership; OrgItemId has no
        /// foreign key, so the database does not check it against any other table.
        /// </summary>
        private void CreateIntuneComplianceAgentlessProfileTable()
        {
            // Ownership and Platform are bare integers with no check constraint or lookup table,
            // so the database accepts any INT in them.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneComplianceAgentlessProfile')
BEGIN
CREATE TABLE [dbo].IntuneComplianceAgentlessProfile(
	[Id] [INT] IDENTITY(1,1) NOT NULL,
    [OrgItemId] INT NOT NULL,
    [Platform] [INT] NOT NULL,
    [Ownership] [INT] NOT NULL,
    [Name] [NVARCHAR](255) NOT NULL,    
    CONSTRAINT [PK_IntuneComplianceAgentlessProfile] PRIMARY KEY CLUSTERED ([Id] ASC)
)
END
GO
");
        }

        /// <summary>
        /// Stores one value per (profile, setting) pair: the UNIQUE constraint rejects a second row
        /// for the same pair, so changing a value means updating the existing row rather than
        /// inserting another.
        /// </summary>
        private void CreateIntuneComplianceProfileSettingsTable()
        {
            // Both foreign keys cascade: deleting a profile removes its values, and deleting a
            // catalogue row removes that setting's values from every profile. SettingValue is a
            // nullable NVARCHAR(MAX), so the format of a value is left to whatever reads it
            // alongside the setting's ControlType. This guard uses information_schema.tables,
            // which, like sys.tables, matches on the bare table name.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'IntuneComplianceProfileSettings')
BEGIN
    CREATE TABLE [dbo].[IntuneComplianceProfileSettings](
        [Id] INT IDENTITY(1,1) NOT NULL,
        [ProfileId] INT NOT NULL,
        [SettingId] INT NOT NULL,
        [SettingValue] NVARCHAR(MAX) NULL,        
        CONSTRAINT [PK_IntuneComplianceProfileSettings] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_IntuneComplianceProfileSettings_IntuneComplianceProfile] FOREIGN KEY ([ProfileId]) REFERENCES [dbo].[IntuneComplianceProfile]([Id]) ON DELETE CASCADE,
        CONSTRAINT [FK_IntuneComplianceProfileSettings_IntuneComplianceSetting] FOREIGN KEY ([SettingId]) REFERENCES [dbo].[IntuneComplianceSetting]([Id]) ON DELETE CASCADE,
        CONSTRAINT [UQ_IntuneComplianceProfileSettings] UNIQUE ([ProfileId],[SettingId])
    );
END
GO
");
        }

        /// <summary>
        /// Mirrors the profile settings table but points ProfileId at the agentless profile table;
        /// one catalogue row can be used by both profile kinds at once, and deleting it cascades
        /// into both join tables.
        /// </summary>
        private void CreateIntuneComplianceAgentlessProfileSettingsTable()
        {
            // Constraint names are scoped to the schema, not the table, which is why each name
            // includes its table; reusing a name from the other join table would make this CREATE
            // fail.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'IntuneComplianceAgentlessProfileSettings')
BEGIN
    CREATE TABLE [dbo].[IntuneComplianceAgentlessProfileSettings](
        [Id] INT IDENTITY(1,1) NOT NULL,
        [ProfileId] INT NOT NULL,
        [SettingId] INT NOT NULL,
        [SettingValue] NVARCHAR(MAX) NULL,        
        CONSTRAINT [PK_IntuneComplianceAgentlessProfileSettings] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_IntuneComplianceAgentlessProfileSettings_IntuneComplianceAgentlessProfileSettings] FOREIGN KEY ([ProfileId]) REFERENCES [dbo].[IntuneComplianceAgentlessProfile]([Id]) ON DELETE CASCADE,
        CONSTRAINT [FK_IntuneComplianceAgentlessProfileSettings_IntuneComplianceSetting] FOREIGN KEY ([SettingId]) REFERENCES [dbo].[IntuneComplianceSetting]([Id]) ON DELETE CASCADE,
        CONSTRAINT [UQ_IntuneComplianceAgentlessProfileSettings] UNIQUE ([ProfileId],[SettingId])
    );
END
GO
");
        }

        /// <summary>
        /// Only platform 3 rows set DependsOnSetting; every other row leaves both dependency
        /// columns NULL. For example, the platform 3 passwordMinimumLength row lists the
        /// passwordRequiredType option values numeric, numericComplex, alphabetic, alphanumeric and
        /// alphanumericWithSymbols, but not deviceDefault, any or lowSecurityBiometric. The six
        /// character-count settings list only alphanumericWithSymbols. For the multiple control,
        /// names and columns pair up by position, so 'App Name' labels the name field and 'App
        /// bundle ID' labels appId.
        /// </summary>
        private void PopulateComplianceSettings()
        {
            // The guard checks only that the table exists, not that it is empty, so running this
            // SQL again inserts every row a second time. No Id is fixed here, so rows are found by
            // Platform and Name. Inside this verbatim C# string each doubled quote becomes a
            // single quote character, so SQL receives ordinary JSON. Single quotes delimit the
            // T-SQL strings, so any apostrophe inside a value would have to be doubled. In a
            // select row, options pair a display name with a value, for example '1 hour' with 60;
            // the values are JSON strings, numbers, booleans or null, so readers should not assume
            // a single type.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneComplianceSetting')
BEGIN
    INSERT INTO IntuneComplianceSetting (Platform, Category, Name, DisplayName, ControlType, AvailableValues, DependsOnSetting, DependsOnValue) VALUES
    (0, 'Device Health', 'bitLockerEnabled', 'BitLocker', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'Device Health', 'secureBootEnabled', 'Secure Boot', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'Device Health', 'codeIntegrityEnabled', 'Code Integrity', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'Device Properties', 'osMinimumVersion', 'Minimum OS version', 'text', NULL, NULL, NULL),
    (0, 'Device Properties', 'osMaximumVersion', 'Maximum OS version', 'text', NULL, NULL, NULL),
    (0, 'Device Properties', 'mobileOsMinimumVersion', 'Minimum OS version for mobile devices', 'text', NULL, NULL, NULL),
    (0, 'Device Properties', 'mobileOsMaximumVersion', 'Maximum OS version for mobile devices', 'text', NULL, NULL, NULL),
    (0, 'Configuration Manager Compliance', 'configurationManagerComplianceRequired', 'Require device compliance from Configuration Manager', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'System Security', 'passwordRequired', 'Require a password to unlock mobile devices', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'System Security', 'passwordBlockSimple', 'Simple Passwords', 'toggle', 'Block;Not configured', NULL, NULL),
    (0, 'System Security', 'passwordRequiredType', 'Password Type', 'select', '{""options"": [{""name"": ""Device default"",""value"": ""deviceDefault""},{""name"": ""Alphanumeric"",""value"": ""alphanumeric""},{""name"": ""Numeric"",""value"": ""numeric""}]}', NULL, NULL),
    (0, 'System Security', 'passwordMinimumLength', 'Minimum password length', 'number', NULL, NULL, NULL),
    (0, 'System Security', 'passwordMinutesOfInactivityBeforeLock', 'Maximum minutes of inactivity before password is required', 'select', '{""options"": [{""name"": ""Not configured"",""value"": ""0""},{""name"": ""1 minute"",""value"": ""1""},{""name"": ""5 minutes"",""value"": ""5""},{""name"": ""15 minutes"",""value"": 15},{""name"": ""1 hour"",""value"": 60},{""name"": ""4 hours"",""value"": 240},{""name"": ""8 hours"",""value"": 480}]}', NULL, NULL),
    (0, 'System Security', 'passwordExpirationDays', 'Password expiration (days)', 'number', NULL, NULL, NULL),
    (0, 'System Security', 'passwordPreviousPasswordBlockCount', 'Number of previous passwords to prevent reuse', 'number', NULL, NULL, NULL),
    (0, 'System Security', 'passwordRequiredToUnlockFromIdle', 'Require password when device returns from idle state (Mobile and Holographic)', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'System Security', 'storageRequireEncryption', 'Require encryption of data storage on device', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'System Security', 'activeFirewallRequired', 'Firewall', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'System Security', 'tpmRequired', 'Trusted Platform Module (TPM)', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'System Security', 'antivirusRequired', 'Antivirus', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'System Security', 'antiSpywareRequired', 'Antispyware', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'System Security', 'defenderEnabled', 'Microsoft Defender Antimalware', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'System Security', 'defenderVersion', 'Microsoft Defender Antimalware minimum version', 'text', NULL, NULL, NULL),
    (0, 'System Security', 'signatureOutOfDate', 'Microsoft Defender Antimalware security intelligence up-to-date', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'System Security', 'rtpEnabled', 'Real-time protection', 'toggle', 'Require;Not configured', NULL, NULL),
    (0, 'Microsoft Defender for Endpoint', 'deviceThreatProtectionRequiredSecurityLevel', 'Require the device to be at or under the machine risk score', 'select', '{""options"": [{""name"": ""Not configured"",""value"": ""unavailable""},{""name"": ""Clear"",""value"": ""secured""},{""name"": ""Low"",""value"": ""low""},{""name"": ""Medium"",""value"": ""medium""},{""name"": ""High"",""value"": ""high""}]}', NULL, NULL),
    (1, 'Device Health', 'systemIntegrityProtectionEnabled', 'Require system integrity protection', 'toggle', 'Require;Not configured', NULL, NULL),
    (1, 'Device Properties', 'osMinimumVersion', 'Minimum OS version', 'text', NULL, NULL, NULL),
    (1, 'Device Properties', 'osMaximumVersion', 'Maximum OS version', 'text', NULL, NULL, NULL),
    (1, 'Device Properties', 'osMinimumBuildVersion', 'Minimum OS build version', 'text', NULL, NULL, NULL),
    (1, 'Device Properties', 'osMaximumBuildVersion', 'Maximum OS build version', 'text', NULL, NULL, NULL),
    (1, 'System Security', 'passwordRequired', 'Require a password to unlock devices', 'toggle', 'Require;Not configured', NULL, NULL),
    (1, 'System Security', 'passwordBlockSimple', 'Simple passwords', 'toggle', 'Block;Not configured', NULL, NULL),
    (1, 'System Security', 'passwordMinimumLength', 'Minimum password length', 'number', NULL, NULL, NULL),
    (1, 'System Security', 'passwordRequiredType', 'Password Type', 'select', '{""options"": [{""name"": ""Device default"",""value"": ""deviceDefault""},{""name"": ""Alphanumeric"",""value"": ""alphanumeric""},{""name"": ""Numeric"",""value"": ""numeric""}]}', NULL, NULL),
    (1, 'System Security', 'passwordMinimumCharacterSetCount', 'Number of non-alphanumeric characters in password', 'select', '{""options"": [{""name"": ""Not configured"",""value"": null},{""name"": ""0"",""value"": 0},{""name"": ""1"",""value"": 1},{""name"": ""2"",""value"": 2},{""name"": ""3"",""value"": 3},{""name"": ""4"",""value"": 4}]}', NULL, NULL),
    (1, 'System Security', 'passwordMinutesOfInactivityBeforeLock', 'Maximum minutes of inactivity before password is required', 'select', '{""options"": [{""name"": ""Not configured"",""value"": null},{""name"": ""1 minute"",""value"": ""1""},{""name"": ""5 minutes"",""value"": ""5""},{""name"": ""15 minutes"",""value"": 15},{""name"": ""1 hour"",""value"": 60},{""name"": ""4 hours"",""value"": 240},{""name"": ""8 hours"",""value"": 480}]}', NULL, NULL),
    (1, 'System Security', 'passwordExpirationDays', 'Password expiration (days)', 'number', NULL, NULL, NULL),
    (1, 'System Security', 'passwordPreviousPasswordBlockCount', 'Number of previous passwords to prevent reuse', 'number', NULL, NULL, NULL),
    (1, 'System Security', 'storageRequireEncryption', 'Require encryption of data storage on device', 'toggle', 'Require;Not configured', NULL, NULL),
    (1, 'System Security', 'firewallEnabled', 'Firewall', 'toggle', 'Enable;Not configured', NULL, NULL),
    (1, 'System Security', 'firewallBlockAllIncoming', 'Incoming connections', 'toggle', 'Block;Not configured', NULL, NULL),
    (1, 'System Security', 'firewallEnableStealthMode', 'Stealth Mode', 'toggle', 'Enable;Not configured', NULL, NULL),
    (1, 'System Security', 'gatekeeperAllowedAppSource', 'Allow apps downloaded from these locations', 'select', '{""options"":[{""name"":""Not configured"",""value"":""notConfigured""},{""name"":""Mac App Store"",""value"":""macAppStore""},{""name"":""Mac App Store and identified developers"",""value"":""macAppStoreAndIdentifiedDevelopers""},{""name"":""Anywhere"",""value"":""anywhere""}]}', NULL, NULL),
    (2, 'Email', 'managedEmailProfileRequired', 'Unable to set up email on the device', 'toggle', 'Require;Not configured', NULL, NULL),
    (2, 'Device Health', 'securityBlockJailbrokenDevices', 'Jailbroken devices', 'toggle', 'Block;Not configured', NULL, NULL),
    (2, 'Device Health', 'deviceThreatProtectionRequiredSecurityLevel', 'Require the device to be at or under the Device Threat Level', 'select', '{""options"": [{""name"": ""Not configured"",""value"": ""unavailable""},{""name"": ""Secured"",""value"": ""secured""},{""name"": ""Low"",""value"": ""low""},{""name"": ""Medium"",""value"": ""medium""},{""name"": ""High"",""value"": ""high""}]}', NULL, NULL),
    (2, 'Device Properties', 'osMinimumVersion', 'Minimum OS version', 'text', NULL, NULL, NULL),
    (2, 'Device Properties', 'osMaximumVersion', 'Maximum OS version', 'text', NULL, NULL, NULL),
    (2, 'Device Properties', 'osMinimumBuildVersion', 'Minimum OS build version', 'text', NULL, NULL, NULL),
    (2, 'Device Properties', 'osMaximumBuildVersion', 'Maximum OS build version', 'text', NULL, NULL, NULL),
    (2, 'Microsoft Defender for Endpoint', 'advancedThreatProtectionRequiredSecurityLevel', 'Require the device to be at or under the machine risk score', 'select', '{""options"": [{""name"": ""Not configured"",""value"": ""unavailable""},{""name"": ""Clear"",""value"": ""secured""},{""name"": ""Low"",""value"": ""low""},{""name"": ""Medium"",""value"": ""medium""},{""name"": ""High"",""value"": ""high""}]}', NULL, NULL),
    (2, 'System Security', 'passcodeRequired', 'Require a password to unlock mobile devices', 'toggle', 'Require;Not configured', NULL, NULL),
    (2, 'System Security', 'passcodeMinimumLength', 'Minimum password length', 'number', NULL, NULL, NULL),
    (2, 'System Security', 'passcodeRequiredType', 'Required password type', 'select', '{""options"": [{""name"": ""Device default"",""value"": ""deviceDefault""},{""name"": ""Alphanumeric"",""value"": ""alphanumeric""},{""name"": ""Numeric"",""value"": ""numeric""}]}', NULL, NULL),
    (2, 'System Security', 'passcodeMinimumCharacterSetCount', 'Number of non-alphanumeric characters in password', 'select', '{""options"": [{""name"": ""Not configured"",""value"": null},{""name"": ""0"",""value"": 0},{""name"": ""1"",""value"": 1},{""name"": ""2"",""value"": 2},{""name"": ""3"",""value"": 3},{""name"": ""4"",""value"": 4}]}', NULL, NULL),
    (2, 'System Security', 'passcodeMinutesOfInactivityBeforeLock', 'Maximum minutes after screen lock before password is required', 'select', '{""options"": [{""name"": ""Not configured"",""value"": null},{""name"": ""1 minute"",""value"": ""1""},{""name"": ""5 minutes"",""value"": ""5""},{""name"": ""15 minutes"",""value"": 15},{""name"": ""1 hour"",""value"": 60},{""name"": ""4 hours"",""value"": 240}]}', NULL, NULL),
    (2, 'System Security', 'passcodeMinutesOfInactivityBeforeScreenTimeout', 'Maximum minutes of inactivity until screen locks', 'select', '{""options"":[{""name"":""Not configured"",""value"":null},{""name"":""Immediately"",""value"":0},{""name"":""1 minute"",""value"":1},{""name"":""2 minutes"",""value"":2},{""name"":""3 minutes"",""value"":3},{""name"":""4 minutes"",""value"":4},{""name"":""5 minutes"",""value"":5},{""name"":""10 minutes"",""value"":10},{""name"":""15 minutes"",""value"":15}]}', NULL, NULL),
    (2, 'System Security', 'passcodeExpirationDays', 'Password expiration (days)', 'number', NULL, NULL, NULL),
    (2, 'System Security', 'passcodePreviousPasscodeBlockCount', 'Number of previous passwords to prevent reuse', 'number', NULL, NULL, NULL),
    (2, 'Device Security', 'restrictedApps', 'Restricted apps', 'multiple', '{""names"": [""App Name"",""App bundle ID""],""columns"": [""name"",""appId""]}', NULL, NULL),
    (3, 'Microsoft Defender for Endpoint', 'advancedThreatProtectionRequiredSecurityLevel', 'Require the device to be at or under the machine risk score', 'select', '{""options"": [{""name"": ""Not configured"",""value"": ""unavailable""},{""name"": ""Clear"",""value"": ""secured""},{""name"": ""Low"",""value"": ""low""},{""name"": ""Medium"",""value"": ""medium""},{""name"": ""High"",""value"": ""high""}]}', NULL, NULL),
    (3, 'Device Health', 'securityBlockJailbrokenDevices', 'Rooted devices', 'toggle', 'Block;Not configured', NULL, NULL),
    (3, 'Device Health', 'deviceThreatProtectionRequiredSecurityLevel', 'Require the device to be at or under the Device Threat Level', 'select', '{""options"": [{""name"": ""Not configured"",""value"": ""unavailable""},{""name"": ""Secured"",""value"": ""secured""},{""name"": ""Low"",""value"": ""low""},{""name"": ""Medium"",""value"": ""medium""},{""name"": ""High"",""value"": ""high""}]}', NULL, NULL),
    (3, 'Device Health', 'securityRequiredAndroidSafetyNetEvaluationType', 'Play Integrity Verdict', 'select', '{""options"": [{""name"": ""Not configured"",""value"": null},{""name"": ""Check basic integrity"",""value"": ""basic""},{""name"": ""Check basic integrity & device integrity"",""value"": ""hardwareBacked""}]}', NULL, NULL),
    (3, 'Device Health', 'securityRequireSafetyNetAttestationBasicIntegrity', 'Check strong integrity using hardware-backed security features', 'select', '{""options"": [{""name"": ""Not configured"",""value"": false},{""name"": ""Check strong integrity"",""value"": true}]}', NULL, NULL),
    (3, 'Device Properties', 'osMinimumVersion', 'Minimum OS version', 'text', NULL, NULL, NULL),
    (3, 'Device Properties', 'osMaximumVersion', 'Maximum OS version', 'text', NULL, NULL, NULL),
    (3, 'Device Properties', 'minAndroidSecurityPatchLevel', 'Minimum security patch level', 'text', NULL, NULL, NULL),
    (3, 'System Security', 'passwordRequired', 'Require a password to unlock mobile devices', 'toggle', 'Require;Not configured', NULL, NULL),
    (3, 'System Security', 'passwordRequiredType', 'Required password type', 'select', '{""options"":[{""name"":""Device default"",""value"":""deviceDefault""},{""name"":""Password required, no restrictions"",""value"":""any""},{""name"":""Weak biometric"",""value"":""lowSecurityBiometric""},{""name"":""Numeric"",""value"":""numeric""},{""name"":""Numeric complex"",""value"":""numericComplex""},{""name"":""Alphabetic"",""value"":""alphabetic""},{""name"":""Alphanumeric"",""value"":""alphanumeric""},{""name"":""Alphanumeric with symbols"",""value"":""alphanumericWithSymbols""}]}', NULL, NULL),
    (3, 'System Security', 'passwordMinimumLength', 'Minimum password length', 'number', NULL, 'passwordRequiredType', 'numeric;numericComplex;alphabetic;alphanumeric;alphanumericWithSymbols'),
    (3, 'System Security', 'passwordMinimumLetterCharacters', 'Number of characters required', 'number', NULL, 'passwordRequiredType', 'alphanumericWithSymbols'),
    (3, 'System Security', 'passwordMinimumLowerCaseCharacters', 'Number of lowercase characters required', 'number', NULL, 'passwordRequiredType', 'alphanumericWithSymbols'),
    (3, 'System Security', 'passwordMinimumUpperCaseCharacters', 'Number of uppercase characters required', 'number', NULL, 'passwordRequiredType', 'alphanumericWithSymbols'),
    (3, 'System Security', 'passwordMinimumNonLetterCharacters', 'Number of non-letter characters required', 'number', NULL, 'passwordRequiredType', 'alphanumericWithSymbols'),
    (3, 'System Security', 'passwordMinimumNumericCharacters', 'Number of numeric characters required', 'number', NULL, 'passwordRequiredType', 'alphanumericWithSymbols'),
    (3, 'System Security', 'passwordMinimumSymbolCharacters', 'Number of symbol characters required', 'number', NULL, 'passwordRequiredType', 'alphanumericWithSymbols'),   
    (3, 'System Security', 'passwordMinutesOfInactivityBeforeLock', 'Maximum minutes of inactivity before password is required', 'select', '{""options"": [{""name"": ""Not configured"",""value"": null},{""name"": ""1 minute"",""value"": ""1""},{""name"": ""5 minutes"",""value"": ""5""},{""name"": ""15 minutes"",""value"": 15},{""name"": ""1 hour"",""value"": 60},{""name"": ""4 hours"",""value"": 240},{""name"": ""8 hours"",""value"": 480}]}', NULL, NULL),
    (3, 'System Security', 'passwordExpirationDays', 'Number of days until password expires', 'number', NULL, NULL, NULL),
    (3, 'System Security', 'passwordPreviousPasswordCountToBlock', 'Number of passwords required before user can reuse a password', 'number', NULL, NULL, NULL),
    (3, 'System Security', 'storageRequireEncryption', 'Require encryption of data storage on device', 'toggle', 'Require;Not configured', NULL, NULL),
    (3, 'System Security', 'securityRequireIntuneAppIntegrity', 'Intune app runtime integrity', 'toggle', 'Require;Not configured', NULL, NULL)
END
GO
");
        }

        /// <summary>
        /// Down is empty: rolling back this version leaves all five tables and their seeded rows in
        /// place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
