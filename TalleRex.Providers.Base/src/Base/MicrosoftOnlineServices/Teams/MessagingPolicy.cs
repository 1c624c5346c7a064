/*
 * Represents a Teams messaging policy as a set of flags, two string settings and two enums, with
 * value equality over those settings. The constructor takes both string settings from the first
 * entries of the static lookup lists and gives the enums fixed defaults, so a new instance is
 * complete without further setup. Equals checks every setting but none of the inherited Id, plan,
 * UseDefault, OriginName or CanBeDefinedOnlyInsideOrg values, so policies from different plans can
 * be equal. Name comes from NameBuilder and is the same text for every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Security.Cryptography;
using System.Text;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class MessagingPolicy : TeamsPolicyBase, IEquatable<MessagingPolicy>
    {
        public MessagingPolicy()
        {
            ChannelsInChatListEnabledType = ChannelsInChatListEnabledTypeEnum.DisabledUserOverride;
            AudioMessageEnabledType = AudioMessageEnabledTypeEnum.Disabled;
            
            // Static list fields are initialized before any instance constructor runs, so index 0
            // is available here. A new policy therefore starts with read receipts set to
            // "UserPreference" and the Giphy rating set to "Strict".
            ReadReceiptsEnabledType = ReadReceiptsEnabledTypes[0];
            GiphyRatingType = GiphyRatingTypes[0];
        }
        [PsObjectProperty]
        public bool AllowUrlPreviews { get; set; }
        [PsObjectProperty]
        public bool AllowOwnerDeleteMessage { get; set; }
        [PsObjectProperty]
        public bool AllowUserEditMessage { get; set; }
        [PsObjectProperty]
        public bool AllowUserDeleteMessage { get; set; }
        [PsObjectProperty]
        public bool AllowUserChat { get; set; }
        [PsObjectProperty]
        public bool AllowGiphy { get; set; }
        /// <summary>
        /// Expected to hold one of the GiphyRatingTypes values, but nothing here enforces that;
        /// Equals compares it without regard to case.
        /// </summary>
        [PsObjectProperty]
        public String GiphyRatingType { get; set; }
        [PsObjectProperty]
        public bool AllowMemes { get; set; }

        [PsObjectProperty]
        public bool AllowStickers { get; set; }
       [PsObjectProperty]
        public bool AllowUserTranslation { get; set; }

        [PsObjectProperty]
        public bool AllowImmersiveReader { get; set; }
        [PsObjectProperty]
        public bool AllowRemoveUser { get; set; }
        [PsObjectProperty]
        public bool AllowPriorityMessages { get; set; }
        [PsObjectProperty]
        public bool AllowSmartReply { get; set; }
        /// <summary>
        /// Expected to hold one of the ReadReceiptsEnabledTypes values, but nothing here enforces
        /// that; TeamPolicyHelpers.Name turns it into its index in that list.
        /// </summary>
        [PsObjectProperty]
        public String ReadReceiptsEnabledType { get; set; }

        [PsObjectProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public AudioMessageEnabledTypeEnum AudioMessageEnabledType { get; set; }

        [PsObjectProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public ChannelsInChatListEnabledTypeEnum ChannelsInChatListEnabledType { get; set; }

        /// <summary>
        /// Public, mutable and shared by all instances. Reordering it changes the default chosen in
        /// the constructor and the indices that TeamPolicyHelpers.Name returns.
        /// </summary>
        public static List<string> GiphyRatingTypes = new List<string>()
        {
            "Strict",
            "Moderate",
            "NoRestriction"
        };
        public static List<string> ReadReceiptsEnabledTypes = new List<string>()
        {
            "UserPreference",
            "Everyone",
            "None"
        };
        /// <summary>
        /// Returns true only if every flag, both string settings and both enums match; the nested
        /// ifs stop at the first difference and fall through to false. The string settings use a
        /// current-culture, case-insensitive comparison, so "strict" equals "Strict". Equals is
        /// called on this instance's strings, so its GiphyRatingType and ReadReceiptsEnabledType
        /// must be non-null, while a null value on other simply yields false.
        /// </summary>
        public bool Equals(MessagingPolicy other)
        {
            if(other == null) return false;
            if (AllowGiphy.Equals(other.AllowGiphy))
            {
                if (AllowMemes.Equals(other.AllowMemes))
                {
                    if (AllowStickers.Equals(other.AllowStickers))
                    {
                        if (AllowImmersiveReader.Equals(other.AllowImmersiveReader))
                        {
                            if (AllowPriorityMessages.Equals(other.AllowPriorityMessages))
                            {
                                if (AllowRemoveUser.Equals(other.AllowRemoveUser))
                                {
                                    if (AllowSmartReply.Equals(other.AllowSmartReply))
                                    {
                                        if (AllowUrlPreviews.Equals(other.AllowUrlPreviews))
                                        {
                                            if (AllowUserChat.Equals(other.AllowUserChat))
                                            {
                                                if (AllowUserTranslation.Equals(other.AllowUserTranslation))
                                                {
                                                    if (AllowOwnerDeleteMessage.Equals(other.AllowOwnerDeleteMessage))
                                                    {
                                                        if (AllowUserDeleteMessage.Equals(other.AllowUserDeleteMessage))
                                                        {
                                                            if (AllowUserEditMessage.Equals(other.AllowUserEditMessage)
                                                                && GiphyRatingType.Equals(other.GiphyRatingType, StringComparison.CurrentCultureIgnoreCase)
                                                                && ReadReceiptsEnabledType.Equals(other.ReadReceiptsEnabledType, StringComparison.CurrentCultureIgnoreCase))
                                                            {
                                                                if (AudioMessageEnabledType.Equals(other.AudioMessageEnabledType))
                                                                {
                                                                    if (ChannelsInChatListEnabledType.Equals(other.ChannelsInChatListEnabledType))
                                                                        return true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };
            return false;
        }
        /// <summary>
        /// Every messaging policy gets the same Name, "_MessagingPolicy", whatever its settings.
        /// </summary>
        protected override void NameBuilder(StringBuilder sb) => sb.Append($"_MessagingPolicy");
    }
}
