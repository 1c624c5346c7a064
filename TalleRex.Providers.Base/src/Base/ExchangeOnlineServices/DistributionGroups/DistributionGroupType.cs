namespace TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups
{
	public enum DistributionGroupType
    {
		/// <summary>
		/// The first member is zero and is what an unset field holds.
		/// </summary>
		MailUniversalDistributionGroup,
        MailUniversalSecurityGroup,
        // Names ExchangeOnlineController sets: a distribution group and a mail-enabled security group.
        Group = MailUniversalDistributionGroup,
        Security = MailUniversalSecurityGroup
    }
}
