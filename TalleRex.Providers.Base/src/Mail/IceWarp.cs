/*
 * Defines the option sets for IceWarp mailing lists: subject prefix, password protection, who may
 * post, reply target, header rewriting, originator and where members come from. Most of these
 * enums use implicit numbering from 0, so reordering their members changes their numeric values.
 */
using System.Collections.Generic;
using TalleRex.Providers.Common;
using TalleRex.Providers.DNS;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Mail;
using TalleRex.Providers.ResultObjects;
using System.IO;

namespace TalleRex.Providers.Mail
{
    #region IceWarp List Settings Enumerations

    public enum PrefixOption
    {
        Default,
        Altered,
        CustomPrefix
    }
    public enum PasswordProtection
    {
        NoProtection,
        ClientModerated,
        ServerModerated
    }
    public enum PostingMode
    {
        MembersCanPost,
        AnyoneCanPost,
        PasswordProtectedPosting,
        ModeratorCanPost
    }
    public enum ReplyTo
    { 
        RepliesToList,
        RepliesToSender,
        RepliesToModerator
    }
    public enum IceWarpListFromAndReplyToHeader
    {
        NoChange,
        SetToSender,
        SetToValue
    }
    public enum IceWarpListOriginator
    {
        Blank,//<Any/>
        Sender,//<Sender/>
        Owner,//<Owner/>
    }
    /// <summary>
    /// Values are 0, 1 and 3 with no 2, so casting the integer 2 to this enum gives an unnamed
    /// value. Keep these numbers unchanged wherever the values are stored or converted.
    /// </summary>
    public enum IceWarpListMembersSource
    {
        MembersInFile = 0,//<File/>
        AllDomainUsers = 1,//<Domain/> 
        AllDomainAdmins = 3//<Admins/>
    }
    #endregion


}
