namespace TalleRex.EnterpriseServer.Base.Common;

/// <summary>
/// Status values returned when an operation succeeded but the caller must take a follow-up step.
/// Values are compared by number, so keep each one distinct and never renumber an existing
/// constant.
/// </summary>
public class BusinessSuccessCodes
{
    /// <summary>
    /// O365 ä¹å¤©èªå¨é»æéæ³ï¼è³ç·¨è¼¯æ­¤å»å¼µè¨è§ç®±ååå¾å¯æ¸¬è©¦æ­¤åè½ãæ³¢è«åçè¨»è§£èªªæ
    /// </summary>
    public const int SUCCESS_O365_ASSIGNING_LICENSE = 201;

    /// <summary>
    /// å¶é¤æåï¼ä½å±¬æ§çå¯ç¢¼å·²éæï¼éè¦æ´ææè½å®æç·¨è¼¯
    /// </summary>
    public const int SUCCESS_BUT_PEER_PASSWORD_EXPIRED = 101;

    /// <summary>
    /// å¶é¤æåï¼ä½éæä¸åº«éè¦éé©å­æ¸æè­ç·
    /// </summary>
    public const int SUCCESS_TWO_FACTOR_REQUIRED = 102;

    /// <summary>
    /// å¶é¤æåï¼ä½å±¬æ§çéè¦æ´ææå¯ç¢¼
    /// </summary>
    public const int SUCCESS_BUT_PEER_SHOULD_CHANGE_PASSWORD = 103;

    /// <summary>
    /// å¶é¤æåï¼ä½çé è«è«ç¡æé
    /// </summary>
    public const int SUCCESS_BUT_PEER_INVITATION_EXPIRED = 104;

    /// <summary>
    /// å¶é¤æåï¼ä½åä½è¦æ±éç½®éçé è«
    /// </summary>
    public const int SUCCESS_BUT_PEER_WANTS_RESET_PASSWORD = 105;

    /// <summary>
    /// ç¬¬ä¸æ¬¡å®è£ï¼å¿é æ°å¢ç®¡çå¡å¸³è
    /// </summary>
    public const int SUCCESS_IS_FIRST_INSTALL = 106;

    /// <summary>
    /// Sits between the peer codes and the user password code, so a new code should take the next
    /// free number, 109.
    /// </summary>
    public const int LOGIN_SUCCESS_BUT_EXTERNAL_LOGIN_ASSOCIATION_REQUIRED = 107;

    /// <summary>
    /// å¶é¤æåï¼ä½å±¬æ§çéè¦æ´ææå¯ç¢¼
    /// </summary>
    public const int SUCCESS_BUT_USER_SHOULD_CHANGE_PASSWORD = 108;

}
